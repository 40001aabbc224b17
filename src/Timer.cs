/*
 * Counts the day's play time against a target in minutes and shows it as mm:ss. Each unpaused
 * frame adds to both the daily timer and totalTime. For non-guest users the daily timer restarts
 * when the invariant-culture date string changes. Existing users get one warning minLeft minutes
 * before the target and one in the final minute. At the target the game pauses and a confirm panel
 * opens, whose callback either resets the timer or exits the game.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Timer : Singleton<Timer>
{
    public float timer;
    public Text text;
 

    public float minLeft = 14;

    public float totalTime;

    bool _isPause;

    int _targetSec;

    string _today;

    /// <summary>
    /// Each flag allows one message until set true again, and SetTargetTime re-arms only the
    /// seconds warning.
    /// </summary>
    bool _needSecondsWarning = true, _needMinutesWarning = true;

    public void SetPause(bool flag)
    {
        _isPause = flag;
    }
    public void SetTargetTime(int mCount,  string today)
    {
        _needSecondsWarning = true;
        // Minutes become seconds, so 30 gives 1800.
        this._targetSec = mCount*60;
        this._today = today;
    }

    private void Update()
    {
        // Обычный таймер
        if (!_isPause)
        {
            timer += Time.deltaTime;
            totalTime += Time.deltaTime;
        }

        // The text is refreshed before the pause check, so it updates every frame even while
        // paused.
        UpdateTimerText();

        if (_isPause) return;

        // Invariant culture keeps the date string independent of the device locale.
        var today = System.DateTime.Today.ToString(CultureInfo.InvariantCulture);
        if (_today != today && Singleton<FirebaseHelper>.I.mode != AuthMode.Guest)
        {
            _today = today;
            timer = 0;
        }

        // Truncation and the floor at zero mean the limit counts as reached with under a second
        // left: target 1800 minus 1799.4 elapsed gives 0.
        var secondsLeft = (int)(_targetSec - timer);
        if (secondsLeft < 0) secondsLeft = 0;

        if (Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist)
        {
            // With minLeft 14 the message appears at 840 seconds left. The > 0 test keeps it from
            // showing once time is up.
            if (secondsLeft <= minLeft * 60 && _needMinutesWarning && secondsLeft > 0)
            {
                UI.UIPanelManager.I.Show<UI.ScreenMessagePanel>()
                    .Init(string.Format(AppManager.GetLangString("timer_left_minutes"), minLeft));
                _needMinutesWarning = false;
            }

            if (_needSecondsWarning && secondsLeft <= 60 && secondsLeft > 0)
            {
                UI.UIPanelManager.I.Show<UI.ScreenMessagePanel>()
                    .Init(string.Format(AppManager.GetLangString("timer_left_seconds"), secondsLeft));
                _needSecondsWarning = false;
            }
        }

        if (secondsLeft == 0 && Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist)
        {
            // Snaps the timer to the target so the text shows the exact limit.
            timer = _targetSec;
            UpdateTimerText();

            // Pausing also stops this block from repeating, since Update returns early while
            // paused.
            SetPause(true);
            Singleton<GameManager>.I.SetPause(true);
            UI.UIPanelManager.I.Show<UI.ConfirmPanel>()
                .Init(string.Format(
                            AppManager.GetLangString(
                                Singleton<FirebaseHelper>.I.mode == AuthMode.Guest 
                                    ? "block_game_guest" : "block_game"
                    ), Saves.SaveManager.currentSave.targetTime),
                    callback: () =>
                    {
                        Singleton<GameManager>.I.SetPause(false);
                        SetPause(false);
                        // Super users, and cases with no session, simply start counting again from
                        // zero.
                        if (Utils.TestHelper.IsSuperUser)
                        {
                            timer = 0;
                        }
                        else
                        {
                            if (Session.I == null)
                            {
                                timer = 0;
                            }
                            else
                            {
                                // Otherwise the app records that time ran out and exits the game.
                                AppManager.I.timerEnd = true;
                                Singleton<GameManager>.I.Exit(true, true);
                            }
                        }
                    }, callbackPanel: UI.UIPanelManager.I.GetPanel<UI.GamePanel>(), noButton: false);
        }
    }

    void UpdateTimerText()
    {
        int totalSeconds = (int)timer;
        int sec = totalSeconds % 60;
        // Minutes are not wrapped into hours, so 3725 seconds shows 62:05.
        int min = totalSeconds / 60;

        text.text = $"{min:00}:{sec:00}";
    }

    public string GetToday()
    {
        return _today;
    }
}
