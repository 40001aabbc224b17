/*
 * Toggle handlers store the pressed value and parse it into NewDataStat's GameType or Digits. They
 * then rebuild the save key so later loads and saves use the new combination.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIChooseButton : MonoBehaviour
{
    public NewDataStat _newStat;

    public Toggle[] _togglesTypeGame;
    public string _pressedTypeGameToggle;

    public Toggle[] _togglesDigit;
    public string _pressedDigitToggle;

    // Update is called once per frame
    void Update()
    {
      
    }
      

    public void PressedTypeGameToggle(string _pressedToggle)
    {
        _pressedTypeGameToggle = _pressedToggle;
        
        // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for null.
        _newStat.GameType = Convert.ToInt32(_pressedToggle);
        _newStat.SetSaveKey();
    }

    public void PressedDigitToggle(string _pressedToggle)
    {
        _pressedDigitToggle = _pressedToggle;       
        _newStat.Digits = Convert.ToInt32(_pressedToggle);
        _newStat.SetSaveKey();
    }
}
