/*
 * Serializable response carrying an asset bundle URL and its unsigned version.
 */
using System;

[Serializable]
public class AssetBundleUrlResponse
{
    public string url;
    public uint version;
}
