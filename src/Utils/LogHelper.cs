/*
 * Logs UnityWebRequest results to the console and to Unity User Reporting, and sends warnings to
 * both. Error status, a flagged bad response, the request body and whether an authorization header
 * was sent are folded into the messages.
 */
using System;
using System.Text;
using Api;
using Unity.Cloud.UserReporting;
using Unity.Cloud.UserReporting.Client;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.Networking;

namespace Utils
{
    public class LogHelper
    {
        private static UserReportingClientConfiguration configuration;

        public static void ProcessResponse(UnityWebRequest req, bool goodResponse = true)
        {
            var respose = "";
            try
            {
                // Text is not read from asset bundle downloads; for those the response part stays
                // empty.
                if (!(req.downloadHandler is DownloadHandlerAssetBundle))
                    respose = "Response: " + req.downloadHandler.text;
            }
            catch (Exception e)
            {
                // If the response text cannot be read, only the exception message is reported and
                // nothing else is logged.
                UnityUserReporting.CurrentClient.LogEvent(UserReportEventLevel.Error, e.Message);
                return;
            }

            // The server address is removed so messages show only the path.
            var url = req.url.Replace(ApiHelper.serverUrl, "");
            if (req.isHttpError || req.isNetworkError)
            {
                var message = $"HttpError. ResponseCode: {req.responseCode}\n" + "NetworkError: " + req.error + "Url: " + url + "\n" +
                              respose;

                Debug.Log(message);

                UnityUserReporting.CurrentClient.LogEvent(UserReportEventLevel.Error, message);
            }

            if (!goodResponse)
            {
                UnityUserReporting.CurrentClient.LogEvent(UserReportEventLevel.Error, "WrongResponse\n" + respose);
            }

            var body = string.Empty;
            if (req.uploadHandler != null)
            {
                // Form bodies are unescaped and each '&' starts a new line, e.g. 'a=1&b=2' becomes
                // 'a=1' and '&b=2' on two lines.
                body = UnityWebRequest.UnEscapeURL(Encoding.UTF8.GetString(req.uploadHandler.data));
                body = body.Replace("&", "\n&");
            }

            var bodyText = string.Empty;
            var reqAuthorization = req.GetRequestHeader("authorization");
            if (!string.IsNullOrEmpty(reqAuthorization))
            {
                // Only the fact that an authorization header was sent is logged, not its value.
                respose = respose + "\nauthorization = <hidden>";
            }

            if (!string.IsNullOrEmpty(body))
                bodyText = "Body: \"" + body + "\"\n";

            // A response with no text and no authorization note writes no console line here.
            if (!string.IsNullOrEmpty(respose))
                Debug.Log(url + ", " + bodyText + respose);
        }

        public static void ReportWarning(string message)
        {
            Debug.LogWarning(message);

            UnityUserReporting.CurrentClient.LogEvent(UserReportEventLevel.Warning, "Warning: " + message);
        }
    }
}
