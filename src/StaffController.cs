/*
 * Moves the staff prop between a top and a middle grip point. Each grip call reparents the staff
 * and sets a flag, and Update then eases its local position and rotation to zero until it settles.
 * The class also toggles the staff's renderer and spawns fireworks at its tip.
 */
using UnityEngine;

public class StaffController : MonoBehaviour {
    public Transform staffObject;
    public Transform topGrip;
    public Transform middleGrip;
    public GameObject fireworks;
    public Transform staffTop;

    private bool top, middle;
    private Renderer staffRenderer;

    private void Start () {
        staffRenderer = GetComponentInChildren<Renderer>();
    }
    private void Update () {
        if (top) {
            // A rate of 15 covers a quarter of the remaining gap per frame at 60 fps; the middle
            // grip uses 10, about a sixth.
            staffObject.localPosition = Vector3.Lerp (staffObject.localPosition, Vector3.zero, Time.deltaTime * 15f);
            staffObject.localRotation = Quaternion.Slerp (staffObject.localRotation, Quaternion.identity, Time.deltaTime * 15f);

            if (staffObject.localPosition.magnitude < .1f) {
                top = false;
                staffObject.localPosition = Vector3.zero;
                staffObject.localRotation = Quaternion.identity;
            }
        } else if (middle) {
            staffObject.localPosition = Vector3.Lerp (staffObject.localPosition, Vector3.zero, Time.deltaTime * 10f);
            staffObject.localRotation = Quaternion.Slerp (staffObject.localRotation, Quaternion.identity, Time.deltaTime * 10f);

            if (staffObject.localPosition.magnitude < .1f) {
                middle = false;
                staffObject.localPosition = Vector3.zero;
                staffObject.localRotation = Quaternion.identity;
            }
        }
    }

    public void SetVisibility (bool showStaff) {
        if (staffRenderer)
            staffRenderer.enabled = showStaff;
    }
    public void FireworksExplosion () {
        Instantiate (fireworks, staffTop.position, transform.rotation);
    }
    public void GripTop () {
        top = true;
        // Assigning parent keeps the world pose, so the new local offset is what Update slides
        // back to zero.
        staffObject.parent = topGrip;
    }
    public void GripMiddle () {
        middle = true;
        staffObject.parent = middleGrip;
    }
}
