/*
 * Counts down a timer display: SetTime clamps elapsed time to the maximum, fills an image by the
 * remaining fraction and writes the remaining time as minutes:seconds, copying it to a homework
 * label taken from a shared controller at Start when one exists. Pause swaps the pause object for
 * the timer object.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace School
{
	public class TimerView : MonoBehaviour
	{
		public Image timerImage;

		public Image seqTimerImage;

		public GameObject pause;

		public Text timerText;

		public TMPro.TextMeshProUGUI homeworkTimerText;

		public GameObject timer;

		private void Start()
		{
			homeworkTimerText = Singleton<UIPrimeController>.I?.timerPanel.timerLabel;
		}

		public void Pause(bool flag)
		{
			pause.SetActive(flag);
			timer.SetActive(!flag);
		}

		public void SetTime(float time, float maxTime)
		{
			if (time > maxTime)
			{
				time = maxTime;
			}
			// Example: time 30 and maxTime 120 give fill 0.75 and the text 01:30.
			timerImage.fillAmount = 1f - time / maxTime;
			// Adding the remaining seconds to the zero DateTime lets "mm:ss" format them, so 90
			// seconds shows as 01:30.
			System.DateTime dateTime = default(System.DateTime).AddSeconds(maxTime - time);
			// The mm field holds only minutes within the hour, so an hour or more wraps back to
			// 00.
			string text = dateTime.ToString("mm:ss", CultureInfo.InvariantCulture);
			timerText.text = text;
			if (homeworkTimerText != null)
			{
				homeworkTimerText.text = text;
			}
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		public void SetSeqTime(float value)
		{
			seqTimerImage.fillAmount = value;
		}
	}
}
