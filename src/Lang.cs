using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The texts of one language, read from a resource that maps each language name (a SystemLanguage
/// name such as "English") to its texts by key. A key a language lacks takes the English text; a
/// key no language has comes back as the key itself.
/// </summary>
public class Lang
{
    const string DefaultLanguage = "English";

    private Dictionary<string, string> _texts = new Dictionary<string, string>();

    /// <summary>
    /// Loads the texts of languageName from the resource at resourcePath; an unknown language
    /// gets the English texts.
    /// </summary>
    public void SetLanguage(string resourcePath, string languageName)
    {
        var all = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(
            Resources.Load<TextAsset>(resourcePath).text);
        _texts = new Dictionary<string, string>(all[DefaultLanguage]);
        if (all.TryGetValue(languageName, out var own))
        {
            foreach (var pair in own)
            {
                _texts[pair.Key] = pair.Value;
            }
        }
    }

    public string GetString(string key)
    {
        return key != null && _texts.TryGetValue(key, out var text) ? text : key;
    }

    /// <summary>
    /// The name of a card: the text under "card_{arCode}" if there is one, else the text of its
    /// title, else the title.
    /// </summary>
    public string GetCardString(int arCode, string title)
    {
        return _texts.TryGetValue("card_" + arCode, out var text) ? text : GetString(title);
    }
}
