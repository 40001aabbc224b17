/*
 * Keeps one persistent audio source that plays cue sounds and, for an exercise's numbers, either
 * spoken-number clips or note clips. CreateAudioArray builds one clip per number ahead of play,
 * and PlaySequenceItem plays them by index. Each Play method returns the clip length so callers
 * can time the next step. Volume and the AType switch are read from SecurePlayerPrefs in Start and
 * written back on quit.
 */
using System.IO;
using UnityEngine;
#pragma warning disable 618

[RequireComponent(typeof(AudioSource))]
public class AudioController : Singleton<AudioController>
{
    public AudioSource ASource { get; private set; }

    private AudioClip[] sequenceAudio;

    public bool AType { get; set; }

    private void Awake()
    {
        // A second instance destroys its own game object, so only the first survives scene loads.
        if (CheckInstance() && I != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
        ASource = GetComponent<AudioSource>();
        LoadAudioSettings();
    }

    private void OnApplicationQuit()
    {
        SaveAudioSettings();
    }

    public void Stop()
    {
        ASource.Stop();
    }

    public void CreateAudioArray(int[] sequence, float delay)
    {
        sequenceAudio = new AudioClip[sequence.Length];
        AudioClip emptyNote = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "pik"));

        // After this loop isNote is true if any item needs notes, and then every item is built as
        // notes rather than mixing notes and speech.
        var isNote = false;
        for (int i = 0; i < sequence.Length; i++)
        {
            isNote = IsNote(sequence[i], delay);
            if (isNote)
                break;
        }

        for (int j = 0; j < sequence.Length; j++)
        {
            if (isNote || IsNote(sequence[j], delay))
            {
                sequenceAudio[j] = sequence[j].NoteSequence().Combine();
                continue;
            }

            var speechClip = sequence[j].AudioSequence()
                .Combine();
            // A number without a speech clip plays the short "pik" sound instead.
            sequenceAudio[j] = speechClip ?? emptyNote;
        }
    }

    /// <summary>
    /// Works like the int overload, taking each number and its delay from the operation.
    /// </summary>
    public void CreateAudioArray(Api.Types.Operation[] operations)
    {
        sequenceAudio = new AudioClip[operations.Length];
        AudioClip emptyNote = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "pik"));

        var isNote = false;
        for (int i = 0; i < operations.Length; i++)
        {
            var op = operations[i];
            var number = op.GetNumber();
            var seconds = op.GetSeconds();

            isNote = IsNote(number, seconds);
            if (isNote)
                break;
        }

        for (int j = 0; j < operations.Length; j++)
        {
            var op = operations[j];
            var number = op.GetNumber();
            var seconds = op.GetSeconds();
            if (isNote || IsNote(number, seconds))
            {
                sequenceAudio[j] = number.NoteSequence().Combine();
                continue;
            }

            var speechClip = number
                .AudioSequence()
                .Combine();
            sequenceAudio[j] = speechClip ?? emptyNote;
        }
    }

    /// <summary>
    /// Notes are chosen when speech would not fit the delay, and larger numbers need longer delays.
    /// E.g. 1500 with 2.0 s gives notes (below 2.5), 50 with 1.0 s gives notes (below 1.2), and 5
    /// with 1.0 s gives speech. AType or more than four digits always gives notes, as do four-digit
    /// numbers in Polish.
    /// </summary>
    public bool IsNote(int number, float delay)
    {
        if (AType || Mathf.Abs(number) > 9999)
            return true;
        else if (Mathf.Abs(number) > 999)
        {
            return delay < 2.5f || Session.I.Language == SystemLanguage.Polish;
        }
        else if (Mathf.Abs(number) > 99)
            return delay < 1.6f;
        else if (Mathf.Abs(number) > 9)
            return delay < 1.2f;
        else
            return delay < 0.7f;
    }

    public float PlaySequenceItem(int id)
    {
        // Returns 0 until an array has been built; id must be within it.
        if (sequenceAudio == null) return 0;
        ASource.clip = sequenceAudio[id];
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayLongBeep()
    {
        ASource.clip = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "beep"));
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayShortBeep()
    {
        ASource.clip = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "pik"));
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayCorrectAnswer()
    {
        ASource.clip = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "right"));
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayWrongAnswer()
    {
        ASource.clip = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "wrong"));
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayDance(int id)
    {
        ASource.clip = Resources.Load<AudioClip>(Path.Combine(Session.AUDIO_PATH, "SorobanDance"));
        ASource.Play();
        return ASource.clip.length;
    }

    public float PlayMultiplyHelp(int factor)
    {
        // Builds AUDIO_PATH/<language>/Multiply/x<factor>, for example ending in x7 for factor 7.
        var path = Path.Combine(Session.AUDIO_PATH, Session.I.Language.ToString());
        path = Path.Combine(path, "Multiply");
        path = Path.Combine(path, "x" + factor);
        ASource.clip = Resources.Load<AudioClip>(path);
        ASource.Play();
        return ASource.clip.length;
    }

    public void SetListener(bool isEnabled)
    {
        // Needs an AudioListener on the same game object.
        GetComponent<AudioListener>().enabled = isEnabled;
    }

    public void SaveAudioSettings()
    {
        // Skips saving when Start has not run yet, since ASource is assigned there.
        if (ASource == null) return;
        SecurePlayerPrefs.SetFloat("SoundVolume", ASource.volume);
        SecurePlayerPrefs.SetBool("AudioType", AType);
    }

    private void LoadAudioSettings()
    {
        ASource.volume = SecurePlayerPrefs.GetFloat("SoundVolume", 1f);
        AType = SecurePlayerPrefs.GetBool("AudioType", false);
    }
}
