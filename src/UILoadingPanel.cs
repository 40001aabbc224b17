/*
 * A loading screen. On enable it picks the current level's background, or allBack if there is
 * none, and resets the bar to 0. Update then fills the bar toward 1 on its own. Once Refresh
 * reports real progress, the automatic fill stops until the panel is enabled again.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class UILoadingPanel : UIPanel
{
    public Image progressBar;

    public Image backGround;
    private bool disableUpdate;

    public Sprite allBack;


    void OnEnable()
    {
        // Falls back to allBack when there is no current level data or the level has no background
        // sprite.
        if (Singleton<AppManager>.I.currentLevelData != null && Singleton<AppManager>.I.currentLevelData.backGround != null)
        {
            backGround.sprite = Singleton<AppManager>.I.currentLevelData.backGround;
        }
        else
        {
            backGround.sprite = allBack;
        }
        
        disableUpdate = false;

        progressBar.fillAmount = 0f;
    }

    public void Refresh(float value)
    {
        progressBar.fillAmount = value;
        // From here on the bar shows only values passed to Refresh.
        disableUpdate = true;
    }

    private float _speed = 1;

    public void Update()
    {
        if (disableUpdate)
            return;

        // With _speed at 1, the bar goes from 0 to full in one second of scaled time. At timeScale
        // 0 it does not move.
        progressBar.fillAmount = Mathf.MoveTowards(progressBar.fillAmount, 1f, Time.deltaTime * _speed);
    }

    public override void Hide()
    {
        base.Hide();
    }
}
