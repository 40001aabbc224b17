/*
 * Moves the player on entering this trigger. One mode sends them straight to a fixed respawn
 * object. The other runs a lava sequence: it blacks out the screen, moves them to their last
 * respawn point, then takes a health point or kills them.
 */
using System.Collections;
using UI;
using UnityEngine;

public class PlayerTeleport : MonoBehaviour
{
    [SerializeField] private GameObject respawn;
    [SerializeField] TeleportMode mode;

    private void OnTriggerEnter(Collider other)
    {
        print(other.name);
        if (other.CompareTag("Player"))
        {
            switch (mode)
            {
                case TeleportMode.Standart:
                    other.transform.position = respawn.transform.position;
                    break;
                case TeleportMode.Lava:
                    StartCoroutine(LavaTeleport(other));
                    break;
            }
        }
    }

    private IEnumerator LavaTeleport(Collider other)
    {
        // Without the black screen panel the lava sequence ends at once and the player is not
        // moved.
        var panel = UIPanelManager.I.GetPanel<BlackScreen>();
        if (panel == null)
        {
            yield break;
        }
        panel.ChangeColor(true);
        // The Cinemachine brain is disabled during the move, so it does not drive the camera while
        // the player jumps position.
        GameManager.I.cinemachineBrain.enabled = false;
        yield return new WaitForSeconds(panel.duration);
        other.transform.position = ThirdPersonCharacter.I.respawnPointPos;
        GameManager.I.cinemachineBrain.enabled = true;
        yield return new WaitForSeconds(0.5f);
        // Health is checked before the point is taken. A player at 1 fades back in and drops to 0,
        // while one already at 0 dies and the screen stays dark.
        if (ThirdPersonCharacter.I.healthPoints > 0)
        {
            panel.ChangeColor(false);
            yield return new WaitForSeconds(0.5f);
            ThirdPersonCharacter.I.AddHealthPoint(-1);
        }
        else
            ThirdPersonCharacter.I.Death();
    }
}
