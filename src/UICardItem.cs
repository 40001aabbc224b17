/*
 * Fills one card tile from a CardResponse. Issued cards count as open: they show their icon, which
 * is requested through Session.RequestSprite. Closed cards show a lock image and an "owned/total"
 * puzzle count. The card is cached so UpdateLang can re-translate the title later.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICardItem : MonoBehaviour
{
    public Image closeIcon;
    public GameObject done;
    public Image icon;
    public TextMeshProUGUI progress;
    public TextMeshProUGUI title;

    private bool isOpen = false;
    private CardResponse cache = null;

    public void Init(CardResponse card)
    {
        cache = card;
        isOpen = card.Issued;
        title.text = Session.I.GetCardLanguageString(card.ARCode, card.Title);

        icon.gameObject.SetActive(isOpen);
        closeIcon.gameObject.SetActive(!isOpen);

        // The && binds tighter than ||. On the new API a card is done when issued_teacher is
        // non-empty, and on the old API when data is above 0.
        done.SetActive(Session.IsNewApi && !string.IsNullOrEmpty(card.issued_teacher) || !Session.IsNewApi && card.data > 0);

        progress.gameObject.SetActive(!isOpen);
        // If Puzzles is null the denominator is empty, so a count of 2 shows as "2/".
        progress.text = $"{card.NonZeroCount}/{card.Puzzles?.Length}";

        if (isOpen)
        {
            // Only open cards load a sprite. Closed tiles keep the lock image.
            Session.I.RequestSprite(card.Icons, 100, SpriteCallback);
        }
    }

    private void LoadFromResource(CardResponse card)
    {
        // Looks for a bundled sprite named after the card title in a ReserveIcons resources
        // folder. If none is found, it falls back to the same remote request that Init uses.
        var sprite = Resources.Load<Sprite>(@"ReserveIcons\" + card.Title);
        if (sprite != null)
        {
            SpriteCallback(sprite);
        }
        else
        {
            Session.I.RequestSprite(card.Icons, 100, SpriteCallback);
        }
    }

    public void UpdateLang()
    {
        if (cache != null)
        {
            title.text = AppManager.GetCardLanguageString(cache.ARCode, cache.Title);
        }
    }

    private void SpriteCallback(Sprite sprite)
    {
        // The null check skips the assignment when the Image reference is unset or has been
        // destroyed.
        if (icon != null)
        {
            icon.sprite = sprite;
        }
    }
}
