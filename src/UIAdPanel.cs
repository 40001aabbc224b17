/*
 * Button handlers for a panel of links. Each language button passes its SystemLanguage to
 * Session's GetUrlByLanguage and opens the returned URL with Application.OpenURL. OnCA opens a
 * fixed web address instead, and OnQuit asks Session to quit.
 */
using UnityEngine;

public class UIAdPanel : MonoBehaviour
{
    public void OnUA()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Ukrainian));
    }

    public void OnRU()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Russian));
    }

    public void OnBY()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Belarusian));
    }

    public void OnPL()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Polish));
    }

    public void OnMD()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Romanian));
    }

    public void OnIT()
    {
        Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Italian));
    }

	public void OnES()
	{
		Application.OpenURL(Singleton<Session>.I.GetUrlByLanguage(SystemLanguage.Estonian));
	}

    public void OnCA()
    {
        Application.OpenURL("https://www.abacus-school.example/");
    }

	public void OnQuit()
	{
        // This handler reaches Session through Session.I, while the others go through
        // Singleton<Session>.I.
        Session.I.Quit();
	}
}
