using System;

namespace Levels
{
    /// <summary>
    /// The level bundle's hashes per platform; not read by the game.
    /// </summary>
    [Serializable]
    public class PlatformHashes
    {
    }
}
