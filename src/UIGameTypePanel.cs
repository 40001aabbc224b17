/*
 * Forwards the quit button to GameSelection.OnQuit.
 */
using UnityEngine;

public class UIGameTypePanel : MonoBehaviour
{
    public void OnQuit()
    {
        Singleton<GameSelection>.I.OnQuit();
    }
}
