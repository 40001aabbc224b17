namespace Platformer
{
    /// <summary>
    /// Takes the answer a numpad submits.
    /// </summary>
    public interface ISubmitAcceptor
    {
        void OnSubmit();
    }
}
