using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;
using Utils.Api;

namespace Api
{
    /// <summary>
    /// Web requests of both APIs. The old API posts forms to serverUrl; the new API (Get, Post) sends
    /// paths under serverUrl with the Bearer token and unwraps its replies from a named field.
    /// </summary>
    public static class ApiHelper
    {
        /// <summary>
        /// One server answers the old and the new API.
        /// </summary>
        public static readonly string serverUrl = Session.SERVER_URL;
        /// <summary>
        /// Host of the files: card bundles, card icons and asset bundles.
        /// </summary>
        public static readonly string universalUrl = "https://files.abacus-school.example/";
        /// <summary>
        /// New-API token, set by AuthApi.ProfileSelection; empty until a profile is chosen.
        /// </summary>
        public static string token = string.Empty;
        public static string transactionKey = string.Empty;

        /// <summary>
        /// Dates stay the strings the server sent.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// POSTs form (GETs when it is null) and passes on the body. A service request is retried by
        /// CynotiaApiHelper until the server answers; any other is tried once and gives "" on failure.
        /// </summary>
        public static IEnumerator SendRequest(string url, WWWForm form, Action<string> callback, bool service = false)
        {
            return service ? CynotiaApiHelper.SendRequest(url, form, callback, form != null) : Send(url, form, false, callback);
        }

        /// <summary>
        /// SendRequest whose body is read as T from its field resultField ("" = the whole body);
        /// default(T) when the body has no such data.
        /// </summary>
        public static IEnumerator SendRequestType<T>(string url, WWWForm form, Action<T> callback, string resultField, bool service = false)
        {
            return SendRequest(url, form, s => callback(Parse<T>(s, resultField)), service);
        }

        /// <summary>
        /// New-API GET of path with the token; the reply's field result ("" = the whole body) is read
        /// as T.
        /// </summary>
        public static void Get<T>(string path, Action<T> callback, string result = "results")
        {
            Singleton<Session>.I.StartCoroutine(Send(serverUrl + path, null, true, s => callback?.Invoke(Parse<T>(s, result))));
        }

        /// <summary>
        /// New-API POST of fields to path; a secure request carries the token. The reply's field
        /// result ("" = the whole body) is read as T.
        /// </summary>
        public static void Post<T>(string path, Dictionary<string, string> fields, Action<T> callback, string result = "results", bool secure = false)
        {
            var form = new WWWForm();
            foreach (var field in fields)
                form.AddField(field.Key, field.Value);
            Singleton<Session>.I.StartCoroutine(Send(serverUrl + path, form, secure, s => callback?.Invoke(Parse<T>(s, result))));
        }

        private static IEnumerator Send(string url, WWWForm form, bool bearer, Action<string> callback)
        {
            using (UnityWebRequest request = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form))
            {
                if (bearer)
                    request.SetRequestHeader("Authorization", "Bearer " + token);
                yield return request.SendWebRequest();
                bool failed = request.isNetworkError || request.isHttpError;
                LogHelper.ProcessResponse(request, !failed);
                callback(failed ? string.Empty : request.downloadHandler.text);
            }
        }

        private static T Parse<T>(string body, string field)
        {
            try
            {
                JToken json = JsonConvert.DeserializeObject<JToken>(body, jsonSettings);
                if (!string.IsNullOrEmpty(field))
                    json = (json as JObject)?[field];
                return json == null || json.Type == JTokenType.Null ? default : json.ToObject<T>();
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
