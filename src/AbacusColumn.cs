/*
 * Drives one abacus rod, with an upper bead worth five and four lower beads, showing a digit from
 * 0 to 9. Init records the authored local positions of the items array once; it needs at least
 * seven entries. Items 1 and 2 are hidden and serve only as target slots. NotifyClick and
 * UpdateValueFromPos set currentDigit, tell the controller, and call AnimateDigit to choose target
 * slots. Update then eases the beads toward those slots every frame unless the controller is in
 * drag mode. The painting methods recolor beads by digit or by index without moving them.
 */
using System.Linq;
using UnityEngine;

public class AbacusColumn : MonoBehaviour
{
    public AbacusKnuckle[] top2bottomItems;
    public float animSpeed;
    public int currentDigit;

    [System.NonSerialized]
    public AbacusController abacusCtrl;

    private Vector3[] top2bottomPositions;
    private AbacusKnuckle topKnuckle;
    private AbacusKnuckle[] bottomKnnuckles;
    private Vector3 topKeyPosition;
    private Vector3[] bottomKeysPositions;

    private bool animate;

    public void ToggleControllable(bool isControllable)
    {
        foreach (AbacusKnuckle ak in top2bottomItems)
        {
            ak.enabled = isControllable;
        }
    }

    public void NotifyClick(AbacusKnuckle knuckle)
    {
        UpdateValueFromPos();

        if (knuckle == topKnuckle)
        {
            // The upper bead toggles the five: 3 becomes 8, and 8 becomes 3.
            currentDigit += currentDigit >= 5 ? -5 : 5;
        }
        else
        {
            int topValue = currentDigit >= 5 ? 5 : 0;

            for (int i = 0; i < bottomKnnuckles.Length; i++)
            {
                if (knuckle == bottomKnnuckles[i])
                {
                    // Lower bead i stands for i+1. Clicking a lowered bead raises it and those
                    // above it: at 7, bead 2 gives 5+3=8, which is more than 7, so 8. Clicking a
                    // raised bead lowers it and those below it: at 7, bead 0 gives 6, which is not
                    // more than 7, so 5.
                    int digit = i + 1;
                    int sumDigit = topValue + digit;
                    if (sumDigit > currentDigit)
                    {
                        currentDigit = sumDigit;
                    }
                    else
                    {
                        currentDigit = sumDigit - 1;
                    }

                    break;
                }
            }
        }

        // The controller rebuilds its whole number from every column's currentDigit, so the digit
        // must already be set here.
        abacusCtrl.NotifyDidgitChange();

        AnimateDigit(currentDigit);
    }

    public void AnimateDigit(int n, bool needAnimate = true)
    {
        currentDigit = n;
        // A digit up to 4 leaves the upper bead at slot 0, and 5 to 9 move it to slot 1. A digit
        // above 9 would need more than four lower beads and would index past the array.
        bool top = n <= 4;

        //Update top knuckle
        if (top)
        {
            topKeyPosition = top2bottomPositions[0];
        }
        else
        {
            topKeyPosition = top2bottomPositions[1];
        }

        //Update bottom knuckles
        bottomKeysPositions = new Vector3[bottomKnnuckles.Length];
        for (int i = 0; i < bottomKeysPositions.Length; i++)
        {
            bottomKeysPositions[i] = top2bottomPositions[i + 3];
        }

        // Each counted lower bead moves up one slot. For 7, amount is 2, so beads 0 and 1 go to
        // slots 2 and 3, while beads 2 and 3 stay at slots 5 and 6.
        int amount = top ? n : n - 5;
        for (int i = 0; i < amount; i++)
        {
            bottomKeysPositions[i] = top2bottomPositions[i + 2];
        }
        // With needAnimate false the targets still change, but the beads only move if an earlier
        // call already set animate.
        if (needAnimate)
            animate = true;
    }

