using UnityEngine;

namespace Utils
{
    internal static class TextureEx
    {
        /// <summary>
        /// Rescales the texture in place to width x height, sampling the old pixels bilinearly.
        /// </summary>
        public static void Bilinear(this Texture2D texture, int width, int height)
        {
            var pixels = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    pixels[y * width + x] = texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
                }
            }
            texture.Reinitialize(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}
