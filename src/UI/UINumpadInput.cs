/*
 * Provides an on-screen numpad that writes into a bound TMP input field. Digit buttons append,
 * backspace removes, and submit is passed on to the ISubmitAcceptor given to Init. seqText shows
 * the sequence string set by SetSeqString followed by the current input, and it is refreshed after
 * each edit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace UI
{
    public class UINumpadInput : MonoBehaviour, INumpadInput
    {
        public Text seqText;

        private TMP_InputField inputObj;
        private Platformer.ISubmitAcceptor submitTo;
        private Button[] buttons;
        private string seqString;

        public GameObject MyObject { get; private set; }

        public bool IsInteractable
        {
            // Reports the state of the first button only, since SetInteractable sets all of them
            // alike.
            get { return buttons[0].IsInteractable(); }
            set { SetInteractable(value); }
        }

        public void Init(TMP_InputField inputObj, ISubmitAcceptor submitObj)
        {
            this.inputObj = inputObj;
            submitTo = submitObj;

            SetInteractable(true);
            inputObj.text = string.Empty;
            UpdateSeq();
        }

        public void SetCorrectAnswer(int answer)
        {
        }

        public void OnEnterNumber(TextMeshProUGUI numberText)
        {
            OnEnterSymbol(numberText.text);
        }

        public void OnEnterSymbol(string symbol)
        {
            string prevText = inputObj.text;
            // Input is capped by the field's characterLimit when it is positive, and separately at
            // six characters. With 12345 entered, a sixth digit is accepted and a seventh is
            // dropped.
            if (inputObj.characterLimit > 0 && prevText.Length >= inputObj.characterLimit)
            {
                return;
            }
            if ((inputObj.text + symbol).Length > 6)
            {
                return;
            }
            inputObj.text += symbol;
            UpdateSeq();
        }
        public void OnBackspase()
        {
            string prevText = inputObj.text;

            if (prevText.Length == 0) // no string(exit)
            {
                return;
            }

            // Removes the last character and trims what remains; empty input is left unchanged.
            inputObj.text = prevText.Substring(0, prevText.Length - 1).Trim();
            UpdateSeq();
        }

        public void OnSubmit()
        {
            submitTo.OnSubmit();
        }

        private void Awake()
        {
            MyObject = gameObject;
            // Buttons are collected once on Awake, so children added later aren't included.
            buttons = gameObject.GetComponentsInChildren<Button>();
        }

        private void SetInteractable(bool value)
        {
            for (int i = 0; i < buttons.Length; i++) buttons[i].interactable = value;
        }

        public void SetSeqString(string text)
        {
            seqString = text;
            seqText.text = text;
        }

        public void UpdateSeq()
        {
            seqText.text = seqString + inputObj.text;
        }
    }
}
