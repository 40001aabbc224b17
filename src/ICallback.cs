/// <summary>
/// Told when a step it waits for (a save, an animation) is done.
/// </summary>
public interface ICallback
{
    void Notify(bool isOk, CallbackAction callbackAction);
}
