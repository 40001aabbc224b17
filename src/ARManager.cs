/*
 * Loads an AR animation for a numeric card code from an asset bundle and places an instance of it
 * under the animations transform. LoadAnimation picks the source. Without a Session, it maps the
 * code to a bundle name through a JSON resource and reads from a local folder. With a Session, it
 * goes through a Firebase link lookup or through the Session itself. Every load ends in
 * FinishedLoadingAnimation, which replaces the single bundle and the single instance this
 * component keeps. The bundle is released when the component is disabled.
 */
using UnityEngine;
using SimpleJSON;

public class ARManager : MonoBehaviour
{
	public Transform animations;
	public GameObject arCamera;
	public GameObject loading;
	public GameObject lockGameObject;
	public GameObject vuMark;

    private GameObject currentAnimation;
    private AssetBundle currentBundle;
    public string testBundleUrl;

    public void LoadAnimation(int numericValue, bool isTest = false)
    {
        // The card is fetched first but only consulted in the Session branch, where a null card
        // shows the lock object instead of loading.
        var card = Singleton<PuzzleManager>.I.GetCard(numericValue);
        Destroy(currentAnimation);

        if (Singleton<Session>.I == null)
        {
            var textAsset = Resources.Load<TextAsset>("ar_codes");
            JSONClass jsonClass = (JSONClass)JSONNode.Parse(textAsset.text);
            string codeTitle = "";

            // Every key is scanned and the last one whose value equals the code as text wins. With
            // no match, codeTitle stays empty, so the path ends at the bundle folder itself.
            foreach (var item in jsonClass.m_Dict)
            {
                if (numericValue.ToString() == item.Value.Value)
                {
                    codeTitle = item.Key;
                }
            }

            string assetBundlePath;
            if (Application.platform == RuntimePlatform.WindowsEditor)
                assetBundlePath = System.IO.Path.Combine(testBundleUrl, codeTitle);
            else
                assetBundlePath = System.IO.Path.Combine(Application.streamingAssetsPath, "SorobanARBundles/" + codeTitle);

            if (currentBundle != null)
            {
                currentBundle.Unload(true);
            }
            StartCoroutine(Session.GetAssetBundle(assetBundlePath, 0, FinishedLoadingAnimation));
        }
        else
        {
            if (card != null)
            {
                if (currentBundle != null)
                {
                    currentBundle.Unload(true);
                }
                loading.SetActive(true);
                lockGameObject.SetActive(false);

                if (card.fromFirebase)
                {
                    // The platform argument is fixed at StandaloneWindows64 whatever the running
                    // platform. The returned URI and the card's config hash go to the download
                    // call.
                    Singleton<FirebaseHelper>.I.GetFirebaseCardLink(card.title, BundlePlatform.StandaloneWindows64,
                        uri => Utils.Api.CynotiaApiHelper.GetAssetBundle(uri.AbsoluteUri, card.config.hash, FinishedLoadingAnimation));
                }
                else
                {
                    Singleton<Session>.I.RequestAssetBundle(card, FinishedLoadingAnimation);
                }
            }
            else
            {
                loading.SetActive(false);
                lockGameObject.SetActive(true);
            }
        }
    }

    private void FinishedLoadingAnimation(AssetBundle bundle)
    {
        if (currentBundle != null)
        {
            currentBundle.Unload(true);
        }
        currentBundle = bundle;
        // GetAllAssetNames runs only for a non-null bundle, and only its first asset is loaded. A
        // null bundle just hides the loading indicator.
        GameObject animation = bundle?.LoadAsset<GameObject>(bundle.GetAllAssetNames()[0]);
        loading.SetActive(false);

        if (animation != null)
        {
			if (currentAnimation != null)
			{
				Destroy(currentAnimation);
            }
			currentAnimation = Instantiate(animation, animations);
            // The instance is scaled tenfold and turned half a turn about y. Layer 14 then goes on
            // the root and, through GetComponentsInChildren(true), on every descendant, inactive
            // ones included.
            currentAnimation.transform.localScale *= 10f;
            currentAnimation.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

            currentAnimation.layer = 14;
            foreach (Transform item in currentAnimation.GetComponentsInChildren<Transform>(true))
            {
                item.gameObject.layer = 14;
            }
        }
    }

    private void OnDisable()
    {
        if (currentBundle != null)
        {
            currentBundle.Unload(true);
        }
    }
}
