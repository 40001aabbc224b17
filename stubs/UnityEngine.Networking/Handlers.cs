// Stand-in for UnityEngine.Networking's download and upload handlers and the texture and asset-bundle request
// makers: the bytes received are kept; a texture is a blank one of the PNG's size, a bundle is read with AssetBundle.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] bytes;

        public byte[] data => bytes;
        public string text => bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);

        internal virtual void Receive(byte[] body) => bytes = body;

        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        internal UploadHandler(byte[] data) { this.data = data; }

        public byte[] data { get; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        internal string name;

        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            texture = body.Length == 0 ? null : Texture2D.FromPng(name, body);
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            assetBundle = body.Length == 0 ? null : AssetBundle.FromBytes(body);
        }

        public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerTexture { name = Path.GetFileNameWithoutExtension(uri) }, null);
    }

    /// <summary>No bundle cache here: the version, hash and CRC are not checked, every request downloads.</summary>
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(), null);

        public static UnityWebRequest GetAssetBundle(Uri uri, uint crc) => GetAssetBundle(uri.AbsoluteUri, crc);
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) => GetAssetBundle(uri, crc);
    }
}
