/*
 * Downloads the levels and localization asset bundles in parallel from links given by
 * FirebaseHelper. Once both requests have finished, it reloads game data and language. Static
 * counters record how many requests finished and how many succeeded. A static flag makes
 * overlapping update calls return at once until the current round completes. The caller's callback
 * gets true only when both bundles arrived.
 */
using System;
using Game;
using Levels;
using UnityEngine;
using Utils.Api;

namespace Utils
{
    internal class AssetsHelper
    {
        public static AssetBundle sceneBundle;
        public static AssetBundle levelsBundle;
        public static AssetBundle localizationBundle;

        public static GameLevelConfig config;


        /// <summary>
        /// Finished requests in the current round; reset by UpdateAll.
        /// </summary>
        public static int loading;
        /// <summary>
        /// Successful requests in the current round.
        /// </summary>
        public static int succes;

        private static Action<bool> _callback;

        private static bool _block;


        public static void UpdateAll(Action<bool> callback)
        {
            // A call while a round is running is ignored, and its callback is never invoked.
            if (_block) return;
            _block = true;
            loading = 0;
            succes = 0;
            _callback = callback;

            // Both links are requested for the StandaloneWindows64 bundle build.
            Singleton<FirebaseHelper>.I.GetFirebaseLink("levels", BundlePlatform.StandaloneWindows64,
                uri =>
                {
                    if (uri != null)
                    {
                        // The old bundle is unloaded before the download (a bundle loads only while
                        // no copy of it is loaded), but the assets loaded from it stay, so a failed
                        // download keeps the levels data in use.
                        if (levelsBundle != null) levelsBundle.Unload(false);
                        CynotiaApiHelper.GetAssetBundle(uri.AbsoluteUri, AppManager.LevelHash,
                            bundle =>
                            {
                                if (bundle != null) levelsBundle = bundle;
                                LoadDone(bundle != null);
                            });
                    }
                    else
                    {
                        // A missing link still counts as a finished request, so the round can
                        // complete.
                        LoadDone(false);
                    }
                });


            Singleton<FirebaseHelper>.I.GetFirebaseLink("localization", BundlePlatform.StandaloneWindows64,
                uri =>
                {
                    if (uri != null)
                    {
                        if (localizationBundle != null) localizationBundle.Unload(false);
                        CynotiaApiHelper.GetAssetBundle(uri.AbsoluteUri, AppManager.LocalizationHash,
                            bundle =>
                            {
                                if (bundle != null) localizationBundle = bundle;
                                LoadDone(bundle != null);
                            });
                    }
                    else
                    {
                        LoadDone(false);
                    }
                });
        }

        private static void LoadDone(bool flag)
        {
            loading++;
            succes += flag ? 1 : 0;

            // Each of the two requests calls this once, so the second call ends the round, e.g.
            // one success gives succes 1 of loading 2 and a false result.
            if (loading >= 2)
            {
                _callback?.Invoke(succes == loading);
                // Runs after a failure too, using whichever bundles are loaded.
                BundlesUpdate(succes == loading);
                _block = false;
            }

            Debug.Log(loading);
        }

        private static void BundlesUpdate(bool flag)
        {
            Singleton<CardsManager>.I.ForceInit();
            if (levelsBundle != null)
            {
                // Game data is reloaded only when a levels bundle is loaded, whether new or kept
                // from before.
                Singleton<AppManager>.I.UpdateGameData(levelsBundle.LoadAsset<LevelsData>("_Levels"));
            }

            AppManager.InitLang();
            AppManager.ResetTextLanguage();
        }
    }
}
