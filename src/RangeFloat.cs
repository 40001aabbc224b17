/*
 * Holds a float range and its midpoint; for example, 2 to 6 gives 4.
 */
using UnityEngine;

public class RangeFloat
{
    public float min;
    public float max;

    public float Center => min + ((max - min) / 2);
    public RangeFloat(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
