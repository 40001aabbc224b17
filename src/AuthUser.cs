using System;

/// <summary>
/// One profile of an account as the old API sends it. The strings default to empty, since a
/// profile built on the client leaves some of them unset.
/// </summary>
[Serializable]
public class AuthUser
{
    public int id;
    public string token = "";
    public string name = "";
    public string role = "";
    public int role_id;
    public int status;
    public string hw_type = "";
    public int notification;
    public string franch_email = "";
}
