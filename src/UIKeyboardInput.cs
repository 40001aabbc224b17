/*
 * Passes a submit from a text input field on to an acceptor, replacing blank input with "0" first,
 * and switches the child button's interactability. Start caches the game object and child button
 * that Init and IsInteractable use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIKeyboardInput : MonoBehaviour, INumpadInput {
	public GameObject MyObject { get; private set; }
	public bool IsInteractable { get => button.IsInteractable(); set => SetInteractable(value); }

	private ISubmitAcceptor submitTo;
	private Button button;
	private TMP_InputField inputObj;

	/// <summary>
	/// Call only after Start has run, since MyObject and button are set there.
	/// </summary>
	public void Init(TMP_InputField inputObj, ISubmitAcceptor submitObj) {
		this.inputObj = inputObj;
		this.submitTo = submitObj;
		MyObject.SetActive(true);
		SetInteractable(true);
		inputObj.text = string.Empty;
	}

	public void OnBackspase() {

	}

	public void OnEnterNumber(TextMeshProUGUI numberText) {

	}

	public void OnEnterSymbol(string symbol) {

	}

	public void OnSubmit() {
		// Text with only whitespace counts as blank, so "  " becomes "0".
		if (string.IsNullOrEmpty(inputObj.text.Trim())) {
			inputObj.text = "0";
		}
		submitTo.OnSubmit();
	}

	public void SetCorrectAnswer(int answer) {

	}

    void Start() {
		MyObject = this.gameObject;
		button = this.gameObject.GetComponentInChildren<Button>();
    }

	private void SetInteractable(bool value) {
		button.interactable = value;
	}
}
