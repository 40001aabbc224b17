/*
 * Shrinks and restores the object with DOTween when a potion is used, and disables itself unless
 * the level data's name matches. Each ScaleTween call flips the reduce flag. With a potion held,
 * it either shrinks to scaleVec or grows back to full size with a shake, and plays a matching
 * sound either way. OnButton sets the potion flag and its button's visibility together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScaleGrandPa : MonoBehaviour
{
    [SerializeField] private Vector3 scaleVec = new Vector3(0.25f, 0.25f, 0.25f);
    public float timeIn = 2f;
    public float timeOut = 3f;
    public float duration = 3f;
    public float strength = 1f;
    public int vibrato = 10;
    [SerializeField] private bool reduce = false;
    public int randomness = 90;
    [System.NonSerialized]
    public bool havePotion = false;
    private bool fadeOut = true;
    private Sequence sequence;

    public Button potionButton;

    private void Awake()
    {
        GameManager.callBackAfterGameManagerStart += (() =>
        {
            OffScript();
        });
    }

    void OffScript()
    {
        // This compares the level data's name, not its scene.
        if (AppManager.I.currentLevelData.name != "Dungeon")
        {
            gameObject.GetComponent<ScaleGrandPa>().enabled = false;
        }
    }

    public void ScaleTween()
    {
        // The flag flips even when no potion is held, which changes the direction of the next use.
        reduce = !reduce;
        if (reduce && havePotion == true)
        {
            GameManager.I.soundController.UsePotion(true);
            sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(scaleVec, timeIn));
            // Shrinking leaves the potion and button in place, so a later call can grow back.
            // Growing back clears both.
            OnButton(true);
        }
        else if (havePotion == true)
        {
            GameManager.I.soundController.UsePotion(false);
            sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(Vector3.one, timeOut));
            // Sequence steps run in order, so the shake starts after the return to full size.
            sequence.Append(transform.DOShakeScale(duration, strength, vibrato, randomness, fadeOut));
            OnButton(false);
        }
    }
    public void OnButton(bool on)
    {
        if(on)
        {
            havePotion = true;
            potionButton.gameObject.SetActive(true);
        }
        else
        {
            havePotion = false;
            potionButton.gameObject.SetActive(false);
        }
    }
}
