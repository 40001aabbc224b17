/*
 * Loads a student's homework and starts the matching soroban game when submit is pressed. With the
 * new API, Init fetches a list and shows it sorted by order. With the old API it either sends four
 * manual requests, one per game type, and keeps the earliest-dated sets, or loads an auto homework
 * map whose timer ranges select a set. doneLoading gates OnSubmit until loading completes, and the
 * Session flags IsHomeworkSet and HomeworkType follow what was loaded. OnManualSubmit and
 * OnAutoSubmit configure gameSettings and hand a homework-specific IGame to the soroban panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Api;
using Types = Api.Types;
using Api.Types;
using Prilenex;
using Newtonsoft.Json.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkController : Singleton<HomeworkController>
{
    [SerializeField]
    public Button submitButton;

    [SerializeField]
    private UIHomework manualHomeworkPanel;
    [SerializeField]
    public UIAutoHomework autoHomeworkPanel;
    [SerializeField]
    private Sprite[] calculateTypes;

    private GameSettings gameSettings;
    /// <summary>
    /// Set id of the auto set chosen from the map. It is stored against the game type once that
    /// homework arrives.
    /// </summary>
    private string setId = string.Empty;

    /// <summary>
    /// Lets the "loaded" popup appear only for homework fetched after a fresh choice, not for a
    /// continued one.
    /// </summary>
    private bool isNewHomework = true;


    public YesNoChoice AnotherHWStatus { get; set; }
    public bool IsCurrentHomeworkMandatory { get; private set; }

    private AutoHomeworkMap autoHomeworkMap;
    private AutoHomeworkResponse autoHomework;

    private ICallback callbackObj;
    private Types.Homework[] homeworks;

    /// <summary>
    /// Counts old-API manual responses. Loading is complete when all four requests have answered,
    /// whether null or not.
    /// </summary>
    private int loadingCounter;
    private bool noHomework;
    /// <summary>
    /// Index of the set being played, into old_homeworks or homeworks depending on the API.
    /// </summary>
    private int currentHomework;
    private bool doneLoading;

    public Sprite[] CalculateTypesSprites
    {
        get { return calculateTypes; }
    }

    public int LastCyclesCount { get; set; }

	/// <summary>
	/// init true fetches from the server; false resumes with the homework already held.
	/// </summary>
	public void Init(bool init) {
		gameSettings = DisplayController.I.gameSettings;

        submitButton.enabled = true;

        if (Session.IsNewApi)
        {
            if (init)
                HomeworkApi.Get(OnHomeworkLoaded);
        }
        else
        {
            if (Session.I.HomeworkType == HomeworkType.Manual)
                InitManual(init);
            else if (Session.I.HomeworkType == HomeworkType.Auto)
                InitAuto(init);
        }
    }

    private void OnHomeworkLoaded(List<Types.Homework> response)
    {
        if(HomeworkApi.noTutorial)
        {
            PopupController.I.Show(Session.I.GetLanguageString("NoTutorial"), 5);
            HomeworkApi.noTutorial = false;
        }

        // When all homework is done, the finished message is shown and response is dropped, so the
        // code below takes the no-homework path.
        if(HomeworkApi.CompletedAllHomework)
        {
            UIPrimeController.I.GoHomeworkPanel();
            var finishedMessage = autoHomeworkPanel.finishedMessage;
            finishedMessage.gameObject.SetActive(true);
            finishedMessage.text = Session.I.GetLanguageString("cycles_done_this_day");
            autoHomeworkPanel.cyclesTxt.text = "";
            HomeworkApi.CompletedAllHomework = false;
            response = null;
        }

        doneLoading = true;
        // Set even for an empty list, so OnSubmit later sees no entries and quits homework.
        homeworks = response?.ToArray();
        if (response?.Count > 0)
        {
            // Ascending by order, so orders 3, 1 and 2 put the order-1 homework first and make it
            // current.
            homeworks = (from homework in response orderby homework.order select homework).ToArray();
            HomeworkApi.currentHomework = homeworks[0];

            Session.I.HomeworkType = HomeworkType.Manual;
            Session.I.IsHomeworkSet = true;
            SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameSelection);
            autoHomeworkPanel.gameObject.SetActive(true);
            manualHomeworkPanel.gameObject.SetActive(true);
            manualHomeworkPanel.UpdateNewHomework(false, HomeworkApi.currentHomework);
            return;
        }
        // Without homework, pressing the homework button shows the empty panel; any other route
        // leaves homework mode.
        if (GameSelection.PressHomeworkButton)
        {
            GameSelection.PressHomeworkButton = false;
            manualHomeworkPanel.UpdateNewHomework(true, null);
        }
        else
        {
            QuitHomework();
        }

        Session.I.IsHomeworkSet = false;
        Session.I.HomeworkType = HomeworkType.None;
    }

	public void QuitHomework()
	{
		Session.I.ClearAutoHomework();
		Session.I.ClearHomeworkIds();
		ResetHomework();
		GameSelection.I.GoStandardGames();
	}

	public void OnSubmit()
	{
        if (Session.IsNewApi)
        {
            if (homeworks == null || !homeworks.Any())
            {
                QuitHomework();
                return;
            }
        }

        // Submitting is ignored while loading is still in progress and no homework has been set,
        // or while a manual list reloads: its slots are empty until the four answers are in.
        if (!doneLoading && (!Session.I.IsHomeworkSet || Session.I.HomeworkType == HomeworkType.Manual))
			return;

        var input = UIPrimeController.I.keyboardPanel;

		// Under the old API, a visible finished message whose text is not the day-complete string
		// means the auto session ended. The player leaves homework and sees the stats panel.
		if (autoHomeworkPanel.finishedMessage.gameObject.activeSelf && Session.IsOldApi && autoHomeworkPanel.finishedMessage.text != Session.I.GetLanguageString("cycles_done_this_day")) {
			QuitHomework();
			UIPrimeController.I.GoSorobanNewStatPanel(true, School.Mode.Homework);
			autoHomeworkPanel.finishedMessage.gameObject.SetActive(false);
			return;
		}
        if (Session.I.HomeworkType == HomeworkType.Manual) {
			OnManualSubmit(input);
		} else if (Session.I.HomeworkType == HomeworkType.Auto) {
			OnAutoSubmit(input);
		}
	}

	public void FinishAutoHomework()
	{
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameSelection);

		submitButton.enabled = true;
		
		autoHomeworkPanel.FinishHomework();
	}

	public void RegisterResult(GameType gameType, ICallback callbackObj, int correctAnswer, int inputAnswer, int time = 0, int factor = 0)
	{
        // Only multiply auto homework passes time and factor on; other games rely on the session
        // call's defaults.
        if (autoHomework != null && autoHomework.game_type == (int) GameType.Multiply)
            Session.I.RequestWriteAutoHWResult(gameType, callbackObj,correctAnswer, inputAnswer, time, factor);
        else
            Session.I.RequestWriteAutoHWResult(gameType, callbackObj, correctAnswer, inputAnswer);
	}

	public void ContinueManualHomework() {
		// When am is above 1, another set of the same game type is requested and replaces the
		// current slot. Otherwise the next set is chosen and GameSelection learns whether the list
		// is exhausted.
		if (old_homeworks[currentHomework].am > 1) {
			UIPrimeController.GoLoadingPanel(true);
			Session.I.RequestManualHomework(NextManualHomeworkSet, gameSettings.GameType);
		} else {
			currentHomework++;
			GameSelection.I.GoHomework(currentHomework >= old_homeworks.Length);
		}
	}

	private void ResetHomework()
	{
		autoHomeworkMap = null;
	}

	void InitAuto(bool init)
	{
		doneLoading = false;

		manualHomeworkPanel.gameObject.SetActive(false);
		autoHomeworkPanel.gameObject.SetActive(true);

		var hasHomework = autoHomeworkMap != null;
		// Without a map, YES makes the wait coroutine request one at once. With a map, it waits
		// until the user's choice changes NONE.
		AnotherHWStatus = hasHomework ? YesNoChoice.NONE : YesNoChoice.YES;

		UIPrimeController.I.GoHomeworkPanel();

		if (init)
			autoHomeworkPanel.Init(hasHomework);
		else
        {
            isNewHomework = false;
			AutoHomeworkMapLoaded(autoHomeworkMap);
			autoHomeworkPanel.ContinueHomework();
		}
		
		// One wait at a time: a continued homework replaces the wait it left.
		StopAllCoroutines();
		StartCoroutine(WaitNextHomeworkSubmit());
	}

	void InitManual(bool init)
	{
		// Resuming counts as already loaded; a fresh start waits for the responses.
		doneLoading = !init;

		autoHomeworkPanel.gameObject.SetActive(false);
		manualHomeworkPanel.gameObject.SetActive(true);

		if (init)
		{
            if (Session.IsNewApi)
            {
                manualHomeworkPanel.Init();
                loadingCounter = 0;
                currentHomework = 0;
                UIPrimeController.GoLoadingPanel(true);
                HomeworkApi.Get(OnHomeworkLoaded);
                return;
            }

            // Five slots, indexed by (int)GameType, so each response lands at its own game type's
            // index whatever order replies arrive in.
            old_homeworks = new ManualHomeworkResponse[5];
            loadingCounter = 0;
            currentHomework = 0;
            UIPrimeController.GoLoadingPanel(true);
            TableManager.I.Clear();
            Session.I.RequestManualHomework(ManualHomeworkLoaded, GameType.Multiply);
            Session.I.RequestManualHomework(ManualHomeworkLoaded, GameType.PlusMinus);
            Session.I.RequestManualHomework(ManualHomeworkLoaded, GameType.Plus);
            Session.I.RequestManualHomework(ManualHomeworkLoaded, GameType.Minus);
        }
        else
        {
            if (Session.IsNewApi)
            {
                // Past the last set, the empty panel is shown and noHomework makes the next submit
                // leave homework.
                if (currentHomework >= homeworks.Length)
                {
                    noHomework = true;
                    manualHomeworkPanel.UpdateNewHomework(true, null);
                    return;
                }

                manualHomeworkPanel.UpdateNewHomework(false, homeworks[currentHomework]);
            }
			else
			{
				if (currentHomework >= old_homeworks.Length)
				{
					noHomework = true;
					manualHomeworkPanel.UpdateHomework(true, null);
					return;
				}

				manualHomeworkPanel.UpdateHomework(false, old_homeworks[currentHomework]);
			}
        }
	}

	private void OnManualSubmit(INumpadInput input)
	{
        // New-API homework starts no game from this path.
        if (Session.IsNewApi)
            return;

		submitButton.enabled = false;

		if (noHomework) {
			Session.I.ClearHomeworkIds();
			GameSelection.I.GoStandardGames();
			return;
		}

		var homework = old_homeworks[currentHomework];

		gameSettings.GameType = homework.gameType;
		GameTypeIndicator.I.PlaceIndicator(homework.gameType);
		var uiController = UIPrimeController.I;
		
		switch (homework.gameType) {
		case GameType.Multiply:
			uiController.GoSorobanMultiply();
			gameSettings.PresetGame(homework);
			uiController.sorobanMultiplyPanel.OnStartGame(GameType.Multiply, new MultiplyManualHomeworkGame(), input);
			break;
		case GameType.PlusMinus:
		case GameType.Plus:
		case GameType.Minus:
		case GameType.Ded:
			uiController.GoSoroban();
			gameSettings.PresetGame(homework);
			uiController.sorobanPanel.OnStartGame(homework.gameType, new SorobanManualHomeworkGame(), input);
			break;
		default:
			return;
		}
	}

	private void OnAutoSubmit(INumpadInput input)
	{
		submitButton.enabled = false;

		// The timer is truncated to int; at zero or below, the auto session is over and the player
		// returns to standard games.
		if ((int)Session.I.AutoHWTimer <= 0)
		{
			ResetHomework();
			Session.I.ClearAutoHomework();
			GameSelection.I.GoStandardGames();
			return;
		}

        if (autoHomework != null)
        {
            var gameType = (GameType) autoHomework.game_type;
            gameSettings.GameType = gameType;
            // The auto homework is converted to the manual response shape so PresetGame can take
            // it.
            var homeworkResp = CreateHomeworkResponse(autoHomework);
            var uiController = UIPrimeController.I;

            uiController.GoTimerPanel(true);
            GameTypeIndicator.I.PlaceIndicator(gameSettings.GameType);

            switch (gameType)
            {
                case GameType.Multiply:
                    uiController.GoSorobanMultiply();
                    gameSettings.PresetGame(homeworkResp);
                    uiController.sorobanMultiplyPanel.OnStartGame(GameType.Multiply,
                        new MultiplyAutoHomeworkGame(), input);
                    break;
                case GameType.PlusMinus:
                case GameType.Plus:
                case GameType.Minus:
                    uiController.GoSoroban();
                    gameSettings.PresetGame(homeworkResp);
                    uiController.sorobanPanel.OnStartGame(gameType, new SorobanAutoHomeworkGame(), input);
                    break;
            }
        }
	}

	#region Manual

	private ManualHomeworkResponse[] old_homeworks;

	private void ManualHomeworkLoaded(ManualHomeworkResponse homework) {
		if (homework != null) {
			// A blocked flag of 1 logs the user out instead of storing the set.
			if (homework.blocked == 1) {
				Session.I.LogOut(null, true);
				return;
			} else {
				old_homeworks[(int)homework.gameType] = homework;
			}
		}

		// Counted even for null responses, so a game type with no homework does not stall loading.
		loadingCounter++;

		CheckManualHomeworkLoad();
	}

	private void CheckManualHomeworkLoad() {
		if (loadingCounter != 4)
			return;

		
		doneLoading = true;

		noHomework = false;

		var homeworkDates = new List<KeyValuePair<GameType, DateTime>>();
		if (old_homeworks[(int)GameType.Multiply] != null)
			homeworkDates.Add(new KeyValuePair<GameType, DateTime>(GameType.Multiply, DateTime.Parse(old_homeworks[(int)GameType.Multiply].date)));
		if (old_homeworks[(int)GameType.PlusMinus] != null)
			homeworkDates.Add(new KeyValuePair<GameType, DateTime>(GameType.PlusMinus, DateTime.Parse(old_homeworks[(int)GameType.PlusMinus].date)));
		if (old_homeworks[(int)GameType.Plus] != null)
			homeworkDates.Add(new KeyValuePair<GameType, DateTime>(GameType.Plus, DateTime.Parse(old_homeworks[(int)GameType.Plus].date)));
		if (old_homeworks[(int)GameType.Minus] != null)
			homeworkDates.Add(new KeyValuePair<GameType, DateTime>(GameType.Minus, DateTime.Parse(old_homeworks[(int)GameType.Minus].date)));

		if (homeworkDates.Count == 0) {
			noHomework = true;
			manualHomeworkPanel.UpdateHomework(noHomework, null);
			Session.I.IsHomeworkSet = false;
			IsCurrentHomeworkMandatory = false;
			return;
		}

		// MinValue marks "no date yet". If Multiply and Plus share the earliest date and Minus is
		// later, only Multiply and Plus are kept.
		var minDate = DateTime.MinValue;

		for (int i = 0; i < homeworkDates.Count; i++) {
			if (minDate == DateTime.MinValue || homeworkDates[i].Value < minDate) {
				minDate = homeworkDates[i].Value;
			}
		}

		var resultList = new List<ManualHomeworkResponse>();

		for (int i = 0; i < homeworkDates.Count; i++) {
			if (homeworkDates[i].Value == minDate) {
				resultList.Add(old_homeworks[(int)homeworkDates[i].Key]);
			}
		}

		// Replaces the five-slot array with the kept sets only, so currentHomework indexes it from
		// 0.
		old_homeworks = resultList.ToArray();

		for (int i = 0; i < old_homeworks.Length; i++) {
			Session.I.SetHomeworkId(old_homeworks[i].gameType, old_homeworks[i].id);
		}

		Session.I.IsHomeworkSet = !noHomework;

		manualHomeworkPanel.UpdateHomework(noHomework, old_homeworks[currentHomework]);
		
		// The current set is mandatory when its date is now or already past.
		IsCurrentHomeworkMandatory = DateTime.Parse(old_homeworks[currentHomework].date) <= DateTime.Now;
	}

	#endregion

	#region Auto

	/// <summary>
	/// Polls once per frame until AnotherHWStatus leaves NONE, then requests the map.
	/// </summary>
	private IEnumerator WaitNextHomeworkSubmit()
	{
		while (AnotherHWStatus == YesNoChoice.NONE)
		{
			yield return new WaitForEndOfFrame();
		}
		
		isNewHomework = true;
		
		Session.I.RequestAutoHomeworkMap(AutoHomeworkMapLoaded);
	}

	void AutoHomeworkMapLoaded(AutoHomeworkMap homeworkMap, AutoHWMapAltResponse altResponse = null)
	{
		autoHomeworkMap = homeworkMap;

		if (autoHomeworkMap != null)
		{
			LastCyclesCount = homeworkMap.AllCyclesCount;
			autoHomeworkPanel.AutoHomeworkMapLoaded(true, autoHomeworkMap.cycles_done);
			if (autoHomeworkMap.blocked == 1)
			{
				Session.I.LogOut(null, true);
				return;
			}

			// The first entry whose inclusive min..max range holds the truncated timer picks the
			// set. A timer of 45 with ranges 0–30 and 31–60 picks the second. If no range matches,
			// nothing is requested and doneLoading stays unchanged.
			for (int i = 0; i < autoHomeworkMap.map.Length; i++)
			{
				var timer = (int)Session.I.AutoHWTimer;
				if (timer >= autoHomeworkMap.map[i].min && timer <= autoHomeworkMap.map[i].max)
				{

					setId = autoHomeworkMap.map[i].set_id;
					Session.I.RequestAutoHomework(AutoHomeworkLoaded, autoHomeworkMap.map[i].set_id, autoHomeworkMap.map[i].brief_index);
					break;
				}
			}
		}
		else
		{
            // Without a map, the alternative response can still supply the cycle count, and
            // loading is marked done.
            if (altResponse != null)
                LastCyclesCount = altResponse.AllCyclesCount;

			doneLoading = true;
			autoHomeworkPanel.AutoHomeworkMapLoaded(false, string.Empty, altResponse);
		}
	}

	private void AutoHomeworkLoaded(AutoHomeworkResponse homework)
	{
		doneLoading = true;

		autoHomework = homework;

		// A missing or blocked homework logs the user out.
		if (autoHomework == null || autoHomework.blocked == 1)
		{
			Session.I.LogOut(null, true);
			return;
		}

		gameSettings.GameType = (GameType)autoHomework.game_type;
		Session.I.SetHomeworkId((GameType) autoHomework.game_type, setId);

		if (isNewHomework)
		{
			PopupController.I.Show(AppManager.GetLangString("HomeworkLoadedText"), 1.5f);
		}

        Session.I.IsHomeworkSet = true;

		autoHomeworkPanel.AutoHomeworkLoaded(autoHomework);
	}

	#endregion

	#region Utils

	/// <summary>
	/// A null reply returns to standard games. Otherwise the new set replaces the current slot and
	/// the homework screen reopens.
	/// </summary>
	private void NextManualHomeworkSet(ManualHomeworkResponse homework) {
		if (homework == null) {
			GameSelection.I.GoStandardGames();
			return;
		}
		old_homeworks[currentHomework] = homework;
		GameSelection.I.GoHomework();
	}

	/// <summary>
	/// Fields absent from the auto response are fixed: am and game_count are 1, repeat is 0, and
	/// date and id are empty.
	/// </summary>
	private ManualHomeworkResponse CreateHomeworkResponse(AutoHomeworkResponse autoHomeworkResp)
	{
		return new ManualHomeworkResponse
		{
			actions = autoHomeworkResp.actions,
			am = 1,
			calculate = autoHomeworkResp.calculate,
			date = string.Empty,
			digits = autoHomeworkResp.digits,
			gameType = (GameType)autoHomeworkResp.game_type,
            game_count = 1,
			id = string.Empty,
			opnum = autoHomeworkResp.opnum,
			optype = autoHomeworkResp.optype,
			repeat = 0,
            game_time = autoHomeworkResp.game_time,
            show_time = autoHomeworkResp.show_time,
            speed = autoHomeworkResp.speed,
            topic = autoHomeworkResp.topic
		};
	}

	#endregion

}
