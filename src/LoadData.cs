using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads back what SaveData keeps: one speed setting's record under the current save key, and the
/// day's answer totals under the day key.
/// </summary>
public class LoadData : MonoBehaviour
{
    public List<float> _listInGameFloat;
    public List<float> _listDayFloat;

    public NewDataStat _newStat;

    /// <summary>
    /// Loads the record of the current key (digits, speed, right and all answers), taking its
    /// answer counts into the game counters; an empty list means none is kept. The day totals are
    /// loaded too.
    /// </summary>
    public void LoadInfo()
    {
        _listInGameFloat = new List<float>(PlayerPrefsX.GetFloatArray(_newStat._key));
        if (_listInGameFloat.Count != 0)
        {
            _newStat._rightAnswersinGame = _listInGameFloat[2];
            _newStat._allAnswersinGame = _listInGameFloat[3];
        }

        LoadOnlyDayInfo();
    }

    /// <summary>
    /// Loads the day's right and all answers for the current player and calculation mode (0 if
    /// none are kept).
    /// </summary>
    public void LoadOnlyDayInfo()
    {
        _newStat.SetOnlySaveKey(_newStat.Calculate);
        _listDayFloat = new List<float>(PlayerPrefsX.GetFloatArray(_newStat._keyForDay));
        bool kept = _listDayFloat.Count != 0;
        _newStat.RightAnswearsInDay = kept ? _listDayFloat[0] : 0;
        _newStat.AllAnswearsInDay = kept ? _listDayFloat[1] : 0;
    }
}
