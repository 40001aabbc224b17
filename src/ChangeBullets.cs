/*
 * Cycles the player's bullet prefab through a list, from the E key or the UI button. It keeps the
 * button sprite and a cold-bullet counter label in step with the choice. In Awake it hooks the
 * game manager's post-start callback, which checks the current level's scene and either disables
 * this component or shows the switch button. The freeze bullet count is also kept here and written
 * into the same label.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChangeBullets : MonoBehaviour
{
    int _freezeBulletsCount;
    /// <summary>
    /// bullets and spritesBull are paired by index, so the sprite at i is the icon for bullet i.
    /// </summary>
    [SerializeField] private Bullet[] bullets;
    [SerializeField] private Sprite[] spritesBull;
    [SerializeField] private Text bulletsCountText;

    public Button changeBull;
    
    public int FreezeBulletsCount { get => _freezeBulletsCount; set => _freezeBulletsCount = value; }


    public void Awake()
    {
        GameManager.callBackAfterGameManagerStart += ( () =>
        {
            OffScript();
        });
    }

    void OffScript()
    {
        if (AppManager.I.currentLevelData.scene != "Mountains_Level")
        {
            // Disabling the component stops Update, so the E key no longer switches bullets
            // outside that scene.
            gameObject.GetComponent<ChangeBullets>().enabled = false;
        }
        else
        {
            changeBull.gameObject.SetActive(true);
        }
    }

    private void Update() {
        if(Input.GetKeyDown(KeyCode.E)) {
            Debug.Log("change bullet");
            ChangeBullet();
        }
    }

    public void ChangeBullet()
    {
        var currentBull = ThirdPersonCharacter.I.bulletPref;
        Bullet nextBull = null;

        // Finds the current prefab and takes the next one, wrapping to index 0 after the last.
        // With three bullets, index 2 moves to 0.
        for (int i = 0; i < bullets.Length; i++)
        {
            if (currentBull == bullets[i])
            {
                if (i + 1 >= bullets.Length)
                {
                    nextBull = bullets[0];
                    changeBull.GetComponent<Image>().sprite = spritesBull[0];
                }
                else
                {
                    nextBull = bullets[i+1];
                    changeBull.GetComponent<Image>().sprite = spritesBull[i+1];
                }
            }
        }

        // The counter is visible only while the newly chosen bullet is of the Cold type.
        bulletsCountText.gameObject.SetActive(nextBull.typeBullet == TypeBullet.Cold);

        ThirdPersonCharacter.I.bulletPref = nextBull;
        // DORewind resets any running tween on the button first, so the new shake starts from the
        // original scale.
        changeBull.transform.DORewind();
        changeBull.transform.DOShakeScale(1, 0.8f, 5, 15, true);
    }

    public void AddFreezeBullets(int count)
    {
        _freezeBulletsCount += count;
        // The label shows the running total, not the amount just added.
        bulletsCountText.text = FreezeBulletsCount.ToString();
    }
}
