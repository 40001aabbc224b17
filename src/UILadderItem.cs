/*
 * Fills one row of an olympiad leaderboard from an OlympicRowData. It sets the leader and
 * current-user highlights, the position, the name and the correct-answer count, and the play time
 * rounded to two decimals.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILadderItem : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI playerNumber;
	[SerializeField] private TextMeshProUGUI playerName;
	[SerializeField] private TextMeshProUGUI correctAnswers;
	[SerializeField] private TextMeshProUGUI playTime;
	[SerializeField] private Image leaderBackground;
	[SerializeField] private Image currentUserBackground;

	public void Init(OlympicRowData rowData, bool isLeader)
	{
		leaderBackground.gameObject.SetActive(isLeader);
		currentUserBackground.gameObject.SetActive(rowData.user.current_user);

		// Leaders keep the badge image inside playerNumber and show no number text. Other rows
		// hide the badge and show their position.
		if (!isLeader)	playerNumber.GetComponentInChildren<Image>().gameObject.SetActive(false);

		playerNumber.text = isLeader  ? string.Empty : rowData.position.ToString();
		playerName.text = rowData.user.name;
		correctAnswers.text = rowData.correct_answer;

		// play_time is turned into a string and then parsed as a float with the current culture,
		// so 3.14159 is shown as 3.14.
		playTime.text = System.Math.Round(float.Parse(rowData.play_time.ToString()), digits: 2).ToString();
	}
}
