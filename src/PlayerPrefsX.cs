using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Arrays kept in PlayerPrefs, each as the JSON text of the array under its key.
/// </summary>
public static class PlayerPrefsX
{
    public static void SetStringArray(string key, string[] values)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(values));
    }

    /// <summary>
    /// The array under key; empty if there is none.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        return Get<string>(key);
    }

    public static void SetFloatArray(string key, float[] values)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(values));
    }

    /// <summary>
    /// The array under key; empty if there is none.
    /// </summary>
    public static float[] GetFloatArray(string key)
    {
        return Get<float>(key);
    }

    static T[] Get<T>(string key)
    {
        string json = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(json) ? new T[0] : JsonConvert.DeserializeObject<T[]>(json);
    }
}
