/*
 * Moves the scene camera to named places, picking for each place the Transform that suits the
 * screen's aspect format. SetCameraPlace finds the target and sets moving. Update then eases the
 * position and rotation toward it every frame, and calls the stored callback once the camera is
 * within 0.01 units. While enabled, the active instance and its Camera are exposed statically.
 */
using UnityEngine;
using System;
using UI;

public class SceneCamera : MonoBehaviour
{
    [SerializeField] private float placingSpeed = 1f;
    [SerializeField] private CameraPlaces[] cameraPlaces;

    private bool moving;

    private Action callback;
    private Vector3 cameraPosition;
    private Quaternion cameraRotation;
    private ScreenFormat ratio;
    public static SceneCamera Instance { get; private set; }

    public static Camera MainCamera { get; private set; }

    public SceneCameraPlace CurrentCameraPlace { get; private set; }

    private void OnEnable()
    {
        Instance = this;
        MainCamera = GetComponent<Camera>();
        // The 1.0f forces float division. Below a 1.4 width-to-height ratio (for example, 1024x768
        // gives 1.33) the square format is used; otherwise ratio keeps its default.
        if (1.0f * Screen.width / Screen.height < 1.4f)
            ratio = ScreenFormat.Square;
    }

    private void OnDisable()
    {
        Instance = null;
        MainCamera = null;
    }

    public void SetCameraPlace(SceneCameraPlace place, Action callback = null)
    {
        this.callback = callback;

        int index = (int)place;

        // A place beyond the array falls back to the first entry.
        if (index >= cameraPlaces.Length)
            index = 0;

        RatioPlacePair ratioPlace = cameraPlaces[index].GetByRatio(ratio);

        // With no usable pair nothing moves. The callback stored above stays in place and runs
        // only when some later move finishes.
        if (ratioPlace == null)
            return;

        cameraPosition = ratioPlace.Place.position;
        cameraRotation = ratioPlace.Place.rotation;
        moving = true;
        CurrentCameraPlace = place;
    }

    private void Update()
    {
        if (!moving)
            return;

        // Lerping by a fixed fraction each frame slows the camera as it nears the target, which is
        // why a distance threshold ends the move.
        transform.position = Vector3.Lerp(transform.position, cameraPosition, placingSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, cameraRotation, placingSpeed * Time.deltaTime);

        if ((transform.position - cameraPosition).magnitude < 0.01f)
        {
            moving = false;
            callback?.Invoke();
        }
    }

    internal void SetCameraPlace(Transform target)
    {
        // Snaps at once but sets moving, so Update stops on its next frame and runs whatever
        // callback is stored.
        transform.position = cameraPosition = target.position;
        transform.rotation = cameraRotation = target.rotation;
        moving = true;
    }

    public void SetCameraPlaceForce(SceneCameraPlace place)
    {
        // Reuses the lookup, then snaps; clearing moving means no callback runs.
        SetCameraPlace(place);
        transform.position = cameraPosition;
        transform.rotation = cameraRotation;
        moving = false;
    }
}
