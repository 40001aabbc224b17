/*
 * Records this object's position and rotation as the player's respawn point when the player enters
 * its trigger.
 */
using UnityEngine;

public class RespawnController : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameManager.I.player.respawnPointPos = this.transform.position;
            // Rotation is stored as Euler angles in degrees.
            GameManager.I.player.respawnPointRot = this.transform.rotation.eulerAngles;
        }
    }
}
