/*
 * Represents one draggable bead, linked to its neighbors through top and bottom and confined to
 * posRange on local y. A drag calls Move with a world position, which moves this bead and pushes
 * neighbors in the drag direction so beads stay about offset apart. GetValue reports whether the
 * bead sits away from its resting end. OnClick hands the bead to its column and schedules the
 * controller's answer check. Paint and Clear change nothing until Start has cached the renderer.
 */
using UnityEngine;
using AR.Utils;

public class AbacusKnuckle : MonoBehaviour
{
	[System.NonSerialized]
    public AbacusColumn column;
    [System.NonSerialized]
    public RangeFloat posRange;
    [System.NonSerialized]
    public AbacusKnuckle top;
    [System.NonSerialized]
    public AbacusKnuckle bottom;
    [System.NonSerialized]
    public float offset;
    [System.NonSerialized]
    public bool isMove;
    [System.NonSerialized]
    public float startY;
    [System.NonSerialized]
    public int value;

    private Renderer _myRenderer;
    private bool _isDrag;
    private float _lastDelta;
    private Vector3 _targetPos;

    public Vector3 pressPos;
    private AbacusController abacus;

    public bool IsTop => value == 5;

    public int LastDeltaDir => School.AbacusNew.GetDir(_lastDelta);

    public void Paint(Material mat)
    {
        if (_myRenderer)
        {
            _myRenderer.material = mat;
        }
    }

    public void Clear(Material mat)
    {
        if (_myRenderer)
        {
            _myRenderer.material = mat;
        }
    }

    public void Move(float yDelta, Vector3 pos)
    {
        // The press point is subtracted before conversion to the parent's local space. Only the
        // resulting y is applied; x and z keep their current values.
        pos -= pressPos;
        if (yDelta != 0f)
        {
            _lastDelta = yDelta;
        }

        _isDrag = true;

        var origPos = transform.localPosition;
        var newPos = transform.parent.InverseTransformPoint(pos);
        Move(origPos.SetY(newPos.y));

        MoveNerear(this, yDelta, newPos.y);

        // The chain follows bottom links for a positive yDelta and top links otherwise, reaching
        // at most three knuckles beyond this one. Each is pushed only if the knuckle before it is
        // close enough.
        var nerearKnuckle = yDelta > 0f ? bottom : top;
        if (nerearKnuckle != null)
        {
            MoveNerear(nerearKnuckle, yDelta);

            nerearKnuckle = yDelta > 0f ? nerearKnuckle.bottom : nerearKnuckle.top;
            if (nerearKnuckle != null)
            {
                MoveNerear(nerearKnuckle, yDelta);
            }
        }
    }

    public void OnEndDrag()
    {
        isMove = true;
        _isDrag = false;
        if (_lastDelta != 0f)
        {
            // The release target is the end of the range in the direction of the last nonzero
            // delta. If no delta was ever recorded, the previous target stays.
            _targetPos = transform.localPosition.SetY(_lastDelta > 0f ? posRange.max : posRange.min);
        }
    }

    public int GetValue()
    {
        // y snaps to the nearer end of posRange, and the bead counts only when that end differs
        // from startY, so startY must equal min or max exactly. For example, with startY at min
        // and y past the center, the end is max, so value is returned.
        var pos = transform.localPosition.y > posRange.Center ? posRange.max : posRange.min;
        if (pos !=  startY)
        {
            return value;
        }

        return 0;
    }

    #region Unity lifecycle

    private void Start()
    {
        _myRenderer = GetComponent<Renderer>();
    }

    public void OnClick()
    {
        if (!enabled) return; 

        column.NotifyClick(this);
        StopAllCoroutines();
        // Any coroutines on this knuckle are stopped, and the answer check is scheduled 0.5
        // seconds after the click.
        this.Invoke(() => { abacus.CheckAnswer(); }, 0.5f);
    }

    #endregion Unity lifecycle

    #region Private methods

    private void MoveNerear(AbacusKnuckle abacusKnuckle, float yDelta, float y = 0f)
    {
        if (yDelta != 0)
        {
            var nerrearKnuckle = yDelta > 0 ? abacusKnuckle.bottom : abacusKnuckle.top;
            Move(nerrearKnuckle, yDelta, abacusKnuckle, y);
        }
    }

    private void Move(AbacusKnuckle knuckle, float yDelta, AbacusKnuckle moveKnuckle, float y)
    {
        if (knuckle == null) return;
        if (!moveKnuckle.CheckDistance(knuckle)) return;
        var mPos = moveKnuckle.transform.localPosition;
        // The pushed knuckle takes the pusher's whole local position with y shifted by offset. A
        // pusher at y 0.5 with offset 0.2 and a positive yDelta puts it at 0.7, which Move then
        // clamps to its range.
        knuckle.Move(mPos.SetY(mPos.y + (yDelta > 0 ? offset : -offset)));
    }

    internal void Move(Vector3 position)
    {
        var y = position.y;
        y = Mathf.Clamp(y, posRange.min, posRange.max);
        if (y == posRange.min || y == posRange.max)
        {
            // Reaching either end of the range clears isMove.
            isMove = false;
        }

        position = position.SetY(y);

        transform.localPosition = position;
    }

    private bool CheckDistance(AbacusKnuckle knuckle)
    {
        var dist = Vector3.Distance(knuckle.transform.localPosition, transform.localPosition);
        // Pushing happens only when the distance is at most offset minus 0.001, so beads already
        // spaced by about offset are not pushed again.
        return dist + 0.001 <= offset;
    }
    #endregion

    public void Init(AbacusController abacusController)
    {
        this.abacus = abacusController;
    }
}
