using System;

/// <summary>
/// Topic flags sent as JSON {"data":[0,1,…]}: 1 for each chosen topic index.
/// </summary>
[Serializable]
public class Topic
{
    public int[] data;
}
