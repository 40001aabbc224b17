using UnityEngine;

/// <summary>
/// A bead part lying in the level: walking into it collects it.
/// </summary>
public class CollectItem : MonoBehaviour
{
    public TypeCollectable typeBead;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;
        gameObject.SetActive(false);
        Sounds.AudioManager.Play(Sounds.SoundType.BeadCollect);
        Singleton<PlatformerSettings>.I.AddBeadPart();
    }
}
