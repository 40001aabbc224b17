/*
 * Fills a panel that lists the settings of the next homework set: a header, an optional calculate
 * icon, a level badge and a column of text rows whose parent objects are shown or hidden.
 * SetEmpty, also run from Start, blanks the rows and hides every row parent. One SetNextHomework
 * overload takes loose values and packs rows from fields[0]. The other takes a Homework, clears
 * the panel first and writes from fields[1] through SetFieldText.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Api.Types;

/// <summary>
/// Panel with requirement to next homework set
/// </summary>
public class UINextSetPanel : MonoBehaviour {
	public TextMeshProUGUI header;
	public Image calculate;
	public TextMeshProUGUI gameLevel;
	public TextMeshProUGUI[] fields;

	/// <summary>
	/// Hides the parent objects of the rows, icon and badge rather than the text objects
	/// themselves, so each whole row disappears.
	/// </summary>
	public void SetEmpty()
	{
		// set headers and fields to default state

		if (header) header.text = string.Empty;

		for (int i = 0; i < fields.Length; i++)
		{
			fields[i].text = string.Empty;
			fields[i].transform.parent.gameObject.SetActive(false);
		}

		if (calculate)
		{
			calculate.sprite = Singleton<UIPrimeController>.I?.sorobanPanel.sorobanGamePanel.CalculateTypes[2];
			calculate.transform.parent.gameObject.SetActive(false);
		}	
		
		if (gameLevel)
		{
			gameLevel.text = gameLevel.ToString();
			gameLevel.transform.parent.gameObject.SetActive(false);
		}		
	}

    /// <summary>
    /// Only turns rows on, never off, so rows from an earlier call stay visible unless SetEmpty ran
    /// first. Each value present takes the next free row, so fields must have a row for every value
    /// present, up to seven. Example: capacity 3, speed 0, showTime 1.5, gameTime 0, actions 10,
    /// tasks 0 fill fields[0] with capacity, fields[1] with show time and fields[2] with actions.
    /// </summary>
    public void SetNextHomework(string headerText, int capacity, float speed, float showTime, float gameTime, int actions, int tasks, string optype, string opnum, int gameLevel, Sprite calculate, string topic)
	{
		if (header) header.text = headerText;
		if (this.calculate && calculate != null)
		{
			this.calculate.transform.parent.gameObject.SetActive(true);
			this.calculate.sprite = calculate;
		}
		if (this.gameLevel && gameLevel>0)
		{
			this.gameLevel.transform.parent.gameObject.SetActive(true);
			this.gameLevel.text = gameLevel.ToString();
		}
		int i = 0;
		if (capacity > 0)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("NextGameCapacity") + " " + capacity;
			i++;
		}
		// Speed wins over show time, and game time wins over actions, so only one of each pair is
		// listed.
		if (speed > 0f)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("NextGameSpeed") + " " + speed;
			i++;
		}
		else if (showTime > 0f)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("NextGameShowTime") + " " + showTime;
			i++;
		}
		if (gameTime > 0f)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("StatHeaderTimeText") + ": " + gameTime;
			i++;
		}
		else if (actions > 0)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("NextGameActions") + " " + actions;
			i++;
		}
		if (tasks > 0)
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = AppManager.GetLangString("NextGameTasks") + " " + tasks;
			i++;
		}
		string optypeText = string.Empty;
		// Matching ignores case, and any other optype adds no row; a null optype, opnum or topic
		// throws.
		if (optype.ToLower().Equals("rounding"))
			optypeText = AppManager.GetLangString("RoundingToggleText");
		else if (optype.ToLower().Equals("symmetry"))
			optypeText = AppManager.GetLangString("SymmetryToggleText");
		if (!optypeText.Equals(string.Empty))
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = optypeText;
			i++;
		}
		string opnumText = string.Empty;
		if (opnum.ToLower().Equals("fifty"))
			opnumText = AppManager.GetLangString("OpNumText") + " 50";
		else if (opnum.ToLower().Equals("hundred"))
			opnumText = AppManager.GetLangString("OpNumText") + " 100";
		if (!opnumText.Equals(string.Empty))
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = opnumText;
			i++;
		}
		// The topic row is always the last one, so i is not advanced after it.
		if (!topic.Equals(string.Empty))
		{
			fields[i].transform.parent.gameObject.SetActive(true);
			fields[i].text = Singleton<Session>.I.GetLanguageString("NextGameTopic") + " " + topic;
		}
	}

	/// <summary>
	/// Clears first, then writes rows through SetFieldText; the pre-increment makes the first row
	/// fields[1], and with every flag set the last write lands in fields[9].
	/// </summary>
	internal void SetNextHomework(Homework homework)
    {
		SetEmpty();

		header.text = homework.GetGameTypeLocalization();

		int index = 0;
		SetFieldText(++index, Session.GetString("NextGameTopic") + " " + homework.GetGameTopicLolization());
		SetFieldText(++index, string.Format("{0} {1}", Session.GetString("NextGameCapacity"), homework.width));

		if (homework.inline) SetFieldText(++index, Session.GetString("StringButtonSubtText"));

		SetFieldText(++index, Session.GetString(homework.eabacus ? "Eabacus" : "Brain"));

		if (homework.symmetric) SetFieldText(++index, Session.GetString("SymmetryToggleText"));
		if (homework.rounding) SetFieldText(++index, Session.GetString("RoundingToggleText"));
		if (homework.@base != 0) SetFieldText(++index, string.Format("{0} {1}", Session.GetString("OpNumText"), homework.@base));
		
		if (homework.start_number.HasValue && homework.start_number != 0)
			SetFieldText(++index, string.Format("{0} {1}", Session.GetString("StartNumberText"), homework.start_number));
		SetFieldText(++index, Session.GetString("NextGameShowTime") + " " + homework.GetPlayTime());
	}

	void Start()
	{
		SetEmpty();
	}

	/// <summary>
	/// Skips empty text, but the caller has already advanced its index, so a skipped entry leaves a
	/// hidden row in its place.
	/// </summary>
	void SetFieldText(int index, string text)
    {
		if (string.IsNullOrEmpty(text)) return;
		fields[index].transform.parent.gameObject.SetActive(true);
		fields[index].text = text;
	}
}
