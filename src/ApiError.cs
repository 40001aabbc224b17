using System;

/// <summary>
/// Base of the server's replies; error is set when a reply could not be read.
/// </summary>
[Serializable]
public class ApiError
{
    public string error;
}
