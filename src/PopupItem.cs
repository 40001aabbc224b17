/*
 * Holds one popup's text, show time and type, plus button labels matched by index to
 * buttonsCallback; the constructor does not assign the separate callback field.
 */
using UnityEngine;

public struct PopupItem
{
    public PopupType type;
    public float showTime;
    public string text;
    public string[] buttons;
    public System.Action[] buttonsCallback;
    public System.Action callback;

    public PopupItem(string text, float showTime, PopupType type, string[] buttons, System.Action[] buttonsCallback)
    {
        this.text = text;
        this.showTime = showTime;
        this.type = type;
        this.buttons = buttons;
        this.buttonsCallback = buttonsCallback;
    }
}
