/*
 * Plays a frame animation on the attached Image from all sprites loaded under Resources at path
 * combined with the texture's name. It advances at most one frame per Update once animSpeed
 * seconds have passed, then loops or stops on the last frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UISpriteAnimation : MonoBehaviour
{
    //path in Resources
    [SerializeField]
    private string path = string.Empty;
    [SerializeField]
    private Texture2D texture;
    [SerializeField]
    private float animSpeed;
    [SerializeField]
    private bool loop = true;
    [SerializeField]
    private bool autoPlay = true;
    [SerializeField]
    private bool realTime;

    private string pathImg = string.Empty;
    private Sprite[] sprites;
    private Image img;

    private bool play = true;
    private float updateTime;
    private int spriteId;

    private void Start()
    {
        // The texture must be assigned, since Reset reads its name.
        Reset(loop, autoPlay);
    }

    private void Update()
    {
        float currentTime = realTime ? Time.unscaledTime : Time.time;

        // With animSpeed 0.1 the sprite changes at most ten times a second, and never more than
        // once per frame.
        if (!play || (updateTime + animSpeed) > currentTime)
        {
            return;
        }
        updateTime = currentTime;
        spriteId++;
        if (spriteId >= sprites.Length)
        {
            if (loop)
            {
                spriteId = 0;
            }
            else
            {
                // A non-looping animation holds its last sprite and stops playing.
                spriteId = (sprites.Length - 1);
                play = false;
                return;
            }
        }
        img.sprite = sprites[spriteId];
    }

    private void Reset(bool loop, bool autoPlay)
    {
        Init(path, texture.name, loop, autoPlay);
    }

    private void Init(string path, string name, bool loop, bool autoPlay)
    {
        this.loop = loop;
        this.autoPlay = autoPlay;
        play = autoPlay;

        string tmpPath = Path.Combine(path, name);
        // Sprites are reloaded only when the combined path changes.
        if (!pathImg.Equals(tmpPath))
        {
            pathImg = tmpPath;
            sprites = Resources.LoadAll<Sprite>(pathImg);
        }

        if (img == null)
        {
            img = GetComponent<Image>();
        }

        // Restarting sets the clock to now, so the first sprite stays for a full animSpeed.
        updateTime = realTime ? Time.unscaledTime : Time.time;
        spriteId = 0;
        img.sprite = sprites[spriteId];
    }
}
