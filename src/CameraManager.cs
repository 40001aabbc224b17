using UnityEngine;

/// <summary>
/// The level's camera: the player's camera settings (inverted axes, quality, frame rate) and the close view of a
/// chest's lock.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
    public static bool InverseOnX, InverseOnY;
    public static int QualityIndex = 3;
    /// <summary>
    /// The frame-rate choices: "auto" keeps to the screen's refresh (vSync), "off" leaves it unlimited, a number caps
    /// it.
    /// </summary>
    public static string[] frameCount = { "auto", "off", "30", "60", "120" };
    public static string FpsMax = "auto";

    /// <summary>
    /// Lights a lock while the camera looks at it.
    /// </summary>
    public GameObject lockLight;

    public static void ChangeFPS()
    {
        QualitySettings.vSyncCount = FpsMax == "auto" ? 1 : 0;
        Application.targetFrameRate = int.TryParse(FpsMax, out int fps) ? fps : -1;
    }

    public static void ChangeQuality(int index)
    {
        QualitySettings.SetQualityLevel(index);
    }

    public void ChangeInverse()
    {
        var freeLook = Singleton<GameManager>.I.CinemachineFreeLook;
        freeLook.m_XAxis.m_InvertInput = InverseOnX;
        freeLook.m_YAxis.m_InvertInput = InverseOnY;
    }

    public void SetLightActive(bool active)
    {
        lockLight.SetActive(active);
    }

    /// <summary>
    /// Puts the camera at a place and turns, and lights what it looks at. The camera must not follow the player
    /// meanwhile (GameManager.SetInputActive with cameraActive false).
    /// </summary>
    public void ToPosition(Vector3 position, Vector3 eulerAngles)
    {
        transform.position = position;
        transform.eulerAngles = eulerAngles;
        SetLightActive(true);
    }

    private void Start()
    {
        ChangeInverse();
        ChangeFPS();
    }
}
