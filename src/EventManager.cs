/*
 * Runs a UI raycast at a screen position through the stored EventSystem. It sets the selection
 * from the result and broadcasts the focused transforms to OnFocusChange subscribers. Init must be
 * called before OnClick, because OnClick uses MyEventSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
[CreateAssetMenu]
public class EventManager : ScriptableObject {

    public static event Action<Component[]> OnFocusChange;

    [SerializeField] private LayerMask worldLayerMask = 0;

    public EventSystem MyEventSystem { get; private set; }
    public LayerMask WorldLayerMask { get { return worldLayerMask; } }

    public void Init(EventSystem eventSystem) {
        MyEventSystem = eventSystem;
    }

    /// <summary>
    /// When the raycast hits anything, the first hit is selected and the transforms of all hits are
    /// broadcast. With no hit, the optional component becomes the selection and is broadcast alone.
    /// Without one, the selection is cleared and null is broadcast, so subscribers must handle a
    /// null array.
    /// </summary>
    public void OnClick(Vector3 eventPosition, Component component = null) {
        PointerEventData pointer = new PointerEventData(MyEventSystem);
        pointer.position = eventPosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        MyEventSystem.RaycastAll(pointer, hits);

        if (hits.Count > 0) {
            MyEventSystem.SetSelectedGameObject(hits[0].gameObject);
            Component[] hitComp = new Component[hits.Count];
            for (int h=0; h<hits.Count; ++h) {
                hitComp[h] = hits[h].gameObject.transform;
            }
            OnFocusChange?.Invoke(hitComp);
        } else {
            if (!component) {
                MyEventSystem.SetSelectedGameObject(null);
                OnFocusChange?.Invoke(null);
            } else {
                MyEventSystem.SetSelectedGameObject(component.gameObject);
                OnFocusChange?.Invoke(new Component[] { component.transform });
            }
        }
    }
}
