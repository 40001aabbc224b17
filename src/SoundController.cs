/*
 * Plays short sound effects through the audio manager, with random volume and pitch. Each effect
 * uses a fixed index into clips, so the array order must match: 0 step, 1 jump, 2 toss, 3 hit, 5
 * enemy slope, 6 and 7 potion use.
 */
using Sounds;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// The array must reach index 7 for every effect to play; a shorter array throws on the lookup.
    /// </summary>
    [SerializeField] private AudioClip[] clips;
    [Range(0f, 1f)]
    public float maxVolume;
    [Range(0f, 1f)]
    public float minVolume;
    [Range(0f, 1f)]
    public float maxJumpVolume;
    [Range(0f, 1f)]
    public float minJumpVolume;
    [Range(0f, 1f)]
    public float maxTossVolume;
    [Range(0f, 1f)]
    public float minTossVolume;
    [Range(0f, 1f)]
    public float maxHitVolume;
    [Range(0f, 1f)]
    public float minHitVolume;


    private void Step()
    {
        // Volume is picked within that effect's min..max range, and pitch between 0.8 and 1.1.
        AudioManager.PlayClip(SoundType.OtherSounds, clips[0], Random.Range(minVolume, maxVolume), Random.Range(0.8f, 1.1f));
    }

    private void Jump()
    {
        AudioManager.PlayClip(SoundType.OtherSounds, clips[1], Random.Range(minJumpVolume, maxJumpVolume), Random.Range(0.8f, 1.1f));
    }

    private void Toss()
    {
        AudioManager.PlayClip(SoundType.OtherSounds, clips[2], Random.Range(minTossVolume, maxTossVolume), Random.Range(0.8f, 1.1f));
    }
    private void Hit()
    {
        AudioManager.PlayClip(SoundType.OtherSounds, clips[3], Random.Range(minHitVolume, maxHitVolume), Random.Range(0.8f, 1.1f));
    }

    public void EnemySlope()
    {
        // Plays at full volume instead of a configured range.
        AudioManager.PlayClip(SoundType.EnemySounds, clips[5], 1, Random.Range(0.8f, 1.1f));
    }

    public void UsePotion(bool reduce)
    {
        if (reduce == true)
        {
            // Potion sounds play quieter and lower, with pitch 0.5 to 0.6: clip 6 when shrinking,
            // clip 7 when restoring.
            AudioManager.PlayClip(SoundType.EnemySounds, clips[6], Random.Range(0.3f, 0.5f), Random.Range(0.5f, 0.6f));
        }
        else
        {
            AudioManager.PlayClip(SoundType.EnemySounds, clips[7], Random.Range(0.3f, 0.5f), Random.Range(0.5f, 0.6f));
        }
    }
}
