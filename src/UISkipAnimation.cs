/*
 * Controls a skip canvas: it is hidden at Start, and clicking it hides it and tells
 * SorobanAnimator to skip.
 */
using UnityEngine;

public class UISkipAnimation : Singleton<UISkipAnimation>
{
    public Canvas skipCanvas;

    private bool show = false;

    private void Start()
    {
        Toggle(false);
    }

    public void Toggle(bool isOn)
    {
        show = isOn;
        // The canvas is optional; without it only the flag changes.
        if (skipCanvas)
        {
            skipCanvas.gameObject.SetActive(show);
        }
    }

    public void OnClick()
    {
        Toggle(false);
        SorobanAnimator.I.SkipAnimation();
    }
}
