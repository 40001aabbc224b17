using System.Collections.Generic;
using Saves;
using UI;
using UnityEngine;

/// <summary>
/// A level's chests and beads. Its chests are opened one after another: only the next one to open is shown, and
/// opening the last completes the level.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    public List<Game.Chest> chests = new List<Game.Chest>();
    /// <summary>
    /// Chests opened so far, out of maxChest (all the level's chests).
    /// </summary>
    [System.NonSerialized] public int numChest, maxChest;
    /// <summary>
    /// Every bead part of the level, collected (inactive) ones too.
    /// </summary>
    public IEnumerable<CollectItem> beads;

    private void Awake()
    {
        maxChest = chests.Count;
        beads = FindObjectsOfType<CollectItem>();
    }

    /// <summary>
    /// Counts the chest just opened and shows the next; after the last one the next world opens and the level's card
    /// is shown.
    /// </summary>
    public void ObjectsOn()
    {
        numChest++;
        ShowChests();
        if (numChest < maxChest)
            return;
        var save = SaveManager.currentSave;
        save.lastWorldIndex = Mathf.Max(save.lastWorldIndex, Singleton<AppManager>.I.CurrentWorldIndex + 1);
        Singleton<UIPanelManager>.I.Show<CardsPanel>();
    }

    /// <summary>
    /// Shows only the chest to open next (none when all are open).
    /// </summary>
    public void ShowChests()
    {
        for (int i = 0; i < chests.Count; i++)
            chests[i].gameObject.SetActive(i == numChest);
    }
}
