using System;
using Api;
using Firebase.Auth;
using UI;

/// <summary>
/// The player's sign-in (its mode, the Firebase user, the chosen school profile), the world level
/// chosen to play, and the links to the bundle files on the server. It lives across scene loads.
/// </summary>
public class FirebaseHelper : Singleton<FirebaseHelper>
{
    /// <summary>
    /// Sign-in modes as the world game names them.
    /// </summary>
    public static class UserMode
    {
        /// <summary>
        /// A signed-in account (a chosen school profile), as opposed to a guest.
        /// </summary>
        public const AuthMode Exist = AuthMode.Soroban;
    }

    public AuthMode mode;
    [NonSerialized] public Api.Types.Profile sorobanUser;
    /// <summary>
    /// The level to play; null until one is chosen.
    /// </summary>
    [NonSerialized] public Levels.LevelConfig currentLevelConfig;

    public FirebaseUser currentUser => FirebaseAuth.DefaultInstance.CurrentUser;

    /// <summary>
    /// The school profile's name, else the Firebase user's.
    /// </summary>
    public string DisplayName => sorobanUser != null ? sorobanUser.name : currentUser?.DisplayName;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Starts the chosen level through the session's game loading; with none chosen, the school app.
    /// </summary>
    public void OnLogin()
    {
        var app = Singleton<AppManager>.I;
        if (currentLevelConfig != null)
            app.currentLevelData = app.LevelsData.levels[currentLevelConfig.index];
        Singleton<Session>.I.InitLoadingGamingScene(sorobanUser);
    }

    /// <summary>
    /// Plays a level of the level list through the start menu: with autoRun (the saved level,
    /// after Play has checked the daily limit) at once, else through Play and its limit check.
    /// </summary>
    public void LoadCloudLevel(Levels.LevelConfig config, bool autoRun = false)
    {
        currentLevelConfig = config;
        var startMenu = Singleton<UIPanelManager>.I.GetPanel<StartMenu>();
        if (autoRun)
            startMenu.LoadGame();
        else
            startMenu.Play();
    }

    /// <summary>
    /// The address of the bundle file name built for platform.
    /// </summary>
    public void GetFirebaseLink(string name, BundlePlatform platform, Action<Uri> callback)
    {
        callback(new Uri(ApiHelper.universalUrl + "bundles/" + platform + "/" + name));
    }

    /// <summary>
    /// The address of the AR card bundle of the card title.
    /// </summary>
    public void GetFirebaseCardLink(string title, BundlePlatform platform, Action<Uri> callback)
    {
        GetFirebaseLink("cards/" + title, platform, callback);
    }
}
