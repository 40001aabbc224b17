using System;

/// <summary>
/// Reply of api/authorization: the account's profiles.
/// </summary>
[Serializable]
public class AuthResponse
{
    public string info;
    public AuthUser[] data;
}
