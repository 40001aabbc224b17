/*
 * Base for multiplication modes: GameType is fixed to Multiply, interrupt and answer handling are
 * left to subclasses, and Init unpacks a nine-item argument array into shared protected fields.
 */
using TMPro;
using UnityEngine;

public abstract class MultiplyGame : IGame
{
	#region IGame
	public abstract void OnInterrupt();

	public abstract void ConfirmAnswer(params object[] args);

	public abstract bool RestConfirmAnswer(ref int gameCount);

	/// <summary>
	/// Argument order is fixed: host, settings, active callbacks, response, abacus, show-time
	/// coroutine, repeat text, answer input, blink method name. A value of the wrong type at any
	/// index throws InvalidCastException.
	/// </summary>
	public virtual void Init(params object[] args)
	{
		host = args[0];
		gameSettings = (GameSettings)args[1];
		activeCallbacks = (ActiveCallbacks)args[2];
		currentResponse = (SequenceMultiplyResponse)args[3];
        abacusCtrl = (AbacusController) args[4];
        showTimeCrt = (Coroutine) args[5];
        repeatText = (TextMeshProUGUI) args[6];
        answerInput = (TMP_InputField) args[7];
        blinkRMethodName = (string)args[8];
    }

	public GameType GameType
	{
		get
		{
			return GameType.Multiply;
		}
	}

	#endregion
	protected int inputAnswerInt = -1;
    protected int nextCorrectAnswer = -1;

	protected object host;
	protected GameSettings gameSettings;

	protected ActiveCallbacks activeCallbacks;

	protected SequenceMultiplyResponse currentResponse;
	protected AbacusController abacusCtrl;
    protected Coroutine showTimeCrt;
    protected TextMeshProUGUI repeatText;
    protected TMP_InputField answerInput;

    protected string blinkRMethodName;
}
