using System;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// The homework countdown over the game. For auto homework the label shows the session's time
/// left (Session.AutoHWTimer) as minutes and seconds; otherwise it shows what School.TimerView
/// writes into it.
/// </summary>
public class UITimerPanel : MonoBehaviour
{
    public TextMeshProUGUI timerLabel;

    private bool isAuto;

    public void Init(bool isAuto)
    {
        this.isAuto = isAuto;
        timerLabel.text = string.Empty;
        Update();
    }

    private void Update()
    {
        if (!isAuto)
            return;

        // Whole seconds are shown cut down, like the session that counts 0.9 s left as finished:
        // 90.6 s gives "01:30".
        float timeLeft = Mathf.Max(0f, (int)Singleton<Session>.I.AutoHWTimer);
        timerLabel.text = default(DateTime).AddSeconds(timeLeft).ToString("mm:ss", CultureInfo.InvariantCulture);
    }
}
