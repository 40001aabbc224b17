using System;

/// <summary>
/// Reply of api/getTopicDigits: the school's highest topic and digit count, as numbers in text.
/// </summary>
[Serializable]
public class SchoolSettingsResponse
{
    public string topic;
    public string digits;
}
