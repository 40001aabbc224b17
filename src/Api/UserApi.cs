/*
 * Static calls that fetch the user's statistics and cards through ApiHelper.
 */
using Api.Types;
using System;
using System.Collections.Generic;

namespace Api
{
    internal class UserApi
    {
        /// <summary>
        /// Passes "statistic" as the result argument. The entries' seq strings feed
        /// Statistic.GetAverageTime.
        /// </summary>
        public static void GetStat(Action<List<Statistic>> callback)
        {
            ApiHelper.Get("panel/user/stat", callback, result: "statistic");
        }

        public static void GetCards(Action<List<CardResponse>> callback)
        {
            ApiHelper.Get<List<CardResponse>>("panel/user/arcard", callback, result: "cardResponse");
        }
    }
}
