/// <summary>
/// One queued reaction of the teacher: the trigger, an optional int parameter, the staff's grip
/// and how long it lasts.
/// </summary>
public class AnimationContainer
{
    public ICallback callback;
    public int triggerId;
    /// <summary>
    /// 0 means no parameter.
    /// </summary>
    public int paramId;
    public int paramIdValue;
    /// <summary>
    /// 0 grips the staff at the top, 1 in the middle.
    /// </summary>
    public int gripType;
    public float fixedDelay;
    public bool showStaff;
}
