/*
 * Rebuilds the results lists by trying every speed preset. Each preset is set on NewDataStat, the
 * save key is rebuilt, and any stored array becomes a row. The first pass fills the abacus list
 * with whatever Calculate already holds, and the second fills the mind list with Calculate set to
 * 1. Afterwards Calculate is reset to 0 and Speed stays at the last preset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayData : MonoBehaviour
{
    public NewDataStat _newStat;

    public ItemView _itemViewPrefab;
    public ItemView _itemDayViewPrefab;

    public Transform _parentAbacus;
    public Transform _parentMind;
    public Transform _parentDay;

    public TextMeshProUGUI headerText;

    [SerializeField]
    string _union;

    [SerializeField]
    Text _unionText;

    /// <summary>
    /// Rows appear in this order; each value must equal the Speed stored when saving, or its key is
    /// not found.
    /// </summary>
    public static float[] speedArray = new float[] {10f, 7f, 5f, 4f, 3f, 2.5f, 2f, 1.8f, 1.6f, 1.4f, 1.2f, 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0 };

    public void UpdateView()
    {
        ClearUI();
        for (int i = 0; i < speedArray.Length; i++)
        {
            _newStat.Speed = speedArray[i];
            _newStat.SetSaveKey();
            var result = PlayerPrefsX.GetFloatArray(_newStat._key);
            // Indexes 1 to 3 hold speed, right answers and all answers in SaveData's layout; an
            // empty array is skipped.
            if (result.Length!=0)
                    Instantiate(_itemViewPrefab, _parentAbacus).UpdateView(result[1], result[2], result[3]);
        }
        _newStat.Calculate = 1;

        for (int i = 0; i < speedArray.Length; i++)
        {
            _newStat.Speed = speedArray[i];
            _newStat.SetSaveKey();
            var result = PlayerPrefsX.GetFloatArray(_newStat._key);
            if (result.Length!=0)
                    Instantiate(_itemViewPrefab, _parentMind).UpdateView(result[1], result[2], result[3]);
        }
        _newStat.Calculate = 0;
    }




    internal void UpdateView(float rightAnswers, float allAnswers)
    {
        headerText.text = null;
        headerText.text = string.Format("{0} {1} {2}", rightAnswers, _unionText.text,allAnswers);
    }

    public void AddItem(bool eabacus, float speed, int rightAnswers, int allAnswers)
    {
        var parent =  eabacus? _parentAbacus : _parentMind;
        Instantiate(_itemViewPrefab, parent).UpdateView( speed,  rightAnswers,  allAnswers); 
    }

    /// <summary>
    /// Only the abacus and mind lists are cleared; the day parent is left as is.
    /// </summary>
    public void ClearUI()
    {
        foreach (Transform child in _parentAbacus)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in _parentMind)
        {
            Destroy(child.gameObject);
        }
    }

    public void UpdateDayView()
    {
        UpdateView( _newStat.RightAnswearsInDay, _newStat.AllAnswearsInDay);
    }
}
