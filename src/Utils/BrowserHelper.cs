/*
 * Pulls a named parameter value out of a URL and encodes bytes as unpadded base64url.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Utils
{
    public class BrowserHelper : MonoBehaviour
    {
        /// <summary>
        /// NonSerialized keeps these tokens out of Unity's saved component data.
        /// </summary>
        [NonSerialized] public string fbToken;
        [NonSerialized] public string googgleToken;

        public bool needAuth;

        private string code_verifier;

        private void Start()
        {
        }

        public void FacebookOauth()
        {
        }

        public void GoogleOauth()
        {
        }

        private void BrowserOnonNavStateChange()
        {
            _ = needAuth;
        }

        public string GetTokenFromUrl(string url, string tokenName)
        {
            // Takes the text after the last 'name=' and cuts it at the first '&', e.g.
            // '...#access_token=abc&x=1' gives 'abc'; if the name is absent, the whole URL is used
            // up to its first '&'.
            var access_tokenString = url.Split(new[] {tokenName + "="}, StringSplitOptions.None).LastOrDefault();
            var access_token = access_tokenString?.Contains("&") == true
                ? access_tokenString.Split('&').FirstOrDefault()
                : access_tokenString;
            return access_token;
        }

        public static string Base64UrlencodeNoPadding(byte[] buffer)
        {
            // E.g. bytes FB FF give '+/8=' and end as '-_8'.
            var base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }
    }
}
