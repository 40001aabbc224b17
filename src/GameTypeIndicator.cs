/*
 * Keeps one indicator object per game type, indexed by the type's integer value, and shows at most
 * one at a time. PlaceIndicator chooses which one, and ToggleTrigger switches the collider of the
 * last one placed.
 */
using UnityEngine;

public class GameTypeIndicator : Singleton<GameTypeIndicator>
{
    public GameObject[] indicators;
    public NewDataStat _newStat;

    private int gameTypeId;

    private void Start()
    {
        DisableAll();
        if (_newStat == null)
        {
            _newStat = GameObject.FindGameObjectWithTag("NewStat")?.GetComponent<NewDataStat>();
        }
    }

    public void PlaceIndicator(GameType gameType)
    {
        DisableAll();

        gameTypeId = (int)gameType;
        // indicators must have an entry at the type's integer value.
        indicators[gameTypeId].SetActive(true);
    }

    public void ResetIndicator()
    {
        DisableAll();
    }

    public void ToggleTrigger(bool value)
    {
        // Acts on the last placed indicator, or index 0 if none has been placed yet.
        indicators[gameTypeId].GetComponent<Collider>().enabled = value;
    }

    private void DisableAll()
    {
        foreach (var indicator in indicators)
            indicator.SetActive(false);
    }
}
