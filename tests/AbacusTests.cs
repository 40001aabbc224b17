using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// A23: a bead tapped through the abacus's touch handler sets its column's digit by the abacus rules, and the
/// columns read back make the number.
/// </summary>
public class AbacusTests : GameTest
{
    [Theory]
    [InlineData(3, 0, 8)] // the top bead adds five
    [InlineData(8, 0, 3)] // and takes it back
    [InlineData(5, 5, 8)] // a bottom bead above the digit's raises it to its count (third: 5 + 3)
    [InlineData(8, 4, 6)] // one at or below lowers it to the count before (second: 5 + 1)
    public void ATappedBeadSetsItsColumnAndTheColumnsMakeTheNumber(int digit, int bead, int expected)
    {
        var abacus = new GameObject("Abacus").AddComponent<AbacusController>();
        abacus.abacusColumns = new AbacusColumn[2];
        for (int c = 0; c < 2; c++)
        {
            var column = abacus.abacusColumns[c] = new GameObject("Column" + c).AddComponent<AbacusColumn>();
            column.transform.SetParent(abacus.transform, false);
            column.animSpeed = 10f;
            column.top2bottomItems = new AbacusKnuckle[7];
            for (int k = 0; k < 7; k++)
            {
                var knuckle = new GameObject("Bead" + k, typeof(Collider)).AddComponent<AbacusKnuckle>();
                knuckle.gameObject.layer = LayerMask.NameToLayer("Abacus");
                knuckle.transform.SetParent(column.transform, false);
                knuckle.transform.localPosition = new Vector3(0, k < 2 ? 0.2f * k : 0.2f * k + 0.1f, 0);
                column.top2bottomItems[k] = knuckle;
            }
        }
        var touch = new GameObject("Touch").AddComponent<School.AbacusNew>();
        touch.abacusController = abacus;
        touch.abacusCamera = new GameObject("Camera").AddComponent<Camera>();
        Engine.Step();
        abacus.ToggleControllable(true);
        abacus.AnimateNumber(10 + digit);
        Engine.Run(2);

        Physics.PointerHits.Add(abacus.abacusColumns[1].top2bottomItems[bead].GetComponent<Collider>());
        Input.SetMouseButton(true);
        touch.OnPointerDown(new PointerEventData(null));
        Input.SetMouseButton(false);
        touch.OnPointerUp(new PointerEventData(null));
        Physics.PointerHits.Clear();

        Assert.Equal(expected, abacus.abacusColumns[1].currentDigit);
        Assert.Equal(10 + expected, abacus.currentNumber);
    }
}
