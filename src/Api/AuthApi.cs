using System;
using System.Collections.Generic;
using Api.Types;
using Newtonsoft.Json.Linq;

namespace Api
{
    /// <summary>
    /// New-API sign-in: Login lists the account's profiles under a transaction key, ProfileSelection
    /// trades the chosen profile for the token of later requests.
    /// </summary>
    public static class AuthApi
    {
        /// <summary>
        /// Keeps the reply's transactionKey in ApiHelper. The list is empty for wrong credentials and
        /// null when the server did not answer.
        /// </summary>
        public static void Login(string email, string password, Action<List<Profile>> callback)
        {
            var dict = new Dictionary<string, string> { { "email", email }, { "password", password } };
            ApiHelper.Post<JObject>("panel/auth/login", dict, reply =>
            {
                ApiHelper.transactionKey = (string)reply?["transactionKey"] ?? string.Empty;
                callback(reply?["results"]?.ToObject<List<Profile>>());
            }, result: "");
        }

        /// <summary>
        /// ApiHelper.token becomes the chosen profile's token, or empty when the selection failed
        /// (callback then gets null).
        /// </summary>
        public static void ProfileSelection(int id, string transactionKey, Action<Profile> callback)
        {
            var dict = new Dictionary<string, string> { { "id", id.ToString() }, { "transactionKey", transactionKey } };
            ApiHelper.Post<Profile>("panel/auth/profile-selection", dict, profile =>
            {
                ApiHelper.token = profile?.token ?? string.Empty;
                callback(profile);
            }, result: "results");
        }
    }
}
