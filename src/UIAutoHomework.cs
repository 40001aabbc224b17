/*
 * Shows the state of an automatic homework: the cycles-done line, a finished message, and the next
 * set on a UINextSetPanel. AutoHomeworkMapLoaded and AutoHomeworkLoaded store their inputs before
 * rendering. That lets UpdateLanguage, which is subscribed to Session.OnLanguageChange while the
 * panel is enabled, redraw the same data in the new language. Init, ContinueHomework and
 * FinishHomework reset the view, and FinishHomework then redraws the cycles line from the stored
 * count.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prilenex;

public class UIAutoHomework : MonoBehaviour
{
	[SerializeField] public TextMeshProUGUI cyclesTxt;
	[SerializeField] public TextMeshProUGUI finishedMessage;
	[SerializeField] private UINextSetPanel setPanel;
	[SerializeField] private Button cancelButton;

	/// <summary>
	/// Guards against adding UpdateLanguage to Session.OnLanguageChange twice, and against removing
	/// it when it was never added.
	/// </summary>
	private bool langChangeSubscribed = false;
	/// <summary>
	/// Key is the isHomework flag and Value is the cycles-done text, kept so the cycles line can be
	/// rebuilt later.
	/// </summary>
	private KeyValuePair<bool, string> savedCycles;
	private AutoHWMapAltResponse savedAltResponse;
	private AutoHomeworkResponse savedHomework;

	public AutoHomeworkResponse GetSavedHomework() => savedHomework;

	private void Start()
	{
		// The cycles row stays hidden until Init or a map load decides whether it should show.
		cyclesTxt.transform.parent.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if (!langChangeSubscribed)
		{
			Session.OnLanguageChange += UpdateLanguage;
			langChangeSubscribed = true;
		}
	}

	private void OnDisable()
	{
		if (langChangeSubscribed)
		{
			Session.OnLanguageChange -= UpdateLanguage;
			langChangeSubscribed = false;
		}
	}

	public void Init(bool isAutoHomeworkMap)
	{
		Singleton<UIPrimeController>.I.GoTimerPanel(isActive: false);

		setPanel.SetEmpty();

		// On an auto-homework map the cycles row stays hidden here and AutoHomeworkMapLoaded shows
		// it later. Elsewhere the row is shown with empty text.
		cyclesTxt.transform.parent.gameObject.SetActive(!isAutoHomeworkMap);

		if (!isAutoHomeworkMap)
			cyclesTxt.text = string.Empty;

		finishedMessage.gameObject.SetActive(false);
		cancelButton.gameObject.SetActive(false);
	}

	public void ContinueHomework()
	{
		Singleton<UIPrimeController>.I.GoTimerPanel(isActive: false);
		setPanel.SetEmpty();
		finishedMessage.gameObject.SetActive(false);
	}

	public void FinishHomework()
	{
		ContinueHomework();
		finishedMessage.gameObject.SetActive(true);

		Debug.Log("FinishHomework: \n" + System.Environment.StackTrace);
		// Redraws the cycles line with the count that SorobanUtility.GetNextCyclesDone derives
		// from the stored value. No alt response is passed, so any earlier "cycles_done_this_day"
		// override is dropped here.
		AutoHomeworkMapLoaded(savedCycles.Key, SorobanUtility.GetNextCyclesDone(savedCycles.Value));
	}

	public void OnCyecleCompleteSubmit()
	{
		Singleton<HomeworkController>.I.AnotherHWStatus = YesNoChoice.Yes;
		cyclesTxt.transform.parent.gameObject.SetActive(true);
		finishedMessage.gameObject.SetActive(false);
	}

	public void OnCancel()
	{
		Singleton<HomeworkController>.I.QuitHomework();
		// The new-statistics panel opens only if the finished message was visible when cancelling,
		// and only on the old API.
		if (finishedMessage.gameObject.activeSelf && Session.IsOldApi)
		{
			Singleton<UIPrimeController>.I.GoSorobanNewStatPanel(isActive: true, School.Mode.Homework);
		}
		finishedMessage.gameObject.SetActive(false);
	}

	public void AutoHomeworkMapLoaded(bool isHomework, string cyclesDone, AutoHWMapAltResponse altResponse = null)
	{
		savedCycles = new(isHomework, cyclesDone);
		savedAltResponse = altResponse;

		cyclesTxt.transform.parent.gameObject.SetActive(true);
		cyclesTxt.text = isHomework ? $"{AppManager.GetLangString("cycles_done")}: {cyclesDone}" : AppManager.GetLangString("no_homework");

		finishedMessage.text = AppManager.GetLangString("auto_homework_done");

		// The "cycles_done_this_day" reply overrides both texts. The finished message is shown,
		// and the cycles line uses altResponse.cycles_done rather than the cyclesDone argument.
		if (altResponse != null && altResponse.response == "cycles_done_this_day")
		{
			finishedMessage.gameObject.SetActive(true);
			finishedMessage.text = AppManager.GetLangString("cycles_done_this_day");

			cyclesTxt.text = $"{AppManager.GetLangString("cycles_done")}: {altResponse.cycles_done}";
		}
	}

	public void AutoHomeworkLoaded(AutoHomeworkResponse homework)
	{
		// With no stored homework, a language change leaves the set panel as it is.
		if (homework == null) return;

		savedHomework = homework;
		string topicShortName = SorobanUtility.GetTopicShortName((GameType)homework.game_type, homework.topic);
		// The seventh argument, the task count, is always 0 for auto homework. The game level
		// comes from the response.
		setPanel.SetNextHomework(AppManager.GetLangString($"MiniGameName{homework.game_type}"),
							   homework.digits,
							   homework.speed,
							   homework.show_time,
							   homework.game_time,
							   homework.actions,
							   0,
							   homework.optype,
							   homework.opnum,
							   homework.game_level,
							   Singleton<HomeworkController>.I.CalculateTypesSprites[homework.calculate],
							   topicShortName);

		cancelButton.gameObject.SetActive(true);
	}

	private void UpdateLanguage()
	{
		// The map text is redrawn first and the homework set second, each from the values they
		// stored.
		AutoHomeworkMapLoaded(savedCycles.Key, savedCycles.Value, savedAltResponse);
		AutoHomeworkLoaded(savedHomework);
	}
}
