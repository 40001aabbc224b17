using System;

/// <summary>
/// Reply of api/getMessage.
/// </summary>
[Serializable]
public class PushMessage
{
    public string text;
}
