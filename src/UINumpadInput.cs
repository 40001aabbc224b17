/*
 * On-screen numpad that appends pressed symbols to a bound input field and hands submission to an
 * ISubmitAcceptor. Start must run before Init, because Init uses MyObject and the button list that
 * Start collects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Simple interface for enter numbers
/// </summary>
public class UINumpadInput : MonoBehaviour, INumpadInput
{
	#region Fields

	[System.NonSerialized]
	public TMP_InputField inputObj;

	private ISubmitAcceptor submitTo;

	private Button[] buttons;

	#endregion

	#region Properties

	public GameObject MyObject { get; private set; }
	public bool IsInteractable 
	{ 
		// Reports the first child button's state; SetInteractable sets every button alike.
		get => buttons[0].IsInteractable();
		set => SetInteractable(value);
	}

    #endregion

    #region INumpadInput Methods

    public void Init(TMP_InputField inputObj, ISubmitAcceptor submitObj)
	{
		this.inputObj = inputObj;
		submitTo = submitObj;
		MyObject.SetActive(true);
		SetInteractable(true);
		this.inputObj.text = string.Empty;
	}

	/// <summary>
	/// Used in olympx numpad
	/// </summary>
	/// <param name="answer"></param>
	public void SetCorrectAnswer(int answer) { }
	
	#endregion

    public void OnEnterNumber(TextMeshProUGUI numberText)
	{
		OnEnterSymbol(numberText.text);
	}

	public void OnEnterSymbol(string symbol)
	{
		if (inputObj.text.Length >= inputObj.characterLimit) return;

		inputObj.text += symbol;
	}

	public void OnBackspase()
	{
		string value = inputObj.text;
		if (value.Length == 0) return;
		// Drops the last character and then trims, so a trailing space left behind is removed as
		// well.
		inputObj.text = value[..^1].Trim();
	}

	public void OnSubmit()
	{
		// A blank entry is turned into "0" before the acceptor is told to submit.
		if (string.IsNullOrEmpty(inputObj.text.Trim()))
			inputObj.text = "0";

		submitTo.OnSubmit();
	}

	void Start()
	{
		MyObject = this.gameObject;
		buttons = gameObject.GetComponentsInChildren<Button>();
	}

	void SetInteractable(bool value)
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].interactable = value;
	}
}
