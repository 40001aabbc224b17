/*
 * Tracks collection progress: parts that roll up into beads, the current bead total, and running
 * totals of beads and enemy kills. Every change to the bead total goes through AllBeads, which
 * adds gains to totalBeads and raises allBeadsChange. Bead changes play add or remove animations
 * on the bead progress UI. Reaching needBeads starts the map button alert once. RemoveBead,
 * RemoveForChest and negative AddBead calls re-arm it.
 */
using UnityEngine;

class PlatformerSettings : Singleton<PlatformerSettings>
{
    public int currentParts;

    public int needParts = 4;
    public int needBeads = 30;

    public UI.GamePanel gamePanel;

    public System.Action<int> allBeadsChange;

    public int totalBeads;

    public int totalKillEnemy;

    public bool AvailableChest => AllBeads >= needBeads;

    int _allBeads;

    bool shakeMapButton = true;
    public int AllBeads
    {
        get => _allBeads;
        set
        {
            // Only increases count, so going from 5 to 8 adds 3 while 8 to 5 adds nothing. This
            // setter never lowers totalBeads.
            if (value > _allBeads)
            {
                totalBeads += value - _allBeads;
            }
            _allBeads = value;

            // The event is raised even when the new value equals the old one.
            allBeadsChange?.Invoke(value);
        }
    }

    /// <summary>
    /// Negative counts can drain parts. Example with needParts 4: parts at 0 and one bead held,
    /// less one part, becomes 3 parts and one bead fewer.
    /// </summary>
    public void AddBeadPart(int count = 1)
    {
        currentParts += count;

        // With zero beads the drain is skipped, and currentParts stays below zero.
        if (currentParts < 0 && AllBeads != 0)
        {
            AllBeads -= 1;
            currentParts = needParts - 1;
            UI.BeadProgress.I.ShowRemoveAnim();
        }

        // At most one bead is added per call, so 8 parts with needParts 4, starting from 0, leaves
        // 4 parts.
        if (currentParts >= needParts)
        {
            AllBeads += 1;
            UI.BeadProgress.I.ShowAddAnim();
            currentParts -= needParts;
        }

        if (AllBeads >= needBeads && shakeMapButton)
        {
            Debug.Log("ShakeMapBut");
            GameManager.I.alarmButtons.RepitMapAlert();
            shakeMapButton = false;
        }

        gamePanel.UpdateView();
    }

    public void RemoveBead(int count)
    {
        if (AllBeads != 0)
        {
            // A request larger than the total removes just one bead, so 3 held and 5 asked leaves
            // 2.
            if (AllBeads >= count)
            {
                AllBeads -= count;
                UI.BeadProgress.I.ShowRemoveAnim();
            }
            else
            {
                AllBeads--;
                UI.BeadProgress.I.ShowRemoveAnim();
            }
            shakeMapButton = true;
        }
        else if (currentParts != 0)
        {
            currentParts = 0;
            gamePanel.UpdateView();
        }
    }

    public void RemoveForChest()
    {
        // Subtracts the full requirement with no check, so the caller must ensure at least
        // needBeads are held.
        AllBeads -= needBeads;
        UI.BeadProgress.I.ShowRemoveAnim();
        gamePanel.UpdateView();
        shakeMapButton = true;
    }

    public void AddBead(int count)
    {
        // The result is kept within 0..needBeads, e.g. 28 + 5 with needBeads 30 gives 30; a total already above
        // needBeads is not lowered to it.
        int newVal = Mathf.Clamp(AllBeads + count, 0, Mathf.Max(AllBeads, needBeads));
        // When the clamp leaves the value unchanged, such as adding at the cap, nothing is raised
        // or animated.
        if (newVal != AllBeads)
        {
            AllBeads = newVal;
            if (count > 0)
                UI.BeadProgress.I.ShowAddAnim();
            else if(count < 0)
            {
                UI.BeadProgress.I.ShowRemoveAnim();
                shakeMapButton = true;
            }
        }
    }

    public void KillEnemy()
    {
        totalKillEnemy++;
    }
}
