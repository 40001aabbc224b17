/*
 * Turns a flat marker sprite toward a target transform each frame, rotating only around the
 * vertical axis. UpdateChest or UpdateCollect sets the target, and either one hides the whole
 * object when given null. Fade tweens the sprite's alpha, while SetFade sets it at once.
 */
using DG.Tweening;
using UnityEngine;

class PlayerMarker : MonoBehaviour
{
    public SpriteRenderer markerRenderer;
    Transform _markerTarget;
    public void UpdateChest(Transform chest)
    {
        if (chest == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        _markerTarget = chest;
    }

    void Update()
    {
        var look = Quaternion.LookRotation(_markerTarget.position - transform.position, Vector3.up);
        // Pitch is forced to 90 degrees and roll to 0, so the marker lies flat and only its yaw
        // follows the target.
        look.eulerAngles = new Vector3(90, look.eulerAngles.y, 0);
        transform.rotation = look;
    }

    internal void UpdateCollect(CollectItem collectItem)
    {
        if (collectItem == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        // Collect markers are reset to 0.3 alpha each time they are retargeted.
        markerRenderer.color = new Color(1, 1, 1, 0.3f);
        _markerTarget = collectItem.transform;
    }

    public void Fade(float value)
    {
        // DOComplete finishes any running tween on the renderer first, so fades do not overlap.
        markerRenderer.DOComplete();
        markerRenderer.DOFade(value, 0.5f).SetEase(Ease.Flash);
    }

    public void SetFade(float value)
    {
        var color = markerRenderer.color;
        markerRenderer.color = new Color(color.r, color.g, color.b, value);
    }
}
