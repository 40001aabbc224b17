/// <summary>
/// Bullet kind; Cold bullets are counted, Default ones are not.
/// </summary>
public enum TypeBullet
{
    Default,
    Cold
}
