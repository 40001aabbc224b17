/*
 * Homework variant of PlusMinusGame that checks a typed answer, shows it on the board, banks bonus
 * time and results, and queues reaction animations. Once the base round check passes, it either
 * finishes or restarts the timed homework. Interrupting shows a leave message, quits homework and
 * returns the UI to settings and the soroban view.
 */
using UnityEngine;
using UnityEngine.UI;

public class SorobanAutoHomeworkGame : PlusMinusGame {
    private RectTransform anotherTryPanel;

    public override void Init(params object[] args) {
        base.Init (args);
        // Init expects at least 13 arguments, and index 12 must be the RectTransform of the retry
        // panel shown in ConfirmAnswer.
        anotherTryPanel = (RectTransform)args[12];
    }

    public override void OnInterrupt()
    {
        base.OnInterrupt();

        Singleton<PopupController>.I.Show(AppManager.GetLangString("leave_homework"), 4, PopupType.Default);
        Singleton<UIPrimeController>.I.sorobanPanel.OnReset();
        Singleton<HomeworkController>.I.QuitHomework();

        gameSettings.CalculateId = 2;

        Singleton<UIPrimeController>.I.GoTimerPanel(false);
        Singleton<DisplayController>.I.GoSettings();
        Singleton<UIPrimeController>.I.GoSoroban(false);
    }
    public override void ConfirmAnswer(params object[] args)
    {
        base.ConfirmAnswer(args);

        bool parsed = int.TryParse (boardCtrl.inputField.text, out inputAnswerInt);
        // An unparsable entry becomes -1 and always counts as wrong, since isCorrect also needs
        // parsed.
        if (!parsed) inputAnswerInt = -1;
        bool isCorrect = parsed && localNextCorrectAnswer == inputAnswerInt;
        boardCtrl.SetNumberString (inputAnswerInt.ToString ());

        bool isReplay = ((Replay)host).IsReplay;
        if (isCorrect)
            boardCtrl.SetColor (Color.green);
        else
            boardCtrl.SetColor (Color.red);
        // The host must be a Replay. Outside replay the board is overwritten with the correct
        // answer, so the typed value stays visible only during replay.
        if (!isReplay) 
			boardCtrl.SetNumberString (localNextCorrectAnswer.ToString ());

        if (isCorrect) {
            float gainingTime = SorobanUtility.GetBonusTime (delay, sequence.Length);
            Singleton<Session>.I.UpdateTimerOnCorrectAnswer (gainingTime);
        }

        // Results are stored for every non-replay answer, but in replay only when correct.
        if (isCorrect || !isReplay) {
            activeCallbacks.Add(CallbackAction.DataSave);
            Singleton<HomeworkController>.I.RegisterResult (gameType, (ICallback)host, localNextCorrectAnswer, inputAnswerInt);
        }

        // Each activeCallbacks entry pairs with a notification to the host callback;
        // SorobanAnimator notifies Animation when the reaction ends.
        activeCallbacks.Add (CallbackAction.Animation);
        if (isCorrect) {
            if (!Singleton<Session>.I.IsWinStreakBonus) {
                Singleton<SorobanAnimator>.I.Happy ((ICallback)host);
                Singleton<AudioController>.I.PlayCorrectAnswer ();
            } else {
                float clipLength = Singleton<AudioController>.I.PlayDance (0);
                Singleton<SorobanAnimator>.I.Dance (clipLength, (ICallback)host);
            }
        } else {
            Singleton<SorobanAnimator>.I.Angry ((ICallback)host);
            Singleton<AudioController>.I.PlayWrongAnswer ();
        }

        // When the timer report leaves fewer rolls than are shown, EatSushi is queued with the
        // same host callback, so a second Animation entry is added.
        if (Singleton<TableManager>.I.CheckSushiEatingEvent((ICallback)host))
            activeCallbacks.Add (CallbackAction.Animation);

		// args[0] is compared with the input, so a wrong replay answer opens the retry panel and
		// adds a SubmitWait entry.
		if ((int)args[0] != inputAnswerInt && isReplay) {
			activeCallbacks.Add (CallbackAction.SubmitWait);
			anotherTryPanel.gameObject.SetActive (true);
		}
    }

    public override bool RestConfirmAnswer(ref int gameCount)
    {
        if (!base.RestConfirmAnswer(ref gameCount))
            return false;

        // The timer is truncated to int first, so 0.7 seconds left already counts as finished.
        if ((int)Singleton<Session>.I.AutoHWTimer <= 0f)
            Singleton<HomeworkController>.I.FinishAutoHomework();
        else
            Singleton<HomeworkController>.I.Init(false);

        return true;
    }

}
