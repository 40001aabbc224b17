/*
 * Map-scene panel that opens the feedback form and returns to the Soroban scene.
 */
using UnityEngine;

public class UIMapPanel : MonoBehaviour
{
	public UIFeedbackPanel feedbackPanel;

    public void FeedbackPanelActive(bool isActive)
    {
        feedbackPanel.gameObject.SetActive(isActive);
        // Init runs every time, including on hide, so the form is cleared both when it opens and
        // when it closes.
        feedbackPanel.Init();
    }

    public void OnQuit()
	{
		// After the Soroban scene loads, OnLoaded opens the standard game selection.
		GameHelper.SceneLoad("Soroban", OnLoaded);
	}

	private void OnLoaded(UnityEngine.AsyncOperation param = null)
	{
		Singleton<GameSelection>.I.GoStandardGames();
	}
}
