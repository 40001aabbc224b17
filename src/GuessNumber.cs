/*
 * Runs a timed number-reading round: a number is built from the settings' theme ids, animated on
 * the abacus, optionally hidden after a show time, and the player types what they read.
 * OnStartGame stores the return callback and calls Preset, which initialises the IGame and has
 * PrepareGame reset the counters, timer and camera before the first draw. Each submitted answer is
 * scored against shownNumber and triggers the next draw. Update advances the timer and calls
 * GameEnd once it reaches gameTime; GameEnd picks a reaction, saves the score and reports back
 * through returnAction a single time. Init must run first, because it fills gameSettings and
 * abacusCtrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuessNumber : Singleton<GuessNumber>, IGameStarter, IReusable, ICallback
{

	/// <summary>
	/// Kept so Reuse can call Preset again with the same game and numpad input.
	/// </summary>
	private object[] reusableArgs;
	private IGame game;
	private float gameTime;
	private float showTime;
	private bool gameRunning;
	private float timer;
	private int shownNumber;
	private AbacusController abacusCtrl;
	private GameSettings gameSettings;
	private Action<Vector2> returnAction;

	private int correctAnswers;
	private int incorrectAnswers;


	private Coroutine showNumberCrt;

    public void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, Action<Vector2> returnAction)
    {
		this.returnAction = returnAction;
		Preset(new object[] { game, numpadInput });
	}

	/// <summary>
	/// args[0] must be the IGame and args[1] the INumpadInput. The game receives this instance and
	/// gameSettings, so Init must already have filled gameSettings.
	/// </summary>
	public void Preset(params object[] args) {
		reusableArgs = args;
		game = (IGame)args[0];
		game.Init(new object[] { this, gameSettings });

		PrepareGame((INumpadInput)args[1]);
	}

	public void Reuse() {
		Preset(reusableArgs);
	}

	public void NextGame() {
		GenerateSequense();
	}

	public void Finish(Vector2 gameStat)
	{
	}

	/// <summary>
	/// Failures are only logged. A successful callback needs no action here.
	/// </summary>
	public void Notify(bool isOk, CallbackAction callbackAction) {
		if (!isOk) {
			Utils.LogHelper.ReportWarning(string.Format("Recieved {0} on {1} callback action!", isOk, callbackAction));
			return;
		}
	}

	public void Init()
	{
		SorobanAnimator.I.Hello();
		DisplayController.I.GoSettings();

		if (!gameSettings)
		{
			gameSettings = DisplayController.I.gameSettings;
		}

		UIPrimeController.I.GoGuessNumber();

		gameSettings.ResetGuessNumber();

		abacusCtrl = DisplayController.I.abacus;
		abacusCtrl.ToggleKnuckles(true);
	}

    /// <summary>
    /// Stops the timer and any pending hide before returning the camera and display to settings.
    /// Unlike GameEnd, it saves no score and never calls returnAction.
    /// </summary>
    public void OnGameQuit() {
		game.OnInterrupt();

		gameSettings.CalculateId = 2;
		abacusCtrl.ToggleKnuckles(true);
		gameRunning = false;

		if (showNumberCrt != null) {
			StopCoroutine(showNumberCrt);
		}

		SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);

		DisplayController.I.GoSettings();

        GameTypeIndicator.I.ToggleTrigger(true);
	}

	public void OnSubmitAnswer(string answer)
	{
		game.ConfirmAnswer(new object[] { answer });

		// Cancels the pending hide so it cannot switch off the knuckles of the number drawn next.
		if (showNumberCrt != null) {
			StopCoroutine(showNumberCrt);
		}

		int inputanswer;

		// A non-numeric answer fails TryParse and counts as wrong. "07" parses to 7 and so matches
		// a shown 7.
		if (int.TryParse(answer, out inputanswer) && inputanswer == shownNumber) {
			correctAnswers++;
			UIPrimeController.I.guessNumberPanel.ShowRightAnswer();
			AudioController.I.PlayCorrectAnswer();
		} else {
			incorrectAnswers++;
			UIPrimeController.I.guessNumberPanel.ShowWrongAnswer();
			AudioController.I.PlayWrongAnswer();
		}

		GenerateSequense();
	}

	private void Update()
	{
		if (!gameRunning)
		{
			return;
		}

		timer += Time.deltaTime;
		// Clamping timer makes the last SetTimer show a full bar. Clearing gameRunning stops
		// further ticks, so GameEnd runs only once.
		if (timer >= gameTime)
		{
			timer = gameTime;
			gameRunning = false;
			GameEnd();
		}

		UIPrimeController.I.guessNumberPanel.SetTimer(timer / gameTime);
	}

	private void PrepareGame(INumpadInput numpadInput)
	{
		GameTypeIndicator.I.ToggleTrigger(false);

		correctAnswers = 0;
		incorrectAnswers = 0;

		SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionGuessNumber);

		showTime = gameSettings.ShowTime;
		gameTime = gameSettings.GameTime;

		DisplayController.I.GoAbacusGame();

		UIPrimeController.I.guessNumberPanel.OnGameStart(numpadInput);

		timer = 0;
		gameRunning = true;
		UIPrimeController.I.guessNumberPanel.SetTimer(timer / gameTime);

		GenerateSequense();
	}


	private void GameEnd() {

		SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);
		DisplayController.I.GoSettings();
		UIPrimeController.I.guessNumberPanel.OnGameQuit();
        GameTypeIndicator.I.ToggleTrigger(true);

		// A tie or more wrong answers gives the angry reaction. Dancing needs at least twice as
		// many right as wrong answers and a total of at least gameTime / Capacity / 2. With
		// gameTime 60 and Capacity 3 that is 10 answers, so 8 right and 2 wrong dances, while 4
		// right and 1 wrong is only happy.
		if (incorrectAnswers >= correctAnswers) {
			AudioController.I.PlayWrongAnswer();
			SorobanAnimator.I.Angry();
		} else if (correctAnswers >= incorrectAnswers * 2 && correctAnswers + incorrectAnswers >= gameTime / (int)gameSettings.Capacity / 2f) {
			var time = AudioController.I.PlayDance(0);
			SorobanAnimator.I.Dance(time);
		} else {
			AudioController.I.PlayCorrectAnswer();
			SorobanAnimator.I.Happy();
		}

		var message = AppManager.GetLangString("correct_message") + ": {0}\n" + AppManager.GetLangString("incorrect_message") + ": {1}";
		PopupController.I.Show(string.Format(message, correctAnswers, incorrectAnswers));

		// Theme ids are joined with no separator into one string saved with the score, so ids 1, 2
		// and 5 are stored as "125".
		var themeStr = string.Empty;
		for (int i = 0; i < gameSettings.ThemeIds.Count; i++)
		{
			themeStr += gameSettings.ThemeIds[i];
		}
		DBManager.I.InsertGuessNumberScore(themeStr, (int)gameSettings.Capacity, correctAnswers, incorrectAnswers, gameTime, showTime);

		// Cleared after the call so a started game reports back only once.
		if (returnAction != null) {
			returnAction(new Vector2(correctAnswers, gameTime));
			returnAction = null;
		}
	}

    private void GenerateSequense()
    {
		UIPrimeController.GoLoadingPanel(false);

		abacusCtrl.ToggleKnuckles(true);

		int newNumber = shownNumber;
		// Draws again until the number differs from the previous one, so the same value never
		// appears twice in a row; a single theme id can only give one number, which is kept.
		do {
			string numberStr = string.Empty;
			// Each of the Capacity digits is drawn independently from ThemeIds. With Capacity 3
			// over ids 2 and 7, the result could be "272". A leading zero shortens the parsed
			// value, so "05" becomes 5.
			for (int i = 0; i < (int)gameSettings.Capacity; i++) {
				numberStr += gameSettings.ThemeIds[UnityEngine. Random.Range (0, gameSettings.ThemeIds.Count)];
			}
			// A string that does not parse as int keeps the old number, so the loop draws again
			// when more than one id exists.
			if (!int.TryParse(numberStr, out newNumber)) {
				newNumber = shownNumber;
			}
		} while (newNumber == shownNumber && gameSettings.ThemeIds.Count > 1);
		shownNumber = newNumber;

		abacusCtrl.ClearFactor();
		abacusCtrl.AnimateNumber(shownNumber);

		// A show time of zero or less leaves the number visible until the player answers.
		if (showTime <= 0) return;
		showNumberCrt = StartCoroutine(ShowNumberCrt());
	}

	/// <summary>
	/// After showTime seconds the knuckles are switched off; submitting an answer cancels this
	/// wait.
	/// </summary>
	private IEnumerator ShowNumberCrt() {
		yield return new WaitForSeconds(showTime);
		abacusCtrl.ToggleKnuckles(false);
	}
}