    public void ClearPaint()
    {
        topKnuckle.Clear(abacusCtrl.defaultMat);
        foreach (AbacusKnuckle knuckle in bottomKnnuckles)
        {
            knuckle.Clear(abacusCtrl.defaultMat);
        }
    }

    public void PaintDigit(Material mat, bool clear = true)
    {
        PaintDigit(currentDigit, mat, clear);
    }

    internal void PaintDigit(int number, Material mat, bool clear = true)
    {
        if (clear)
        {
            ClearPaint();
        }

        // Zero paints all five beads, the same set that Paint colors through digit 9.
        if (number == 0)
        {
            topKnuckle.Paint(mat);
            foreach (var item in bottomKnnuckles)
            {
                item.Paint(mat);
            }

            return;
        }

        bool top = number <= 4;

        if (!top)
        {
            topKnuckle.Paint(mat);
        }

        int amount = top ? number : number - 5;
        for (int i = 0; i < amount; i++)
        {
            bottomKnnuckles[i].Paint(mat);
        }
    }

    public void UpdateValueFromPos()
    {
        // Adds up each item's GetValue, which is nonzero only for items moved off their resting
        // end. AnimateDigit then snaps the targets to the slots for that sum.
        int digit = top2bottomItems.Sum(knuckle => knuckle.GetValue());

        currentDigit = digit;
        AnimateDigit(digit);
    }

    public void PaintKnuckle(int index, Material mat)
    {
        if (index == 0)
        {
            topKnuckle.Paint(mat);
            return;
        }

        // Index 0 is the upper bead, and 1 to 4 map to lower beads 0 to 3. Any other index is
        // ignored.
        index--;
        if (index >= 0 && bottomKnnuckles.Length > index)
            bottomKnnuckles[index].Paint(mat);
    }

    public void Paint(Material material)
    {
        PaintDigit(9, material, true);
    }

    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        Init();
    }

    void Update()
    {
        if (!animate || abacusCtrl.dragMode)
        {
            return;
        }

        // Lerp with t equal to animSpeed times deltaTime closes a fixed fraction of the remaining
        // gap each frame. A speed of 10 at 60 fps closes about a sixth; a t of 1 or more snaps.
        // Nothing clears animate, so the beads keep being held at their targets.
        topKnuckle.transform.localPosition = Vector3.Lerp(topKnuckle.transform.localPosition, topKeyPosition, animSpeed * Time.deltaTime);

        for (int i = 0; i < bottomKnnuckles.Length; i++)
        {
            bottomKnnuckles[i].transform.localPosition = Vector3.Lerp(bottomKnnuckles[i].transform.localPosition, bottomKeysPositions[i], animSpeed * Time.deltaTime);
        }
    }

    private void Init()
    {
        // Both Start and OnEnable call Init. The guard means positions are recorded only once a
        // parent controller is found, so later enables don't capture moved beads as slots.
        if (abacusCtrl)
        {
            return;
        }
        abacusCtrl = GetComponentInParent<AbacusController>();
        top2bottomPositions = new Vector3[top2bottomItems.Length];

        for (int i = 0; i < top2bottomItems.Length; i++)
        {
            top2bottomPositions[i] = top2bottomItems[i].transform.localPosition;
        }

        ResetCollumn();
    }

    private void ResetCollumn()
    {
        topKnuckle = top2bottomItems[0];
        bottomKnnuckles = new AbacusKnuckle[4];
        for (int i = 0; i < bottomKnnuckles.Length; i++)
        {
            bottomKnnuckles[i] = top2bottomItems[i + 3];
        }

        ResetKeys();
    }

    private void ResetKeys()
    {
        foreach (AbacusKnuckle key in top2bottomItems)
        {
            key.gameObject.SetActive(true);
        }

        // Only the recorded positions of items 1 and 2 are used: as the upper bead's counted slot
        // and as lower bead 0's raised slot.
        top2bottomItems[1].gameObject.SetActive(false);
        top2bottomItems[2].gameObject.SetActive(false);
    }
}
