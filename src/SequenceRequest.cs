/// <summary>
/// What a sequence of numbers is asked for.
/// </summary>
public class SequenceRequest
{
    public Topic topic;
    public int digits;
    public int count;
    public GameType type;
    public string optype;
    public string opnum;
    public bool random;
}
