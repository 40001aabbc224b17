/*
 * Persistent component that puts the session's user name into the profile panel and holds default
 * textures for profile pictures and icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialManager : Singleton<SocialManager> {
    [SerializeField] private bool isFBActive;
    [SerializeField] private Texture defaultProfileIcon;
    [SerializeField] private Texture defaultGuestAvatar;
    [SerializeField] private Texture defaultProfileAvatar;
    public bool IsFBActive { get { return isFBActive; } }

    /// <summary>
    /// DontDestroyOnLoad keeps this object alive across scene loads, so the cached singleton
    /// instance stays usable.
    /// </summary>
    private void Awake () { DontDestroyOnLoad (this); }

    private void Start () { }

    public void UpdateAvatar () {
        Singleton<UIPrimeController>.I.profilePanel.SetUserName (Singleton<Session>.I.UserName);
    }
    /// <summary>
    /// Sets the profile panel picture to avatar and every raw image in FacebookProfileIcons to
    /// icon.
    /// </summary>
    private void SetAvatar (Texture avatar, Texture icon) {
        Singleton<UIPrimeController>.I.profilePanel.SetUserPicture (avatar);
        foreach (RawImage pic in Singleton<UIPublicPanel>.I.FacebookProfileIcons)
            pic.texture = icon;
    }
}
