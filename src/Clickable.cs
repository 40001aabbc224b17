/*
 * Base for components that handle EventManager.OnFocusChange, subscribed only while enabled.
 */
using UnityEngine;

public abstract class Clickable : MonoBehaviour
{
    protected abstract void Clicked(Component[] components);

    protected virtual void OnEnable()
    {
        EventManager.OnFocusChange += Clicked;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnFocusChange -= Clicked;
    }
}
