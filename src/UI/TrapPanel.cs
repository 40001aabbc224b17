/*
 * Runs the trap mini-game. A number sequence is fetched through GameManager, displayed for
 * showTime seconds, then hidden while the player types the answer on the numpad. OnSubmit records
 * whether the typed number equals the sum kept from the sequence, and the ShowSequence coroutine,
 * which waits for that flag, applies the outcome. A wrong answer costs a bead and starts a new
 * sequence, or closes the panel when no beads are left. A right answer frees the player and, on
 * the trap's first success, grants a bead part.
 */
using Platformer;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TrapPanel : UIPanel, ISubmitAcceptor
    {
        public TMP_InputField inputField;
        public UINumpadInput numpadInput;
        public Text seqText;
        public Image imageBg;

        public float showTime = 6f;

        private Game.Trap _currentTrap;

        private bool _inputDone, _isWrong;
        private int _correctAnswer;
        private Coroutine _currentGame;
        private string _currentSeq;

        /// <summary>
        /// With isNew false the last sequence shown is replayed without a new request; otherwise a
        /// new one is requested. Any running sequence coroutine is stopped first so two cannot
        /// drive the panel at once.
        /// </summary>
        public void Init(Game.Trap trap, bool isNew = true)
        {
            _currentTrap = trap;

            seqText.text = "";
            inputField.text = "";
            _inputDone = false;
            numpadInput.gameObject.SetActive(false);

            if (_currentGame != null)
                StopCoroutine(_currentGame);

            if (isNew)
            {
                GetNewSeq();
            }
            else
            {
                Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
                _currentGame = StartCoroutine(ShowSequence(_currentSeq));
            }
            
        }

        public void OnSubmit()
        {
            // Text that isn't a whole number counts as wrong. Setting _inputDone releases the wait
            // loop in ShowSequence.
            if (int.TryParse(inputField.text, out int userInput))
            {
                _isWrong = _correctAnswer != userInput;
            }
            else
            {
                _isWrong = true;
            }

            _inputDone = true;
        }

        public void Close()
        {
            StopAllCoroutines();

            gameObject.SetActive(false);
        }

        public int GetCorrectAnswer()
        {
            return _correctAnswer;
        }

        private void Start()
        {
            // Binds the numpad to the input field and to this panel, so the numpad's submit button
            // reaches OnSubmit.
            numpadInput.Init(inputField, this);
        }

        private void GetNewSeq()
        {
            Singleton<UIPanelManager>.I.Show<UILoadingPanel>();
            GameManager.RequestSequence(OnGameSequenceLoad);
        }

        private void OnGameSequenceLoad(SequenceResponse sequence)
        {
            Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
            _currentGame = StartCoroutine(ShowSequence(sequence.GetStringSeq()));
            // The answer is the sum of the sequence, kept for OnSubmit to compare against.
            _correctAnswer = sequence.GetSum();

        }

        private IEnumerator ShowSequence(string seq)
        {
            AppManager.SetCursorLock(CursorLockMode.None);
            // Remembered so that Init(trap, false) can show the same sequence again.
            _currentSeq = seq;

            numpadInput.SetSeqString(seq);
            yield return new WaitForSeconds(showTime);

            AppManager.SetCursorVisible(true);
            numpadInput.SetSeqString("");
            numpadInput.gameObject.SetActive(true);

            // Checked once per frame until OnSubmit sets the flag.
            while (!_inputDone)
            {
                yield return null;
            }
            if (_isWrong)
            {

                AppManager.SetCursorVisible(false);
                // With no whole beads left, one bead part is taken if there is one and the panel
                // closes. With no parts either, it just closes.
                if (Singleton<PlatformerSettings>.I.AllBeads == 0)
                {
                    if (Singleton<PlatformerSettings>.I.currentParts == 0)
                    {
                        Hide();
                        yield break;
                    }
                    Singleton<PlatformerSettings>.I.AddBeadPart(-1);
                    Hide();
                    yield break;
                }
               
                    // Otherwise one bead is taken and a fresh sequence is requested for the same
                    // trap.
                    Singleton<PlatformerSettings>.I.AddBead(-1);
                Init(_currentTrap, true);
               
            }
            else
            {
                Hide();
                ShowCursor(false);
                Singleton<GameManager>.I.player.inTrap = false;
                // Only the first success on a trap grants a bead part; later successes only
                // release the player.
                if (_currentTrap._secondTime)
                {
                    Debug.Log("Не первый раз");
                }
                else
                {
                    _currentTrap._secondTime = true;
                    Singleton<PlatformerSettings>.I.AddBeadPart(1);
                }
                
            }
        }

        /// <summary>
        /// Every close, after a right or a wrong answer, re-enables game input, clears the player's
        /// trap flag and disables the trap.
        /// </summary>
        public override void Hide()
        {
            AppManager.SetCursorBlockHide(false);
            base.Hide();
            Singleton<GameManager>.I.SetInputActive(true, true);
            Singleton<GameManager>.I.player.inTrap = false;
            _currentTrap.Disable();
        }

        public override void Show()
        {
            base.Show();
            AppManager.SetCursorBlockHide(true);
        }
    }
}
