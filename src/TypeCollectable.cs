/// <summary>
/// Bead kind; markers point at Witch beads only when no Default bead is left.
/// </summary>
public enum TypeCollectable
{
    Default,
    Witch
}
