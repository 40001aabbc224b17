using System;
using System.Globalization;
using System.Linq;

/// <summary>
/// A sequence of numbers to add up, as signed decimal strings, e.g. ["7","-3","12"].
/// </summary>
[Serializable]
public class SequenceResponse
{
    public string[] sequence;
    public string start_time;

    /// <summary>
    /// The sequence as a sum to show, e.g. "7-3+12".
    /// </summary>
    public string GetStringSeq()
    {
        return string.Concat(sequence.Select((number, i) => i > 0 && !number.StartsWith("-") ? "+" + number : number));
    }

    public int GetSum()
    {
        return sequence.Sum(number => int.Parse(number, CultureInfo.InvariantCulture));
    }
}
