/*
 * Shows a manual homework's date header and its settings on a UINextSetPanel, for both the old-API
 * response and the new-API homework type. Each update stores its input, and UpdateLanguage redraws
 * from the stored value that matches Session.IsNewApi when the language changes. The subscription
 * is held only while the panel is enabled. OnCancel either logs out or quits the homework.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHomework : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private UINextSetPanel gamePanel;
    [SerializeField] private Button cancelButton;

    private bool langChangeSubscribed = false;
    /// <summary>
    /// Key is the noHomework flag and Value is the old-API response; both are replayed by
    /// UpdateLanguage.
    /// </summary>
    private KeyValuePair<bool, ManualHomeworkResponse> savedHomework;
    private Api.Types.Homework savedNewHomework;

    private void Start()
    {
        headerText.transform.parent.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (!langChangeSubscribed)
        {
            Session.OnLanguageChange += UpdateLanguage;
            langChangeSubscribed = true;
        }
    }

    private void OnDisable()
    {
        if (langChangeSubscribed)
        {
            Session.OnLanguageChange -= UpdateLanguage;
            langChangeSubscribed = false;
        }
    }

    public void Init()
    {
        cancelButton.gameObject.SetActive(false);

        gamePanel.SetEmpty();
    }

    public void UpdateHomework(bool noHomework, ManualHomeworkResponse homework)
    {
        savedHomework = new(noHomework, homework);

        headerText.transform.parent.gameObject.SetActive(true);

        // A null response is treated the same as an explicit "no homework". The cancel button
        // keeps its previous state.
        if (noHomework || (homework == null))
        {
            gamePanel.SetEmpty();
            headerText.text = AppManager.GetLangString("no_homework");
            return;
        }

        // The old-API date string is appended as received, while the new-API path reformats it.
        headerText.text = AppManager.GetLangString("homework_for") + " " + homework.date;
        string topicShortName = SorobanUtility.GetTopicShortName(homework.gameType, homework.topic);
        string miniGameNameText = AppManager.GetLangString($"MiniGameName{(int)homework.gameType}");

        // The task count comes from game_count, and the game level is always 0 on this path.
        gamePanel.SetNextHomework(miniGameNameText,
                                   capacity: homework.digits,
                                   speed: homework.speed,
                                   showTime: homework.show_time,
                                   gameTime: homework.game_time,
                                   actions: homework.actions,
                                   tasks: homework.game_count,
                                   optype: homework.optype,
                                   opnum: homework.opnum,
                                   gameLevel: 0,
                                   Singleton<HomeworkController>.I.CalculateTypesSprites[homework.calculate],
                                   topicShortName);

        cancelButton.gameObject.SetActive(true);
    }

    public void OnCancel()
    {
        // A mandatory manual homework cannot simply be quit. Cancelling it logs the user out.
        if (Session.I.IsHomeworkSet && Session.I.HomeworkType == HomeworkType.Manual && Singleton<HomeworkController>.I.IsCurrentHomeworkMandatory)
        {
            Session.I.LogOut(null, true);
        }
        else
        {
            Singleton<HomeworkController>.I.QuitHomework();
        }
    }

    /// <summary>
    /// The new-API homework (null: none) is kept apart from savedHomework, for UpdateLanguage.
    /// </summary>
    internal void UpdateNewHomework(bool noHomework, Api.Types.Homework homework)
    {
        savedNewHomework = homework;
        headerText.transform.parent.gameObject.SetActive(true);

        if (noHomework || (homework == null))
        {
            gamePanel.SetEmpty();
            headerText.text = Session.I.GetLanguageString("no_homework");
            return;
        }

        // DateTime.Parse reads the date with the current culture, and the header shows it as
        // two-digit day, month and year separated by dots.
        headerText.text = string.Format("{0} {1:dd.MM.yy}", Session.I.GetLanguageString("homework_for"), System.DateTime.Parse(homework.date));

        gamePanel.SetNextHomework(homework);
    }

    private void UpdateLanguage()
    {
        // On the new API, a null stored homework is replayed as "no homework".
        if (Session.IsNewApi)
            UpdateNewHomework(savedNewHomework == null, savedNewHomework);
        else
            UpdateHomework(savedHomework.Key, savedHomework.Value);
    }
}
