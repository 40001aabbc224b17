// Stand-in for UnityEngine's camera and rendering types: Camera, Ray, Renderer, MeshRenderer, SpriteRenderer,
// Material, Shader, RenderTexture, TextureFormat, TextMesh and ParticleSystem. Plain data holders: nothing is drawn.
// Part of the engine stand-in (see README); not Unity's code.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// An orthographic view whose axis is the screen's origin: the ray leaves the camera's plane at the point's offset
        /// (2 × orthographicSize for the screen's height) along the forward axis (Physics answers from the host).
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(transform.position + transform.rotation * pos * Pixel, transform.forward);

        /// <summary>Where a point shows on the screen, the inverse of ScreenPointToRay; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / Pixel, local.y / Pixel, local.z);
        }

        /// <summary>A pixel's size in the world: the screen's height spans 2 × orthographicSize.</summary>
        float Pixel => 2 * orthographicSize / Screen.height;

        public void Render() { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { name = shader?.name; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum TextureFormat { RGB24 = 3 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The texture ReadPixels reads from.</summary>
        public static RenderTexture active { get; set; }

        public void Release() { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
