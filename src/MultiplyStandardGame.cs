using UnityEngine;

/// <summary>
/// Multiplication practice: the product of the number shown on the abacus and its factor is typed,
/// judged and answered by the teacher; a right answer is saved with the seconds it took. With
/// repeat on, a wrong answer may be tried once more. The homework games change only how a result
/// is saved and where the game leads when it is left or its last game is played.
/// </summary>
public class MultiplyStandardGame : MultiplyGame
{
    protected int secondsUsed;

    protected bool IsCorrect => inputAnswerInt == nextCorrectAnswer;

    public override void OnInterrupt()
    {
        Singleton<UIPrimeController>.I.GoTimerPanel(false);
        // The panel stops the game and goes back to its settings.
        ((IReusable)host).Finish(Vector2.zero);
    }

    /// <summary>
    /// args[0] is the whole seconds the answer took.
    /// </summary>
    public override void ConfirmAnswer(params object[] args)
    {
        // The task the host started ends with its answer; the host goes on once nothing is pending.
        activeCallbacks.Finish(CallbackAction.Start);
        secondsUsed = (int)args[0];
        nextCorrectAnswer = currentResponse.abacus * currentResponse.factor;
        // An answer that does not parse stays -1, which no product equals.
        if (!int.TryParse(answerInput.text.Trim(), out inputAnswerInt))
            inputAnswerInt = -1;

        // Hidden beads come back beside the answer, coloured by the verdict.
        if (showTimeCrt != null)
            ((MonoBehaviour)host).StopCoroutine(showTimeCrt);
        abacusCtrl.ToggleKnuckles(true);
        answerInput.textComponent.color = IsCorrect ? Color.green : Color.red;

        SaveResult();

        activeCallbacks.Add(CallbackAction.Animation);
        if (IsCorrect)
        {
            if (!Singleton<Session>.I.IsWinStreakBonus)
            {
                Singleton<SorobanAnimator>.I.Happy((ICallback)host);
                Singleton<AudioController>.I.PlayCorrectAnswer();
            }
            else
            {
                float clipLength = Singleton<AudioController>.I.PlayDance(0);
                Singleton<SorobanAnimator>.I.Dance(clipLength, (ICallback)host);
            }
        }
        else
        {
            Singleton<SorobanAnimator>.I.Angry((ICallback)host);
            Singleton<AudioController>.I.PlayWrongAnswer();
        }
    }

    /// <summary>
    /// Counts the game played and starts the next one; true after the last game.
    /// </summary>
    public override bool RestConfirmAnswer(ref int gameCount)
    {
        ((MonoBehaviour)host).CancelInvoke(blinkRMethodName);
        repeatText.gameObject.SetActive(false);
        // The retry shows the same task again and uses up no game.
        if (!IsCorrect && gameSettings.IsRepeat && ((Replay)host).IsReplay)
        {
            ((Replay)host).OnAcceptReplay();
            return false;
        }

        Singleton<Session>.I.PlayingStopped();
        gameCount--;
        if (gameCount > 0)
        {
            ((IReusable)host).NextGame();
            return false;
        }

        OnLastGamePlayed();
        return true;
    }

    /// <summary>
    /// Only right answers are saved, since the server counts every saved product as solved; a
    /// wrong one ends the win streak.
    /// </summary>
    protected virtual void SaveResult()
    {
        if (!IsCorrect)
        {
            Singleton<Session>.I.ResetWinStreak();
            return;
        }

        activeCallbacks.Add(CallbackAction.DataSave);
        Singleton<Session>.I.RequestWriteMultResult((ICallback)host, secondsUsed, currentResponse.factor,
            (int)gameSettings.Capacity, gameSettings.ShowTime);
    }

    protected virtual void OnLastGamePlayed()
    {
        ((IReusable)host).Finish(Vector2.zero);
    }
}
