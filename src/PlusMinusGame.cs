/*
 * Base for addition and subtraction modes: Init unpacks twelve arguments into shared fields,
 * ConfirmAnswer records the expected answer and moves the camera, and RestConfirmAnswer decides
 * whether to repeat, go on or finish.
 */
using TMPro;
using UnityEngine;

public abstract class PlusMinusGame : IGame
{
	#region IGame

	public GameType GameType
    {
		get
		{
			return gameType;
		}
	}
    protected ActiveCallbacks activeCallbacks;
    public NewDataStat _newStat;
    /// <summary>
    /// Argument order is fixed: host, settings, sequence, game type, delay, repeat, one-string,
    /// date, callbacks, board, repeat text, blink method name. A wrong type throws
    /// InvalidCastException.
    /// </summary>
    public virtual void Init(params object[] args)
	{
	    host = args[0];
        gameSettings = (GameSettings)args[1];
		sequence = (int[])args[2];
		gameType = (GameType)args[3];
		delay = (float)args[4];
		repeat = (bool)args[5];
		oneString = (bool)args[6];
		date = (string)args[7];
        activeCallbacks = (ActiveCallbacks)args[8];
        boardCtrl = (BoardController) args[9];
        repeatText = (TextMeshProUGUI) args[10];
        blinkRMethodName = (string)args[11];
	}

	public virtual void OnInterrupt()
	{
        Session.I.PlayingStopped();
	}

	public virtual void ConfirmAnswer(params object[] args) {
		localNextCorrectAnswer = (int)args[0];

        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);
	}

	/// <summary>
	/// With repeat on, a wrong answer replays the same setup through Reuse without using up a game.
	/// Otherwise gameCount drops and the board is hidden. Starting from 3, the first finished game
	/// leaves 2, so NextGame runs; true is returned only once the count reaches 0.
	/// </summary>
	public virtual bool RestConfirmAnswer(ref int gameCount)
	{
        ((MonoBehaviour)host).CancelInvoke(blinkRMethodName);
        repeatText.gameObject.SetActive(false);
        if (localNextCorrectAnswer != inputAnswerInt && repeat)
		{
			((IReusable)host).Reuse();
			return false;
		}

        Session.I.PlayingStopped();
		gameCount--;

		UIPrimeController.I.sorobanPanel.GamePlayed();

		boardCtrl.numberText.gameObject.SetActive(false);
        boardCtrl.inputField.gameObject.SetActive(false);

		if (gameCount > 0)
		{
			((IReusable)host).NextGame();
			return false;
		}

		return true;
	}
    #endregion

    #region INUMPAD INTPUT
    protected int inputAnswerInt = -1;
	protected int localNextCorrectAnswer = -1;
	#endregion

	#region GAME_SETTINGS
    protected object host;
	protected GameSettings gameSettings;
	protected int[] sequence;
	protected GameType gameType;
	protected float delay;
	protected bool repeat;
	protected bool oneString;
	protected string date;
    protected BoardController boardCtrl;
	protected TextMeshProUGUI repeatText;

    protected string blinkRMethodName;
    #endregion

}
