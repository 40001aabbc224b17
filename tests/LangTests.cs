/*
 * Checks AppManager's text lookups after InitLang. A known key gives its text, and an unknown key
 * comes back unchanged or as the fallback given. A card lookup for an unknown card gives back the
 * field name. The second test switches language through AppManager.LanguageIndex and expects
 * Session's language, Session's lookups and the stored preference to follow.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LangTests : GameTest
{
    [Fact]
    public void LookupGivesTheTextTheFallbackOrTheKey()
    {
        AppManager.InitLang();

        Assert.Equal("Version", AppManager.GetLangString("version"));
        Assert.Equal("no_such_key", AppManager.GetLangString("no_such_key"));
        Assert.Equal("Egypt", AppManager.GetLanguageString("world_egypt", "fallback"));
        Assert.Equal("fallback", AppManager.GetLanguageString("no_such_key", "fallback"));
        Assert.Equal("Fox", AppManager.GetCardLanguageString(2, "Title"));
        Assert.Equal("Title", AppManager.GetCardLanguageString(99, "Title"));
    }

    [Fact]
    public void SwitchingLanguageChangesEveryLookupAndIsKept()
    {
        new GameObject("ui").AddComponent<UIPrimeController>();
        var session = new GameObject("session").AddComponent<Session>();
        AppManager.InitLang();

        // The index is the position of "ru" in the key order of languages; reading it back gives
        // 1.
        AppManager.LanguageIndex = AppManager.languages.Keys.ToList().IndexOf("ru");

        Assert.Equal(SystemLanguage.Russian, session.Language);
        Assert.Equal("Версия", AppManager.GetLangString("version"));
        Assert.Equal("Версия", session.GetLanguageString("version"));
        // A key with no Russian text still returns the English text.
        Assert.Equal("Cycles done", AppManager.GetLangString("cycles_done"));
        Assert.Equal((int)SystemLanguage.Russian, SecurePlayerPrefs.GetInt("language"));
        Assert.Equal(1, AppManager.LanguageIndex);

        // Every language other than English must have its own text for "version".
        foreach (var language in AppManager.languages.Values.Where(l => l != SystemLanguage.English))
        {
            session.ChangeLanguage(language);
            Assert.NotEqual("Version", AppManager.GetLangString("version"));
        }
    }
}
