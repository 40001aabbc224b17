/// <summary>
/// Takes the answer a numpad submits.
/// </summary>
public interface ISubmitAcceptor : Platformer.ISubmitAcceptor
{
}
