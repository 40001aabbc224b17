/// <summary>
/// Build target whose asset bundles are fetched.
/// </summary>
public enum BundlePlatform
{
    StandaloneWindows64
}
