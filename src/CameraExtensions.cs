/*
 * Computes the world-space box an orthographic camera sees, centred on the camera's position.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static Bounds OrthographicBounds(this Camera camera)
    {
        float screenAspect = (float)Screen.width / Screen.height;
        // orthographicSize is half the visible height, so size 5 on a 16:9 screen gives 10 high by
        // about 17.8 wide, with zero depth.
        float cameraHeight = camera.orthographicSize * 2;
        return new Bounds(
            camera.transform.position,
            new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
    }
}
