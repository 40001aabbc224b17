// Stand-in for UnityEngine.AudioSource and AudioListener: no sound output; a source counts as playing for its
// clip's length of simulated time. Part of the engine stand-in (see README); not Unity's code.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float endsAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying => Time.unscaledTime < endsAt;

        public void Play() => endsAt = Time.unscaledTime + (clip == null ? 0f : clip.length);
        public void PlayOneShot(AudioClip clip) => endsAt = Mathf.Max(endsAt, Time.unscaledTime + (clip == null ? 0f : clip.length));
        public void Stop() => endsAt = 0f;
    }

    public class AudioListener : Behaviour { }
}
