/*
 * Parses a JSON array into typed objects by splitting it with SimpleJSON and mapping each element
 * with JsonUtility; null or empty text gives an empty array.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Utils
{
    public static class JsonArrayHelper
    {
        public static T[] FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return new T[0];
            JSONNode node = JSON.Parse(json);
            var list = new List<T>();
            for (var i = 0; i < node.Count; i++)
            {
                // Each element is turned back into JSON text so JsonUtility maps it as one object.
                list.Add(JsonUtility.FromJson<T>(node[i].ToString()));
            }

            return list.ToArray();
        }
    }
}
