/*
 * Singleton that plays sounds through child AudioSources, looked up by GameObject name, and those
 * names must match SoundType names. Awake builds that lookup, and Play and PlayClip fetch a
 * source, reapply volume and pitch, then fire a one-shot. Volume and on/off settings persist in
 * PlayerPrefs, and each setter pushes the new level to a source through UpdateVolume. Music has
 * its own settings, and every other type shares the sound settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sounds
{
    internal class AudioManager : Singleton<AudioManager>
    {
        public AudioSource musicSource;

        private Dictionary<string, AudioSource> _sources;

        public static float defaultMusicVolume = .5f;
        public static float defaultSoundVolume = .5f;

        public static float MusicVolume
        {
            get => PlayerPrefs.GetFloat("MusicVolume", defaultMusicVolume);
            set
            {
                PlayerPrefs.SetFloat("MusicVolume", value);
                UpdateVolume(SoundType.Music);
            }
        }

        public static float SoundVolume
        {
            get => PlayerPrefs.GetFloat("SoundVolume", defaultSoundVolume);
            set
            {
                PlayerPrefs.SetFloat("SoundVolume", value);
                // Only the BeadCollect source is refreshed here; other sound sources pick up the
                // new volume when next played, because Play and PlayClip call UpdateVolume first.
                UpdateVolume(SoundType.BeadCollect);
            }
        }

        public static bool MusicOn
        {
            get => PlayerPrefs.GetInt("MusicOn", 1) == 1;

            set
            {
                PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);
                UpdateVolume(SoundType.Music);
            }
        }

        public static bool SoundOn
        {
            get => PlayerPrefs.GetInt("SoundOn", 1) == 1;

            set
            {
                PlayerPrefs.SetInt("SoundOn", value ? 1 : 0);
                UpdateVolume(SoundType.BeadCollect);
            }
        }

        public static void Play(SoundType type)
        {
            // The dictionary indexer throws KeyNotFoundException if no child object is named after
            // the type.
            var source = I._sources[type.ToString()];
            UpdateVolume(type);
            source.PlayOneShot(source.clip);
        }

        public static void PlayClip(SoundType type, AudioClip clip, float relativeVolume = 1f, float pitch = 1f)
        {
            var audio = I._sources[type.ToString()];
            UpdateVolume(type, relativeVolume, pitch);
            audio.PlayOneShot(clip);
        }

        /// <summary>
        /// Effective volume is the stored setting times relativeVolume, or 0 when that channel is
        /// off; for example, SoundVolume 0.5 with relativeVolume 0.4 gives 0.2. Pitch is set either
        /// way and stays on the source for later plays.
        /// </summary>
        public static void UpdateVolume(SoundType type, float relativeVolume = 1f, float pitch = 1f)
        {
            // With no instance, this returns early, so the static setters still store to
            // PlayerPrefs.
            if (I == null)
                return;
            var audio = I._sources[type.ToString()];
            var isEnabled = type == SoundType.Music ? MusicOn : SoundOn;
            audio.pitch = pitch;
            if (isEnabled)
            {
                audio.volume = type == SoundType.Music ? MusicVolume : SoundVolume;
                audio.volume *= relativeVolume;
            }
            else
            {
                audio.volume = 0;
            }
        }

        public void UpdateMusic()
        {
            // Playback restarts only when the current level defines music; otherwise the music
            // source is left as it is.
            if (Singleton<AppManager>.I.currentLevelData.music != null)
            {
                musicSource.clip = Singleton<AppManager>.I.currentLevelData.music;
                musicSource.Play();
            }
        }

        private void Awake()
        {
            // Inactive children are included, and duplicate GameObject names make ToDictionary
            // throw.
            _sources = GetComponentsInChildren<AudioSource>(true)
                .ToDictionary(sound => sound.gameObject.name);
            // Applies the stored music setting to the music source at startup.
            UpdateVolume(SoundType.Music);
        }
    }
}
