using System.Collections.Generic;

/// <summary>
/// The steps a game still waits for; a step added twice must be finished twice.
/// </summary>
public class ActiveCallbacks
{
    private readonly List<CallbackAction> pending = new List<CallbackAction>();

    public void Reset()
    {
        pending.Clear();
    }

    public void Add(CallbackAction action)
    {
        pending.Add(action);
    }

    /// <summary>
    /// Marks one pending step done; false if it was not pending.
    /// </summary>
    public bool Finish(CallbackAction action)
    {
        return pending.Remove(action);
    }

    public bool IsNotEmpty()
    {
        return pending.Count > 0;
    }
}
