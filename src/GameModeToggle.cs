/*
 * Serializable pair linking a GameType value to a UI Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameModeToggle {
    public GameType gameType;
    public Toggle toggle;
}
