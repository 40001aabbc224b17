/*
 * Copies NewDataStat figures into PlayerPrefs float arrays: per-setting results under _key and day
 * totals under _keyForDay.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveData : MonoBehaviour
{
    public List<float> _listInGameFloat;
    public List<float> _listDayFloat;

    public NewDataStat _newStat;  

    public void SaveInfo()
    {
        
        // The lists must already hold at least four and two elements, since indexing does not grow
        // them; slots 1 to 3 are what UIDisplayData reads back.
        _listInGameFloat[0] = _newStat.Digits;
        _listInGameFloat[1] = _newStat.Speed;
        _listInGameFloat[2] = _newStat._rightAnswersinGame;
        _listInGameFloat[3] = _newStat._allAnswersinGame;

        PlayerPrefsX.SetFloatArray(_newStat._key, _listInGameFloat.ToArray());

        SaveOnlyDayInfo();
    }

    public void SaveOnlyDayInfo()
    {      
        _listDayFloat[0] = _newStat.RightAnswearsInDay;
        _listDayFloat[1] = _newStat.AllAnswearsInDay;

        PlayerPrefsX.SetFloatArray(_newStat._keyForDay, _listDayFloat.ToArray());
    }

}
