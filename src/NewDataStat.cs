/*
 * Tracks a player's answer counts per game and per day, and builds PlayerPrefs keys from the date,
 * user name, calculate mode, game type, digits and speed. When the stored date differs from today,
 * Awake deletes every key listed under "AllKeys", and only then does Start record today's date.
 * SetSaveKey builds the keys, can add them to _listKeys (which SaveKeys writes back to "AllKeys"),
 * and can call CheckKey, which reloads data through _loadData when the game key has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewDataStat : MonoBehaviour
{
    public string _dayToday;
    public string _dayTemp;

    private string _name;
    private int _calculate;
    private int _gameType;
    private int _digits;
    private float _speed;
    [NonSerialized] public float _rightAnswersinGame = 0;
    [NonSerialized] public float _allAnswersinGame = 0;
    private float _rightAnswersinDay = 0;
    private float _allAnswersinDay = 0;
    public string _key;
    private string _keyTemp;
    private string _keyForSaves;

    public string UserName { get => _name; set => _name = value; }
    public int Calculate { get => _calculate; set => _calculate = value; }
    public int GameType { get => _gameType; set => _gameType = value; }
    public int Digits { get => _digits; set => _digits = value; }
    public float Speed { get => _speed; set => _speed = value; }
    public float RightAnswearsInDay { get => _rightAnswersinDay; set => _rightAnswersinDay = value; }
    public float AllAnswearsInDay { get => _allAnswersinDay; set => _allAnswersinDay = value; }

    [NonSerialized] public string _keyForDay;
    public List<string> _listKeys;
    public LoadData _loadData;
    public SaveData _saveData;
    public Session _session;

    void Awake()
    {
        _dayToday = DateTime.Today.ToShortDateString();
        _dayTemp = PlayerPrefs.GetString("AnotherDay");
        if (_dayToday != _dayTemp)
        {
            foreach(string key in PlayerPrefsX.GetStringArray("AllKeys"))
            {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.DeleteKey("AllKeys");
            Debug.Log("Чистенько");
        }
    }

    /// <summary>
    /// Start runs after Awake, so today's date is stored only after Awake has compared it with the
    /// old one.
    /// </summary>
    void Start() => PlayerPrefs.SetString("AnotherDay",DateTime.Today.ToShortDateString());

    public void ClearData()
    {
        Digits = 0; Speed = 0;
    }

    private bool _firstHW = true;
    public void SetSaveKey(bool checkKey = false, bool checkSaves = false)
    {
        // With name "Ann", calculate 1, gameType 2, digits 3 and speed 2, the key is today's date
        // followed by "_Ann_1_2_3_2".
        _key = DateTime.Today.ToShortDateString() + "_" + _name + "_" + _calculate + "_" + _gameType + "_" + _digits + "_" + _speed;
        // The day key leaves out game type, digits and speed, so every game with the same
        // calculate mode shares it.
        _keyForDay = DateTime.Today.ToShortDateString() + "_" + _name + "_" + _calculate;
        
        if(checkSaves)
            CheckSaves();

        if(checkKey) //проверка сохранения данных в день 
            CheckKey();

        // CheckKey compares against _keyTemp before it is overwritten here, and _firstHW stops the
        // first call from counting as a game change.
        _keyTemp = _key;
        _firstHW = false;
    }

    public void GetData(string userName, int calculate, int gameType, int digits, float speed)
    {
        UserName = userName;
        Calculate = calculate;
        GameType = gameType;
        Digits = digits;
        Speed = speed;
    }

    public void GetData(float speed) => Speed = speed;
    public void GetData(int digits) => Digits = digits;
    public void GetData(int correctAnswers, int incorrectAnswers)
    {
        // This replaces the day totals rather than adding to them: 7 correct and 3 incorrect give
        // 7 right out of 10.
        _rightAnswersinDay = correctAnswers; _allAnswersinDay = correctAnswers + incorrectAnswers;
    }

    public void CheckKey()
    {
        if (_key != _keyTemp && !_firstHW)
        {
            Debug.Log("Сменил игру");
            _loadData.LoadInfo();
            // The game counters are reset only when nothing was loaded.
            if (_loadData._listInGameFloat.Count != 0) Debug.Log("Загруженные данные не равны 0");
            else { _rightAnswersinGame = 0; _allAnswersinGame = 0; }
        }
    }

    public void SetOnlySaveKey(int calculate)
    {
        _keyForDay = DateTime.Today.ToShortDateString() + "_" + _name + "_" + calculate;
    }

    public void IncrementResult(bool isCorrect)
    {
        if (isCorrect)
        {
            // Every answer adds to both "all" totals, and a correct one also adds to both "right"
            // totals.
            _rightAnswersinDay++; _allAnswersinDay++; _rightAnswersinGame++; _allAnswersinGame++;
        }
        else
        { _allAnswersinDay++; _allAnswersinGame++; }
    }

    /// <summary>
    /// Only keys stored in _listKeys here are deleted by Awake on a later day.
    /// </summary>
    public void SaveKeys() => PlayerPrefsX.SetStringArray("AllKeys", _listKeys.ToArray());
    private void CheckSaves()
    {
        // The Contains checks keep the same key from being listed twice.
        if (!_listKeys.Contains(_key)) _listKeys.Add(_key);
        if (!_listKeys.Contains(_keyForDay)) _listKeys.Add(_keyForDay);
    }
}
