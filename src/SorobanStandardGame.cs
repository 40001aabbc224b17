/*
 * Standard PlusMinusGame variant that checks the typed answer, colors it on the board, credits
 * bonus time, registers every result through the soroban panel and plays a reaction. After a
 * finished round it returns to settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class SorobanStandardGame : PlusMinusGame {
    public override void OnInterrupt()
    {
        base.OnInterrupt();

        Singleton<UIPrimeController>.I.GoTimerPanel(false);
        Singleton<DisplayController>.I.GoSettings();
        Singleton<UIPrimeController>.I.GoSoroban(false);
    }
    public override void ConfirmAnswer(params object[] args)
    {
        base.ConfirmAnswer(args);

        bool parsed = int.TryParse(boardCtrl.inputField.text, out inputAnswerInt);
        if (!parsed) inputAnswerInt = -1;
        bool isCorrect = parsed && localNextCorrectAnswer == inputAnswerInt;
        boardCtrl.SetNumberString(inputAnswerInt.ToString());

        if (isCorrect)
            boardCtrl.SetColor (Color.green);
        else
            boardCtrl.SetColor (Color.red);

        // When repeat is off, the board ends up showing the correct answer instead of the input.
        if (!repeat) boardCtrl.SetNumberString(localNextCorrectAnswer.ToString());

        if (isCorrect) {
            // Bonus time is computed from delay and the number of terms in sequence.
            float gainingTime = SorobanUtility.GetBonusTime (delay, sequence.Length);
            Singleton<Session>.I.UpdateTimerOnCorrectAnswer (gainingTime);
        }

        // Unlike the homework variants, the result is registered on every answer, repeat or not.
        activeCallbacks.Add(CallbackAction.DataSave);
        Singleton<UIPrimeController>.I.sorobanPanel.RegisterResult(localNextCorrectAnswer, inputAnswerInt, (ICallback)host);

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
            Singleton<SorobanAnimator>.I.Angry((ICallback)host);
            Singleton<AudioController>.I.PlayWrongAnswer ();
        }
    }

    /// <summary>
    /// Returns to settings only when the base reports the round finished; otherwise nothing more
    /// happens here.
    /// </summary>
    public override bool RestConfirmAnswer(ref int gameCount)
    {
        if (!base.RestConfirmAnswer(ref gameCount))
            return false;

        Singleton<DisplayController>.I.GoSettings();
        Singleton<UIPrimeController>.I.GoSoroban(false);

        return true;
    }
}
