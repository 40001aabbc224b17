using System;

/// <summary>
/// A multiplication task: the number shown on the abacus and its factor.
/// </summary>
[Serializable]
public class SequenceMultiplyResponse
{
    public int abacus;
    public int factor;
}
