using System.Collections;
using UnityEngine;

public class UIHint : MonoBehaviour
{
    public RectTransform hint;

    private void OnEnable()
    {
        ShowHint(2.0f);
    }

    public void ForceShow()
    {
        ShowHint(3.0f);
    }

    /// <summary>
    /// The hide coroutine runs even when hints are off, in which case it only hides an already
    /// hidden hint; an earlier one is stopped, so the last delay holds. WaitForSecondsRealtime keeps
    /// the timing when timeScale is 0.
    /// </summary>
    private void ShowHint(float delay)
    {
        hint.gameObject.SetActive(Session.ShowHints);
        StopAllCoroutines();
        StartCoroutine(WaitAndHide(delay));
    }

    private IEnumerator WaitAndHide(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        hint.gameObject.SetActive(false);
    }
}
