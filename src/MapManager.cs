/*
 * Renders a top-down map camera into a render texture on demand and can copy that image into a
 * readable texture. During the render the map camera is switched on and the main camera's object
 * switched off, then both are switched back. It also sets a flag once the bead total makes the
 * chest available.
 */
using UnityEngine;

public class MapManager : Singleton<MapManager>
{
    public GameObject floor;
    public Camera mapCamera;
    public Camera mainCamera;
    public RenderTexture renderTexture;

    [System.NonSerialized]
    public bool showMapChest;

    public Texture2D GetMapTexture(Rect rect)
    {
        // The texture is RGB24 with no mipmaps, and the rect size is truncated to whole pixels.
        Texture2D mapTexture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        var mapRenderTexture = GetMapRenderTexture(rect);
        // ReadPixels copies from the active render texture, so it must be set before reading.
        RenderTexture.active = mapRenderTexture;
        mapTexture.ReadPixels(new Rect(0, 0, mapRenderTexture.width, mapRenderTexture.height), 0, 0);
        // Apply uploads the read pixels so the texture can be drawn.
        mapTexture.Apply();
        return mapTexture;
    }
    
    public RenderTexture GetMapRenderTexture(Rect rect)
    {
        rect.width = (int)rect.width;
        rect.height = (int)rect.height;
        if (mapCamera.targetTexture != null)
        {
            // The target texture is replaced only when its size differs from the truncated rect,
            // so repeated calls at the same size reuse it.
            if (mapCamera.targetTexture.width != rect.width || mapCamera.targetTexture.height != rect.height)
            {
                mapCamera.targetTexture.Release();
                Destroy(mapCamera.targetTexture);
                mapCamera.targetTexture = new RenderTexture((int)rect.width, (int)rect.height, 24);
            }
        }
        MapCameraToggle(true);
        // Render draws one frame into the target texture right away, rather than waiting for the
        // normal camera loop.
        mapCamera.Render();
        MapCameraToggle(false);
        return mapCamera.targetTexture;
    }

    private void MapCameraToggle(bool flag)
    {
        mapCamera.enabled = flag;
        mainCamera.gameObject.SetActive(!flag);
    }

    void Start()
    {
        Singleton<PlatformerSettings>.I.allBeadsChange += (i) =>
        {
            // Once set here, the flag stays true even if beads later fall below the requirement.
            if (Singleton<PlatformerSettings>.I.AvailableChest) showMapChest = true;
        };
    }
}
