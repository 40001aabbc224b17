/*
 * Clickable gear that highlights its renderer while hovered and raises OnClicked when its own
 * transform is clicked. It can disable itself afterwards, which stops further highlighting.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Collider))]
public class ThemesGear : Clickable {
    public event Action OnClicked;
    [SerializeField] private bool offAfterClick = true;

    private Renderer myRenderer;

    protected override void Clicked (Component[] components) {
        // Clicks whose first component is not this transform are ignored.
        if (components == null || components [0] != transform)
            return;

        //  Notify that gear was clicked by user
        OnClicked?.Invoke ();

        //  Hides highlight after click
        if (myRenderer)
            myRenderer.enabled = false;

        //  Disables gears if option is on
        if (offAfterClick)
            enabled = false;
    }

    private void Start () {
        myRenderer = GetComponent<Renderer>();
        if (myRenderer) 
            myRenderer.enabled = false;
    }
    private void OnMouseOver () {
        // The hover highlight is skipped while the pointer is over a UI element.
        if (!enabled || EventSystem.current.IsPointerOverGameObject())
            return;
        if (myRenderer)
            myRenderer.enabled = true;
    }
    private void OnMouseExit () {
        if (!enabled)
            return;
        if (myRenderer)
            myRenderer.enabled = false;
    }
}
