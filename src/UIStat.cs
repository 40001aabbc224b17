/*
 * Holds statistics records and the per-date row that shows them: StatItem sorts newest first, and
 * UIStatDateItem shows a date with counts per game type and reports clicks to the stat panel.
 */
using System;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

public struct StatItem : IComparable<StatItem>
{
    /// <summary>
    /// Skipped by Json.NET, so the date is not part of the JSON.
    /// </summary>
    [JsonIgnore]
    public DateTime dateTime;

    public GameType gameType;
    public string theme;

    public Capacity capacity;
    public float speed;

    public int correctAnswers;
    public int incorrectAnswers;

    public int calculateId;

    public bool isCorrect;

    public int CompareTo(StatItem other)
    {
        // Reversed order: a later date sorts first.
        if (dateTime < other.dateTime)
        {
            return 1;
        }
        else if (dateTime > other.dateTime)
        {
            return -1;
        }

        return 0;
    }
}

[Serializable]
public class StatDateItem
{
    public GameType key;
    [SerializeField]
    public TextMeshProUGUI[] numbers;
}

public class UIStatDateItem : MonoBehaviour
{
    public TextMeshProUGUI date;
    [SerializeField]
    public StatDateItem[] byType;

    private DateTime dateTime;

    /// <summary>
    /// Every counter starts at 0; returns itself so creation and Init can be chained.
    /// </summary>
    public UIStatDateItem Init(DateTime dateTime)
    {
        this.dateTime = dateTime;

        date.text = dateTime.ToString("yyyy-MM-dd");

        for (int i = 0; i < byType.Length; i++)
        {
            for (int j = 0; j < byType[i].numbers.Length; j++)
            {
                byType[i].numbers[j].text = "0";
            }
        }

        return this;
    }

    public void UpdateByType(GameType type, params int[] values)
    {
        for (int i = 0; i < byType.Length; i++)
        {
            // Only the first entry with a matching key is updated, values in order; values must
            // not outnumber its texts, and an unknown type changes nothing.
            if (type == byType[i].key)
            {
                for (int j = 0; j < values.Length; j++)
                {
                    byType[i].numbers[j].text = values[j].ToString();
                }
                return;
            }
        }
    }

    public void OnClick()
    {
        // Opens the stat details for this row's date.
        Singleton<UIPrimeController>.I.sorobanStatPanel.OnDateClick(dateTime);
    }
}
