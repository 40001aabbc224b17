/*
 * Switches the selection screen between the standard game list and the homework view. When the
 * standard list is shown, each entry is marked available or locked from the session's progress.
 * onHomework remembers the current mode, so the parameterless ToggleStandard can reapply it later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSelection : Singleton<GameSelection> {

    public GameSelectionItem[] standardGames;
    public HomeworkController homeworkController;
    private bool onHomework;

    public static bool PressHomeworkButton = false;

    public void OnQuit() {
        Session.I.LogOut(null, true);
    }

    public void GoStandardGames() {
        homeworkController.gameObject.SetActive(false);
        ToggleStandard(true);
        UIPrimeController.I.GoGameTypePanel();
    }

    public void GoHomework(bool init = true) {
        homeworkController.gameObject.SetActive(true);
        ToggleStandard(false);
        homeworkController.Init(init);
        UIPrimeController.I.GoHomeworkPanel();
    }

    /// <summary>
    /// Shows or hides every non-null entry and sets its availability from its index. Index 0 needs
    /// MaxTopicId &gt;= 0. Indexes 1 and 2 need MaxTopicId &gt;= 12, but when MaxHomeworkId &gt; 2
    /// they need MaxHomeworkId &gt;= 12 instead. Index 3 needs MaxTopicId &gt;= 53. Index 5 follows
    /// IsOlympicAvailable, and any other index stays available. Example: MaxTopicId 20 and
    /// MaxHomeworkId 5 lock indexes 1 and 2, since 5 &lt; 12.
    /// </summary>
    public void ToggleStandard(bool toggle) {
        onHomework = !toggle;
        for (int i=0; i<standardGames.Length; ++i) {
            if (standardGames[i]) {
                bool available = true;
                switch(i) {
                    case 0:
                        available = Session.I.MaxTopicId >= 0;
                        break;
                    case 1:
                        available = Session.I.MaxTopicId >= 12;
                        if (Session.I.MaxHomeworkId > 2) {
                            available = Session.I.MaxHomeworkId >= 12;
                        }
                        break;
                    case 2:
                        available = Session.I.MaxTopicId >= 12;
                        if (Session.I.MaxHomeworkId > 2) {
                            available = Session.I.MaxHomeworkId >= 12;
                        }
                        break;
                    case 3:
                        available = Session.I.MaxTopicId >= 53;
                        break;
                    case 5:
                        available = Session.I.IsOlympicAvailable;
                        break;
                }

                standardGames[i].gameObject.SetActive(toggle);
                standardGames[i].SetAvailability(available);
            }
        }
    }

    /// <summary>
    /// Reapplies the current mode, which re-evaluates availability against the latest session
    /// values.
    /// </summary>
    internal void ToggleStandard() {
        ToggleStandard(!onHomework);
    }
}
