using UnityEngine;

/// <summary>
/// A multiplication set of auto homework, played against the homework countdown; args[9] must be
/// the panel offering another try. Every answer is sent to the homework, except a first wrong one,
/// which waits on that panel: trying again replays the task, declining sends the answer.
/// </summary>
public class MultiplyAutoHomeworkGame : MultiplyStandardGame
{
    private RectTransform anotherTryPanel;

    public override void Init(params object[] args)
    {
        base.Init(args);
        anotherTryPanel = (RectTransform)args[9];
    }

    public override void OnInterrupt()
    {
        Singleton<PopupController>.I.Show(AppManager.GetLangString("leave_homework"), 4, PopupType.Default);
        Singleton<HomeworkController>.I.QuitHomework();
        base.OnInterrupt();
        Singleton<UIPrimeController>.I.GoSorobanMultiply(false);
    }

    public override void ConfirmAnswer(params object[] args)
    {
        base.ConfirmAnswer(args);

        // The host is notified once per animation, so eating sushi adds a second one.
        if (Singleton<TableManager>.I.CheckSushiEatingEvent((ICallback)host))
            activeCallbacks.Add(CallbackAction.Animation);

        if (!IsCorrect && ((Replay)host).IsReplay)
        {
            activeCallbacks.Add(CallbackAction.SubmitWait);
            anotherTryPanel.gameObject.SetActive(true);
        }
    }

    protected override void SaveResult()
    {
        if (!IsCorrect && ((Replay)host).IsReplay)
            return;

        activeCallbacks.Add(CallbackAction.DataSave);
        Singleton<HomeworkController>.I.RegisterResult(GameType.Multiply, (ICallback)host, nextCorrectAnswer,
            inputAnswerInt, secondsUsed, currentResponse.factor);
    }

    protected override void OnLastGamePlayed()
    {
        Singleton<Session>.I.PauseTimer();
        // Casting to int truncates, so any remaining time under one second counts as finished.
        if ((int)Singleton<Session>.I.AutoHWTimer <= 0f)
            Singleton<HomeworkController>.I.FinishAutoHomework();
        else
            Singleton<HomeworkController>.I.Init(false);
    }
}
