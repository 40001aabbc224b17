namespace Sounds
{
    /// <summary>
    /// Sound channels of the world game; each name is the name of the AudioManager child that plays
    /// it.
    /// </summary>
    public enum SoundType
    {
        Music,
        BeadCollect,
        OtherSounds,
        EnemySounds
    }
}
