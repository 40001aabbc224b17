using System;

namespace Levels
{
    /// <summary>
    /// An AR card of the world game: its code, its index among the player's cards, its bundle's
    /// name and hash.
    /// </summary>
    [Serializable]
    public class ArCard
    {
        public int ar_code;
        public int index;
        public string name;
        public string hash;
    }
}
