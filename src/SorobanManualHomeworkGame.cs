/*
 * Manual homework variant of PlusMinusGame. Answers are checked, colored on the board, credited
 * with bonus time, registered through the soroban panel and followed by a reaction animation, and
 * after a round the manual homework continues.
 */
using UnityEngine;
using UnityEngine.UI;

public class SorobanManualHomeworkGame : PlusMinusGame {
    public override void OnInterrupt()
    {
        base.OnInterrupt();

        // Mandatory homework cannot be left: the player is sent back to homework and none of the
        // quit steps below run.
        if (Singleton<HomeworkController>.I.IsCurrentHomeworkMandatory) {
            Singleton<GameSelection>.I.GoHomework(true);
            return;
        }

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
        if (!parsed) inputAnswerInt = -1;
        bool isCorrect = parsed && localNextCorrectAnswer == inputAnswerInt;
        boardCtrl.SetNumberString (inputAnswerInt.ToString ());

        if (isCorrect)
            boardCtrl.SetColor (Color.green);
        else
            boardCtrl.SetColor (Color.red);

        // Without repeat, the correct answer replaces the typed one on the board.
        if (!repeat) boardCtrl.SetNumberString (localNextCorrectAnswer.ToString ());

        if (isCorrect) {
            float gainingTime = SorobanUtility.GetBonusTime (delay, sequence.Length);  
            Singleton<Session>.I.UpdateTimerOnCorrectAnswer (gainingTime);
        }

        // Results are saved on every first attempt but on a repeat only when correct; a wrong
        // repeat saves nothing and adds no DataSave entry.
        if (isCorrect || !repeat) {
            activeCallbacks.Add(CallbackAction.DataSave);
            Singleton<UIPrimeController>.I.sorobanPanel.RegisterResult (
                    localNextCorrectAnswer, inputAnswerInt, (ICallback)host);
        }

        activeCallbacks.Add (CallbackAction.Animation);
        // A win-streak bonus swaps the happy reaction for a dance that lasts exactly as long as
        // the clip PlayDance returns.
        if (isCorrect) {
            if (!Singleton<Session>.I.IsWinStreakBonus) {
                Singleton<SorobanAnimator>.I.Happy((ICallback)host);
                Singleton<AudioController>.I.PlayCorrectAnswer ();
            } else {
                float clipLength = Singleton<AudioController>.I.PlayDance (0);
                Singleton<SorobanAnimator>.I.Dance (clipLength, (ICallback)host);
            }
        } else {
            Singleton<SorobanAnimator>.I.Angry((ICallback)host);
            Singleton<AudioController>.I.PlayWrongAnswer();
        }
    }

    public override bool RestConfirmAnswer(ref int gameCount)
    {
        if (!base.RestConfirmAnswer (ref gameCount))
            return false;

        Singleton<HomeworkController>.I.ContinueManualHomework ();

        return true;
    }
}
