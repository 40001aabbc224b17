/*
 * On start, spawns asset bundle content at the two placement transforms if the session's loader
 * has bundles or uses default bundles. Otherwise it clears the asset cache and shows a five-second
 * warning popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    [SerializeField] private Transform dedPlace;
    [SerializeField] private Transform schoolSignPlace;

    private void Start()
    {
        var _loader = Session.I?.AssetLoader;
        
        if (_loader != null)
        {
            // && binds tighter than ||, so useDefaultBundles alone is enough.
            if (_loader != null && _loader.Bundles != null && _loader.Bundles.Count > 0 || _loader.useDefaultBundles)
            {
                _loader.InstantiateAssetBundles(AppManager.ResetTextLanguage,
                    new KeyValuePair<Vector3, Quaternion>(dedPlace.position, dedPlace.rotation),
                    new KeyValuePair<Vector3, Quaternion>(schoolSignPlace.position, schoolSignPlace.rotation));
                return;
            }
        }

        Session.I?.ResetAssetCache();
        PopupController.I?.Show(AppManager.GetLangString("no_bundle_warning"), 5.0f);
    }
}
