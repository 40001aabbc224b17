using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Voices the numbers of a sequence: as tones, one note per digit from Audio/Notes/, or as words
/// from Audio/&lt;language&gt;/Numbers/, then joined into one clip. A minus sign is the clip "minus".
/// </summary>
internal static class NumberAudioEx
{
    /// <summary>
    /// Note clips for the number: "minus" if negative, then one per digit, e.g. -305 gives
    /// minus, 3, 0, 5.
    /// </summary>
    public static List<AudioClip> NoteSequence(this int number)
    {
        var names = Mathf.Abs(number).ToString().Select(digit => digit.ToString()).ToList();
        return Load(Session.NOTES_PATH, WithSign(number, names));
    }

    /// <summary>
    /// Word clips for the number in the current language, by place value, with 1 to 19 as one
    /// word, e.g. 1215 gives 1000, 200, 15 and -40 gives minus, 40.
    /// </summary>
    public static List<AudioClip> AudioSequence(this int number)
    {
        var value = Mathf.Abs(number);
        var names = new List<string>();
        for (var place = 1000; place >= 100; place /= 10)
        {
            if (value >= place) names.Add((value / place * place).ToString());
            value %= place;
        }
        if (value >= 20)
        {
            names.Add((value / 10 * 10).ToString());
            value %= 10;
        }
        if (value > 0 || names.Count == 0) names.Add(value.ToString());
        var folder = Path.Combine(Session.AUDIO_PATH, Session.I.Language.ToString(), Session.AUDIO_NUMBERS_PATH);
        return Load(folder, WithSign(number, names));
    }

    /// <summary>
    /// The clips played one after another as one clip; null if there are none or one is missing.
    /// All clips must have the first one's channels and frequency.
    /// </summary>
    public static AudioClip Combine(this List<AudioClip> clips)
    {
        if (clips.Count == 0 || clips.Any(clip => clip == null)) return null;
        var first = clips[0];
        var samples = new float[clips.Sum(clip => clip.samples * clip.channels)];
        var offset = 0;
        foreach (var clip in clips)
        {
            var part = new float[clip.samples * clip.channels];
            clip.GetData(part, 0);
            part.CopyTo(samples, offset);
            offset += part.Length;
        }
        var combined = AudioClip.Create(string.Join("_", clips.Select(clip => clip.name)), samples.Length / first.channels,
            first.channels, first.frequency, false);
        combined.SetData(samples, 0);
        return combined;
    }

    private static List<string> WithSign(int number, List<string> names)
    {
        if (number < 0) names.Insert(0, "minus");
        return names;
    }

    private static List<AudioClip> Load(string folder, IEnumerable<string> names)
    {
        return names.Select(name => Resources.Load<AudioClip>(Path.Combine(folder, name))).ToList();
    }
}
