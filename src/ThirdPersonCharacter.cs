using UnityEngine;

/// <summary>
/// The player's character in the world game: where it comes back after a fall, its health, the bullet it shoots and
/// whether a trap holds it.
/// </summary>
public class ThirdPersonCharacter : Singleton<ThirdPersonCharacter>
{
    public Bullet bulletPref;
    public int healthPoints = 3;
    [System.NonSerialized] public Vector3 respawnPointPos;
    [System.NonSerialized] public Vector3 respawnPointRot;
    [System.NonSerialized] public bool inTrap;

    private void Awake()
    {
        // Until a checkpoint is reached, a fall brings the player back to where the level put them.
        respawnPointPos = transform.position;
        respawnPointRot = transform.eulerAngles;
    }

    /// <summary>
    /// Adds health points (takes them when negative), never below zero, and shows the count on the HUD.
    /// </summary>
    public void AddHealthPoint(int count)
    {
        healthPoints = Mathf.Max(0, healthPoints + count);
        Singleton<PlatformerSettings>.I.gamePanel.hpUpdate.SetHPText(healthPoints);
    }

    /// <summary>
    /// No health is left: the level starts again.
    /// </summary>
    public void Death()
    {
        Singleton<AppManager>.I.Restart();
    }

    /// <summary>
    /// Fires bulletPref ahead from chest height; a player held by a trap cannot shoot.
    /// </summary>
    public void Shoot()
    {
        if (inTrap)
            return;
        Instantiate(bulletPref, transform.position + Vector3.up + transform.forward, transform.rotation);
    }
}
