/*
 * Turns pointer events on a 3D abacus into bead movement. Each drag pointer is tied to the knuckle
 * hit by a ray from the abacus camera, and its screen motion, projected onto the abacus plane,
 * moves that knuckle. A press that ends without a drag is passed to the knuckle as a click
 * instead. Column values are recomputed from bead positions when a drag ends. They are recomputed
 * again, with an animation, once input has been idle for fixAbacusDelay seconds after any move;
 * Init links the knuckles and sets their ranges and values.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace School
{
    public class AbacusNew : Singleton<AbacusNew>
    {
        public Text resultText;
        public RectTransform testMarker;

        public Transform abacusPlane;

        public AbacusController abacusController;

        public Camera abacusCamera;

        /// <summary>
        /// Seconds with no mouse button or touch held before Update recomputes and animates the
        /// abacus after a move.
        /// </summary>
        public float fixAbacusDelay = 0.5f;
        private float _timer;
        private bool _enableTimer;

        /// <summary>
        /// Armed in OnPointerDown and cleared in OnBeginDrag, so OnPointerUp treats only a press
        /// without a drag as a click.
        /// </summary>
        private bool _clickActive;

        private AbacusKnuckle _clickedKnuckle;

        private int _abacusLayerMask;
        private int _abacusPlanelayerMask;

        private float _knuckleOffset;

        /// <summary>
        /// Knuckle dragged by each pointer, keyed by pointerId so several touches can move
        /// different beads at once.
        /// </summary>
        private readonly Dictionary<int, AbacusKnuckle> _knuckles = new Dictionary<int, AbacusKnuckle>();

        private bool _isResultText;

        /// <summary>
        /// Set whenever a knuckle moves and cleared by Update once it has recomputed the values.
        /// </summary>
        private bool _needFix;


        [UsedImplicitly]
        public void OnDrag(BaseEventData data)
        {
            // ReSharper disable once InconsistentNaming
            var ped = (PointerEventData) data;

            abacusController.dragMode = true;

            if (testMarker != null)
                testMarker.anchoredPosition = ped.position;

            var abacusDelta = GetAbacusDelta(ped);

            // A knuckle hit here only decides which knuckle this pointer drags next; the move
            // itself uses the one already registered.
            var knuckle = GetKnuckleFromRaycast(ped, out var hit);

            var newWorld = GetWorldPosition(ped.position);


            if (knuckle != null)
            {
                // Offset from the hit point on the knuckle to the pointer's point on the plane.
                knuckle.pressPos = newWorld - hit.point;
            }

            KnuckleMove(ped, knuckle, abacusDelta.y, newWorld);
        }

        [UsedImplicitly]
        public void OnBeginDrag(BaseEventData data)
        {
            _clickActive = false;
            abacusController.ClearPaint();
        }



        [UsedImplicitly]
        public void OnEndDrag(BaseEventData data)
        {
            var ped = (PointerEventData) data;
            RemoveKnuckle(ped.pointerId);

            FixAbacus(false);

            abacusController.CheckAnswer();
            // Animates only while mouse button 0 is still held and at least one touch remains.
            if (Input.GetMouseButton(0) && Input.touchCount != 0)
                abacusController.AnimateCurrentNumber();
        }

        [UsedImplicitly]
        public void OnPointerDown(BaseEventData data)
        {
            // ReSharper disable once InconsistentNaming
            var ped = (PointerEventData) data;
            _clickedKnuckle = GetKnuckleFromRaycast(ped, out var hit);

            // Clearing the map drops any knuckles left from earlier pointers before a new press
            // starts.
            if (Input.GetMouseButton(0) || Input.touchCount == 1)
            {
                _clickActive = true;
                _knuckles.Clear();
            }
        }


        [UsedImplicitly]
        public void OnPointerUp(BaseEventData data)
        {
            var mouseInput = Input.GetMouseButton(0) && Input.touchCount != 0;
            if (_clickedKnuckle == null || !_clickActive || mouseInput) return;
            abacusController.dragMode = false;
            abacusController.ClearPaint();
            _clickedKnuckle.OnClick();
        }


        private void KnuckleMove(PointerEventData ped, AbacusKnuckle knuckle, float yDelta, Vector3 pos)
        {
            // The first drag event of a pointer only registers the knuckle under it; movement
            // starts with the next event.
            if (_knuckles.ContainsKey(ped.pointerId))
            {
                if (_knuckles.ContainsKey(ped.pointerId))
                {
                    var playerKnuckle = _knuckles[ped.pointerId];
                    // When the pointer is now over a knuckle in another column or half, or the
                    // drag has reversed direction, that knuckle takes over for later events, while
                    // this event still moves the previous one.
                    if (knuckle != null)
                        if (playerKnuckle.IsTop != knuckle.IsTop || playerKnuckle.column != knuckle.column ||
                            playerKnuckle.LastDeltaDir != GetDir(yDelta))
                            _knuckles[ped.pointerId] = knuckle;
                    // A zero delta moves nothing and leaves _needFix as it was.
                    if (yDelta == 0) return;
                    playerKnuckle.Move(yDelta, pos);
                    _needFix = true;
                }
            }
            else
            {
                if (knuckle != null) AddKnuckle(ped.pointerId, knuckle);
            }
        }

        public static int GetDir(float delta)
        {
            // Zero counts as positive, e.g. 0 gives 1 and -0.01 gives -1.
            return delta < 0 ? -1 : 1;
        }

        public Vector3 GetWorldPosition(Vector2 position)
        {
            // Hits only the AbacusPlane layer within 100 units; on a miss the default hit is
            // returned, whose point is the zero vector.
            Physics.Raycast(abacusCamera.ScreenPointToRay(position), out var hit, 100f, _abacusPlanelayerMask);
            return hit.point;
        }

        public AbacusKnuckle GetKnuckleFromRaycast(PointerEventData ped, out RaycastHit hit)
        {
            var ray = abacusCamera.ScreenPointToRay(ped.position);
            var isHit = Physics.Raycast(ray, out hit, 100f, _abacusLayerMask);
            Debug.DrawRay(ray.origin, ray.direction);
            // Null when nothing on the Abacus layer is hit within 100 units or the hit collider
            // has no AbacusKnuckle.
            return isHit ? hit.collider.GetComponent<AbacusKnuckle>() : null;
        }

        public void FixAbacus(bool neeedAnim = true)
        {
            // Values are read back from bead positions first, so the notification and the
            // animation see the new number.
            foreach (var column in abacusController.abacusColumns)
            {
                column.UpdateValueFromPos();
            }

            abacusController.NotifyDidgitChange();


            if (neeedAnim)
            {
                abacusController.dragMode = false;
                abacusController.AnimateCurrentNumber();
            }
        }

        private void RemoveKnuckle(int pointerId)
        {
            if (!_knuckles.ContainsKey(pointerId)) return;
            _knuckles[pointerId].OnEndDrag();
            _knuckles.Remove(pointerId);
        }

        private void AddKnuckle(int pointerId, AbacusKnuckle knuckle)
        {
            if (!_knuckles.ContainsKey(pointerId)) _knuckles.Add(pointerId, knuckle);
            else if (_knuckles[pointerId] != knuckle)
            {
                RemoveKnuckle(pointerId);
                _knuckles.Add(pointerId, knuckle);
            }

            knuckle.isMove = false;
        }

        private void Update()
        {
            if (_isResultText)
                resultText.text = abacusController.currentNumber.ToString();

            // The idle timer runs only while mouse button 0 is up and no touch is down; any held
            // input resets it.
            _enableTimer = !Input.GetMouseButton(0) && !(Input.touchCount > 0);

            if (_enableTimer)
                _timer += Time.deltaTime;
            else
            {
                _timer = 0;
                return;
            }

            // E.g. with the default 0.5 s delay, the fix runs on the first frame at least half a
            // second after release, and only if a knuckle moved.
            if (!(_timer >= fixAbacusDelay) || !_needFix) return;
            _needFix = false;
            _timer = 0;
            FixAbacus();
        }

        private void Awake()
        {
            GetComponentInParent<CanvasScaler>();
            _abacusLayerMask = LayerMask.GetMask("Abacus");
            _abacusPlanelayerMask = LayerMask.GetMask("AbacusPlane");

            // Multi-touch stays on while this object exists; OnDestroy turns it off again.
            Input.multiTouchEnabled = true;
        }

        private void OnDestroy()
        {
            Input.multiTouchEnabled = false;
        }

        private Vector3 GetAbacusDelta(PointerEventData ped)
        {
            // The previous point is the current screen position minus this event's delta. Both
            // points go into the plane's local space and are subtracted as previous minus current,
            // with local z returned as y, e.g. local z going from 0.3 to 0.5 gives y = -0.2.
            var prev = GetWorldPosition(ped.position - ped.delta);
            var cur = GetWorldPosition(ped.position);
            var worldDelta = abacusPlane.InverseTransformPoint(prev) - abacusPlane.InverseTransformPoint(cur);

            return new Vector3(worldDelta.x, worldDelta.z);
        }


        private void Start()
        {
            Init();
        }

        private void Init()
        {
            _isResultText = resultText != null;
            foreach (var column in abacusController.abacusColumns)
            {
                // Bead spacing is the local y distance between a column's first two items; the
                // field keeps the last column's value.
                _knuckleOffset = Mathf.Abs(column.top2bottomItems[0].transform.localPosition.y - column.top2bottomItems[1]
                    .transform.localPosition.y);
                for (int i = 0; i < column.top2bottomItems.Length; i++)
                {
                    var knuckle = column.top2bottomItems[i];
                    knuckle.column = column;
                    knuckle.offset = _knuckleOffset;
                    var posY = knuckle.transform.localPosition.y;
                    // Item 0 may travel one spacing up from its start and the others one spacing
                    // down, e.g. with spacing 0.2 an item at y 1.0 gets 1.0 to 1.2 or 0.8 to 1.0.
                    knuckle.posRange = i == 0
                        ? new RangeFloat(posY, posY + _knuckleOffset)
                        : new RangeFloat(posY - _knuckleOffset, posY);
                    knuckle.startY = posY;
                    // Item 0 is worth 5; items 1 and 2 skip the linking below and keep their
                    // values.
                    if (i == 0) knuckle.value = 5;
                    if (i < 3) continue;
                    // From index 3 on, each item is worth 1 and linked to its neighbours, with no
                    // top link at index 3 and no bottom link on the last item.
                    knuckle.top = i > 3 ? column.top2bottomItems[i - 1] : null;
                    knuckle.bottom = i < column.top2bottomItems.Length - 1 ? column.top2bottomItems[i + 1] : null;
                    knuckle.value = 1;
                }
            }
        }
    }
}
