using UnityEngine;

/// <summary>
/// A multiplication set of manual homework: played and saved like the standard game, then the
/// homework goes on.
/// </summary>
public class MultiplyManualHomeworkGame : MultiplyStandardGame
{
    public override void OnInterrupt()
    {
        Singleton<Session>.I.PlayingStopped();

        // Mandatory homework cannot be left; the student returns to the homework screen instead.
        if (Singleton<HomeworkController>.I.IsCurrentHomeworkMandatory)
        {
            Singleton<GameSelection>.I.GoHomework(true);
            return;
        }

        Singleton<PopupController>.I.Show(AppManager.GetLangString("leave_homework"), 4, PopupType.Default);
        Singleton<HomeworkController>.I.QuitHomework();
        base.OnInterrupt();
        Singleton<UIPrimeController>.I.GoSorobanMultiply(false);
    }

    protected override void OnLastGamePlayed()
    {
        Singleton<HomeworkController>.I.ContinueManualHomework();
    }
}
