/*
 * Static helpers for web requests, run as coroutines on a MonoBehaviour found on the Session
 * object. SendRequest retries failed GET or POST requests, drives the offline panel between
 * attempts and passes the final body text to the callback. GetRequest adds JSON deserialization
 * into T with the shared lenient settings. GetAssetBundle downloads a versioned bundle while
 * Progress feeds the loading panel.
 */
using Leguar.TotalJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Utils.Api
{
    public static class CynotiaApiHelper
    {

        /// <summary>
        /// Seconds, used both as the request timeout and as the spacing between retry starts.
        /// </summary>
        public static int timeout = 5;
        /// <summary>
        /// The number of failures after which the offline panel also offers its exit button;
        /// retries continue past it.
        /// </summary>
        public static float repeatCount = 3f;
        private static MonoBehaviour coroutineRunner;

        public static IEnumerator SendRequest(string url, WWWForm form, Action<string> callback, bool post = true)
        {
            int reqCount = 0;
            UnityWebRequest request;
            // Loops until a success or the empty-object logout case, building a new request on
            // each pass.
            while (true)
            {
                if (post)
                {
                    request = UnityWebRequest.Post(url, form);
                }
                else
                {
                    request = UnityWebRequest.Get(url);
                }

                request.timeout = timeout;
                var startTimer = DateTimeOffset.Now;
                yield return request.SendWebRequest();
                bool isErrorResponse = request.isHttpError || request.isNetworkError;
                LogHelper.ProcessResponse(request, true);
                UIOfflinePanel offlinePanel = Singleton<UIPanelManager>.I.GetPanel<UIOfflinePanel>();
                // An empty JSON object from the access endpoint logs the user out and ends the
                // loop; the callback still receives "{}".
                if (request.downloadHandler.text == "{}" && url.Contains("/access-cynotia"))
                {
                    Singleton<AppManager>.I.Logout();
                    offlinePanel.Hide();
                    break;
                }
                if (!isErrorResponse)
                {
                    offlinePanel.Hide();
                    break;
                }

                offlinePanel.Show();
                // reqCount starts at 0, so with repeatCount 3 the exit button first appears on the
                // fourth failure.
                if (reqCount >= repeatCount)
                {
                    offlinePanel.ShowExitButton();
                }

                offlinePanel.StartTimer(timeout);

                // A failed request is disposed before the wait; the final one is disposed after
                // the callback.
                request.Dispose();
                // Waits out the rest of the timeout window: a request that failed after 2 of 5
                // seconds waits 3 more, so attempts start about every timeout seconds.
                yield return new WaitForSeconds(GetWaitSeconds(startTimer));
                reqCount++;
            }
            callback?.Invoke(request.downloadHandler.text);
            request.Dispose();
        }

        public static float GetWaitSeconds(DateTimeOffset timer)
        {
            // Clamped to 0..timeout, so a request slower than the timeout retries at once.
            double time = (DateTime.Now - timer).TotalSeconds;
            return Mathf.Clamp(timeout - (float)time, 0, timeout);
        }

        public static IEnumerator DownloadFile()
        {
            yield break;
        }

        /// <summary>
        /// Fields missing from the JSON are allowed and keep their defaults.
        /// </summary>
        private static DeserializeSettings _settings = new DeserializeSettings()
        {
            RequireAllFieldsArePopulated = false,
        };

        public static void GetRequest<T>(string url, Action<T> callback)
        {
            // Finds the runner lazily; a null or empty url returns default(T) with no request.
            Init();
            if (string.IsNullOrEmpty(url))
            {
                callback?.Invoke(default);
                return;
            }
            coroutineRunner.StartCoroutine(SendRequest(url, null, s =>
            {
                // Parses the body of the final attempt, including the "{}" logout case.
                var data = JSON.ParseString(s).Deserialize<T>(_settings);
                callback(data);
            }, false));
        }

        private static void Init()
        {
            if (coroutineRunner == null)
            {
                // Looks up only while no runner is cached; without a Session object the runner
                // stays null.
                var session = UnityEngine.Object.FindObjectOfType<Session>();
                if (session != null)
                    coroutineRunner = session.GetComponent<MonoBehaviour>();
            }
        }

        public static void GetAssetBundle(string url, string hash, Action<AssetBundle> action)
        {
            Init();
            coroutineRunner.StartCoroutine(GetBundle(url, hash, s =>
            {
                action?.Invoke(s);
            }));
        }

        private static IEnumerator GetBundle(string url, string hash, Action<AssetBundle> action)
        {
            // The parsed Hash128 lets Unity's bundle cache serve a matching version; a CRC of 0
            // skips the CRC check.
            var uwr = UnityWebRequestAssetBundle.GetAssetBundle(url, Hash128.Parse(hash), 0);
            // Progress runs as a separate coroutine polling the same request.
            coroutineRunner.StartCoroutine(Progress(uwr));
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                action?.Invoke(null);
            }
            else
            {
                // A failure in GetContent passes null to the action and logs a warning.
                try
                {
                    // Get downloaded asset bundle
                    var bundle = DownloadHandlerAssetBundle.GetContent(uwr);
                    action?.Invoke(bundle);
                }
                catch (Exception e)
                {
                    action?.Invoke(null);
                    Debug.LogWarning(e);
                    yield break;
                }
            }
        }

        public static DeserializeSettings GetJsonSettings() => _settings;

        private static IEnumerator Progress(UnityWebRequest request, float startProgress = 0)
        {
            UILoadingPanel loadingPanel = Singleton<UIPanelManager>.I.GetPanel<UILoadingPanel>();
            while (!request.isDone)
            {
                // Progress is halved and offset, so one download fills half the bar from
                // startProgress: 0 to 0.5 with the default.
                float progress = request.downloadProgress / 2 + startProgress;
                loadingPanel.Refresh(progress);
                Debug.Log(request.downloadedBytes);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
