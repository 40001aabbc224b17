/// <summary>
/// Offers to replay a wrongly answered game.
/// </summary>
public interface IReplay
{
    bool IsReplay { get; }
    void OnAcceptReplay();
    void OnDenyReplay();
}
