/*
 * Adds a bilinear resize extension for Texture2D: it samples the old pixels into a new array, then
 * reinitializes the texture at the new size and uploads the array.
 */
using UnityEngine;

namespace Utils
{
    internal static class TextureEx
    {
        /// <summary>
        /// Rescales the texture in place to width x height; each new pixel blends the four old
        /// pixels around its centre.
        /// </summary>
        public static void Bilinear(this Texture2D texture, int width, int height)
        {
            Color At(int x, int y) => texture.GetPixel(Mathf.Clamp(x, 0, texture.width - 1), Mathf.Clamp(y, 0, texture.height - 1));

            var pixels = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Maps each new pixel centre back to source coordinates: shrinking 4 pixels
                    // wide to 2 gives u=0.5 for x=0, an even blend of old columns 0 and 1.
                    float u = (x + 0.5f) * texture.width / width - 0.5f, v = (y + 0.5f) * texture.height / height - 0.5f;
                    int x0 = Mathf.FloorToInt(u), y0 = Mathf.FloorToInt(v);
                    var bottom = Color.Lerp(At(x0, y0), At(x0 + 1, y0), u - x0);
                    var top = Color.Lerp(At(x0, y0 + 1), At(x0 + 1, y0 + 1), u - x0);
                    pixels[y * width + x] = Color.Lerp(bottom, top, v - y0);
                }
            }
            texture.Reinitialize(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}
