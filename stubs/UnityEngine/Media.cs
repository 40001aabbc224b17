// Stand-in for UnityEngine's media assets: AudioClip (samples in memory, read from WAV files), Texture2D (a
// pixel array sized from a PNG header: art stays blank) and Sprite. No decoding of images, no sound output.
// Part of the engine stand-in (see README); not Unity's code.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        /// <summary>
        /// Copies only up to the end of the clip and leaves the rest of the buffer as it was. Unity
        /// wraps around and reads the remaining samples from the clip's start. SetData below also
        /// stops at the end of the clip, where Unity wraps to the start.
        /// </summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Reads a 16-bit PCM WAV file.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24);
            int pos = 12;
            while (pos + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, pos, 4) != "data")
                pos += 8 + BitConverter.ToInt32(wav, pos + 4);
            int bytes = Math.Min(BitConverter.ToInt32(wav, pos + 4), wav.Length - pos - 8);
            AudioClip clip = Create(name, bytes / 2 / channels, channels, rate, false);
            for (int i = 0; i < clip.data.Length; i++)
                clip.data[i] = BitConverter.ToInt16(wav, pos + 8 + i * 2) / 32768f;
            return clip;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            Reinitialize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public void Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }

        /// <summary>Nothing is drawn here, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>A texture of the PNG's size; its pixels stay blank.</summary>
        internal static Texture2D FromPng(string name, byte[] png)
        {
            bool ok = png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
            return new Texture2D(ok ? BigEndian(png, 16) : 2, ok ? BigEndian(png, 20) : 2) { name = name };
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name };

        internal static Sprite FromPng(string name, byte[] png)
        {
            Texture2D t = Texture2D.FromPng(name, png);
            return Create(t, new Rect(0, 0, t.width, t.height), Vector2.one / 2);
        }
    }
}
