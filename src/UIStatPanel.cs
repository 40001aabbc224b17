/*
 * Shows the player's answer statistics in three views: a list of day rows, a right-versus-wrong
 * pie chart, and a single-day view. Init clears the list and the stored replies, then asks the
 * session for statistics of five game types. Every reply goes through CallbackProcess, which
 * stores it and does nothing more until all five types hold a slot. It then rebuilds the totals
 * and two day-keyed tables from the raw string fields, pushes today's counts to the day view and
 * redraws the list. Init is also rerun on each language change until OnClose unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIStatPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject itemDatePrefab;
    [SerializeField]
    private GameObject itemSingleDatePrefab;
    [SerializeField]
    private GameObject StatForDay;
    [SerializeField]
    private RectTransform pieChartButton;

    /// <summary>
    /// Indexed by a record's calculate id, and GuessNumber records always use index 2, so rows for
    /// them need at least three entries here.
    /// </summary>
    [SerializeField]
    private Sprite[] calculateImages;
    /// <summary>
    /// Index 0 is the wrong-answer sprite and index 1 the right-answer sprite.
    /// </summary>
    [SerializeField]
    private Sprite[] resultImages;

    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private ScrollRect userView;
    [SerializeField] private RectTransform content;

    [SerializeField] private UIPieChart pieChart;

    /// <summary>
    /// Sums over all types and all days, read by OnPieChart; they are reset and rebuilt only once
    /// all five replies are stored.
    /// </summary>
    private int _correctAnswers;
    private int _incorrectAnswers;

    /// <summary>
    /// Latest record array per game type, or null when a request returned no response; its key
    /// count signals that all five requests have answered, which is why Init clears it before
    /// requesting.
    /// </summary>
    private Dictionary<GameType, StatData[]> data = new Dictionary<GameType, StatData[]>();
    /// <summary>
    /// Local calendar day with zeroed time, then game type, then three score sums: slot 0 for
    /// calculate id 0, slot 1 for id 1, and slot 2 for any other id and for every GuessNumber
    /// score; the outer dictionary keeps days ascending.
    /// </summary>
    private SortedDictionary<DateTime, SortedDictionary<GameType, int[]>> byTypeAndDates = new SortedDictionary<DateTime, SortedDictionary<GameType, int[]>>();
    /// <summary>
    /// Same date-only keys mapped to the individual records; SetDayData reads it, so a lookup only
    /// matches when the date has no time of day.
    /// </summary>
    private SortedDictionary<DateTime, List<StatItem>> byDates = new SortedDictionary<DateTime, List<StatItem>>();
    public NewDataStat _newStat;
    /// <summary>
    /// Keeps Init from being added to the language event more than once, since Init runs on every
    /// opening and on each language change.
    /// </summary>
    private bool langChangeSubscribed = false;
    public UIDisplayData _uIDisplayData;
    public void Init()
    {
        if (!langChangeSubscribed)
        {
            // Because Init itself is the handler, a language change repeats the whole refresh,
            // including new statistics requests, so the header and rows are rebuilt in the new
            // language.
            Session.OnLanguageChange += Init;
            langChangeSubscribed = true;
        }

        userView.gameObject.SetActive(true);
        pieChart.gameObject.SetActive(false);
        StatForDay.SetActive(false);
        pieChartButton.gameObject.SetActive(true);

        UpdateHeader();

        // Clearing data before the requests means the count of five in CallbackProcess can only be
        // reached again by this round's replies.
        ClearList();
        data.Clear();

        // Each callback only tags its reply with a game type before handing it to CallbackProcess.
        Session.I.RequestStatistics(GameType.PlusMinus,     PlusMinusCallback);
        Session.I.RequestStatistics(GameType.Plus, PlusCallback);
        Session.I.RequestStatistics(GameType.Minus, MinusCallback);
        Session.I.RequestStatistics(GameType.Multiply, MultCallback);
        Session.I.RequestStatistics(GameType.GuessNumber, GuessNumberCallback);
    }

    public void UpdateHeader()
    {
        headerText.text = Session.I.GetLanguageString(headerText.gameObject.name);
    }

    public void OnDateClick(DateTime dt)
    {
        headerText.text = "< " + dt.ToString("yyyy-MM-dd");
        // dt must carry no time of day for SetDayData to find its records, because byDates keys
        // are date-only.
        SetDayData(dt);
    }

    /// <summary>
    /// Hands one day's right and wrong answers to the day counters the day view shows (none for a
    /// day without results).
    /// </summary>
    private void SetDayData(DateTime day)
    {
        // TryGetValue leaves items null for a day with no records, and the null-conditional sums
        // then give 0 and 0.
        byDates.TryGetValue(day, out List<StatItem> items);
        _newStat.GetData(items?.Sum(i => i.correctAnswers) ?? 0, items?.Sum(i => i.incorrectAnswers) ?? 0);
    }

    public void OnPieChart()
    {
        // The sum is taken as a float so the divisions below give fractions instead of integer
        // results; for example, 30 right and 10 wrong give parts of 0.75 and 0.25.
        float total = _correctAnswers + _incorrectAnswers;

        // With no answers recorded, the current view stays as it is, which also avoids dividing by
        // zero.
        if (total == 0f)
        {
            return;
        }

        userView.gameObject.SetActive(false);
        pieChart.gameObject.SetActive(true);
        pieChartButton.gameObject.SetActive(false);

        pieChart.ResetChart();
        pieChart.AddPart(_correctAnswers / total, Color.green);
        pieChart.AddPart(_incorrectAnswers / total, Color.red);
    }

    public void OnStatForDay()
    {
        userView.gameObject.SetActive(false);
        pieChart.gameObject.SetActive(false);
        pieChartButton.gameObject.SetActive(false);
        StatForDay.SetActive(true);
        _uIDisplayData.UpdateDayView();
    }

    public void OnClose()
    {
        // Unsubscribing only when the flag is set keeps the flag in step with the event, so a
        // later Init subscribes again exactly once.
        if (langChangeSubscribed)
        {
            Session.OnLanguageChange -= Init;
            langChangeSubscribed = false;
        }
        UIPrimeController.I.GoSorobanStatPanel(false);
    }

    /// <summary>
    /// Stores one type's reply and, once five types are stored, rebuilds everything from all stored
    /// replies rather than adding only the new one, so the order in which replies arrive does not
    /// change the result.
    /// </summary>
    private void CallbackProcess(GameType gameType, StatResponse statResponse)
    {
        // A null response still takes a slot, so a failed request counts toward the five and that
        // type simply contributes nothing.
        data[gameType] = statResponse != null ? statResponse.data : null;

        // While fewer than five types are stored, a reply only waits; a second reply for a type
        // already stored replaces the first without raising the count.
        if (data.Count < 5)
        {
            return;
        }

        // Totals and tables are reset because the loop below recounts every stored reply from
        // scratch.
        _correctAnswers = 0;
        _incorrectAnswers = 0;
        byTypeAndDates.Clear();
        byDates.Clear();

        foreach (var type in data.Keys)
        {
            StatData[] statData = data[type];
            if (statData != null)
            {
                foreach (var item in statData)
                {
                    // Each record is an array of strings whose positions differ by game type, so
                    // the three branches read them at different indices.
                    string[] fields = item.fields;

                    if (type == GameType.Multiply)
                    {
                        // Multiply layout: time at index 1, capacity 2, theme 3, speed 4, score 5,
                        // right flag 6, calculate id 7; if the time does not parse, the current
                        // time is used and the record lands on today.
                        DateTime dt = DateTime.Now;
                        // The time is milliseconds since the Unix epoch in UTC and is converted to
                        // local time, so the day key is the player's local day.
                        if (double.TryParse(fields[1], out double milliseconds))
                        {
                            var date = DateTime.UnixEpoch;
                            date = DateTime.SpecifyKind(date.AddMilliseconds(milliseconds), DateTimeKind.Utc);
                            dt = date.ToLocalTime();
                        }
                        // Dropping the time of day gives every record of the same local day one
                        // shared key.
                        DateTime dateTime = new DateTime(dt.Year, dt.Month, dt.Day);

                        if (!byTypeAndDates.ContainsKey(dateTime))
                        {
                            byTypeAndDates.Add(dateTime, new SortedDictionary<GameType, int[]>());
                        }
                        if (!byTypeAndDates[dateTime].ContainsKey(type))
                        {
                            byTypeAndDates[dateTime].Add(type, new int[3]);
                        }

                        // A failed TryParse yields 0, so an unparsable score adds nothing; the day
                        // buckets change only when both values parse, while the totals below still
                        // use the score.
                        bool isTotalPassScoreParse = int.TryParse(fields[5], out int totalpassScore);
                        bool isCalculateidParse = int.TryParse(fields[7], out int calculateid);

                        if (isTotalPassScoreParse && isCalculateidParse)
                        {
                            // For example, calculate id 1 with score 4 adds 4 to slot 1, and any
                            // id other than 0 or 1 goes to slot 2.
                            switch (calculateid)
                            {
                                case 0:
                                    byTypeAndDates[dateTime][type][0] += totalpassScore;
                                    break;
                                case 1:
                                    byTypeAndDates[dateTime][type][1] += totalpassScore;
                                    break;
                                default:
                                    byTypeAndDates[dateTime][type][2] += totalpassScore;
                                    break;
                            }
                        }

                        // A non-zero flag counts the whole score as right, and zero or an
                        // unparsable flag counts it all as wrong; for example, score 5 with flag 0
                        // adds 5 to the wrong total.
                        bool isCorrect = int.TryParse(fields[6], out int isCorrected) && isCorrected != 0;
                        _correctAnswers +=   isCorrect ? totalpassScore : 0;
                        _incorrectAnswers += isCorrect ? 0 : totalpassScore;

                        if (!byDates.ContainsKey(dateTime))
                        {
                            byDates.Add(dateTime, new List<StatItem>());
                        }

                        // Speed is read with en-US rules so a dot decimal separator parses the
                        // same under any device culture; an unparsable value gives 0.
                        float speed = float.TryParse(fields[4], NumberStyles.Float, new CultureInfo("en-US"), out var f) ? f : 0f;

                        // The record keeps the full local time rather than the day key; an
                        // unparsable capacity becomes capacity 0.
                        StatItem statItem = new StatItem
                        {
                            dateTime = dt,
                            gameType = type,
                            theme = fields[3],
                            capacity = (Capacity)(int.TryParse(fields[2], out int capacity) ? capacity : 0),
                            speed = speed,
                            correctAnswers =    isCorrect ? totalpassScore : 0,
                            incorrectAnswers =  isCorrect ? 0 : totalpassScore,
                            calculateId = calculateid,
                            isCorrect = isCorrect
                        };

                        byDates[dateTime].Add(statItem);
                    }
                    else if (type == GameType.GuessNumber)
                    {
                        // GuessNumber layout: time at index 0, theme 1, capacity 2, right count 3,
                        // wrong count 4, speed 5.
                        DateTime dt = DateTime.Now;
                        if (double.TryParse(fields[0], out double milliseconds))
                        {
                            var date = DateTime.UnixEpoch;
                            date = DateTime.SpecifyKind(date.AddMilliseconds(milliseconds), DateTimeKind.Utc); 
                            dt = date.ToLocalTime();  
                        }
                        DateTime dateTime = new DateTime(dt.Year, dt.Month, dt.Day);
                        
                        if (!byTypeAndDates.ContainsKey(dateTime))
                        {
                            byTypeAndDates.Add(dateTime, new SortedDictionary<GameType, int[]>());
                        }
                        if (!byTypeAndDates[dateTime].ContainsKey(type))
                        {
                            byTypeAndDates[dateTime].Add(type, new int[3]);
                        }

                        // Both right and wrong counts go into slot 2, so that slot holds their sum
                        // for this type; for example, 3 right and 2 wrong add 5.
                        if (int.TryParse(fields[3], out int passScore))
                        {
                            byTypeAndDates[dateTime][type][2] += passScore;
                            _correctAnswers += passScore;
                        }

                        if (int.TryParse(fields[4], out int failScore))
                        {
                            byTypeAndDates[dateTime][type][2] += failScore;
                            _incorrectAnswers += failScore;
                        }

                        if (!byDates.ContainsKey(dateTime))
                        {
                            byDates.Add(dateTime, new List<StatItem>());
                        }

                        float speed = float.TryParse(fields[5], NumberStyles.Float, new CultureInfo("en-US"), out var f) ? f : 0f;

                        // One record holds both counts, so calculateId is fixed at 2 and isCorrect
                        // at false; passScore and failScore are 0 when they do not parse.
                        StatItem statItem = new StatItem
                        {
                            dateTime = dt,
                            gameType = type,
                            theme = fields[1],
                            capacity = (Capacity)(int.TryParse(fields[2], out int capacity) ? capacity : 0),
                            speed = speed,
                            correctAnswers = passScore,
                            incorrectAnswers = failScore,
                            calculateId = 2,
                            isCorrect = false
                        };

                        byDates[dateTime].Add(statItem);
                    }
                    else
                    {
                        // Layout for the remaining types: time at index 1, theme 2, speed 3,
                        // capacity 4, score 5, right flag 6, calculate id 7.
                        DateTime dt = DateTime.Now;
                        if (double.TryParse(fields[1], out double milliseconds))
                        {
                            var date = DateTime.UnixEpoch;
                            date = DateTime.SpecifyKind(date.AddMilliseconds(milliseconds), DateTimeKind.Utc);
                            dt = date.ToLocalTime();
                        }
                        DateTime dateTime = new DateTime(dt.Year, dt.Month, dt.Day);

                        if (!byTypeAndDates.ContainsKey(dateTime))
                        {
                            byTypeAndDates.Add(dateTime, new SortedDictionary<GameType, int[]>());
                        }
                        if (!byTypeAndDates[dateTime].ContainsKey(type))
                        {
                            byTypeAndDates[dateTime].Add(type, new int[3]);
                        }

                        bool isTotalPassScoreParse = int.TryParse(fields[5], out int totalpassScore);
                        bool isCalculateidParse = int.TryParse(fields[7], out int calculateid);

                        if (isTotalPassScoreParse && isCalculateidParse)
                        {
                            switch (calculateid)
                            {
                                case 0:
                                    byTypeAndDates[dateTime][type][0] += totalpassScore;
                                    break;
                                case 1:
                                    byTypeAndDates[dateTime][type][1] += totalpassScore;
                                    break;
                                default:
                                    byTypeAndDates[dateTime][type][2] += totalpassScore;
                                    break;
                            }
                        }

                        if (!byDates.ContainsKey(dateTime))
                        {
                            byDates.Add(dateTime, new List<StatItem>());
                        }

                        bool isCorrect = int.TryParse(fields[6], out int isCorrected) ? isCorrected != 0 : false;
                        _correctAnswers += isCorrect ? totalpassScore : 0;
                        _incorrectAnswers += isCorrect ? 0 : totalpassScore;

                        // The invariant culture also reads a dot as the decimal separator,
                        // whatever the device culture.
                        float speed = float.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;

                        StatItem statItem = new StatItem
                        {
                            dateTime = dt,
                            gameType = type,
                            theme = fields[2],
                            capacity = (Capacity)(int.TryParse(fields[4], out int capacity) ? capacity : 0),
                            speed = speed,
                            correctAnswers = isCorrect ? totalpassScore : 0,
                            incorrectAnswers = isCorrect ? 0 : totalpassScore,
                            calculateId = calculateid,
                            isCorrect = isCorrect
                        };

                        byDates[dateTime].Add(statItem);
                    }
                }
            }
        }
        Debug.Log("За всё время: " + _correctAnswers);
        // Today's counts are pushed on every rebuild so the day view matches the new data;
        // DateTime.Today has no time of day, just like the keys.
        SetDayData(DateTime.Today);
        foreach (DateTime dateTime in byDates.Keys)
        {
            // Each day's records are sorted in place using StatItem's own ordering.
            byDates[dateTime].Sort();
        }

        // Days are visited oldest first, and AddDateItem puts each new row first, so the newest
        // day ends up at the top; the rows of an earlier pass go first.
        ClearList();
        foreach (DateTime dateTime in byTypeAndDates.Keys)
        {
            UIStatDateItem dateItem = AddDateItem(dateTime);

            SortedDictionary<GameType, int[]> items = byTypeAndDates[dateTime];
            int[] associatedStats;

            // The inner dictionary is sorted, so types are visited in enum order; TryGetValue
            // always succeeds here because the keys come from the same dictionary.
            foreach (var type in items.Keys)
            {
                if (items.TryGetValue(type, out associatedStats))
                {
                    dateItem.UpdateByType(type, associatedStats);
                }
            }
        }
    }

    private void PlusMinusCallback(StatResponse statResponse)
    {
        CallbackProcess(GameType.PlusMinus, statResponse);
    }

    private void PlusCallback (StatResponse statResponse)
    {
        CallbackProcess(GameType.Plus, statResponse);
    }

    private void MinusCallback(StatResponse statResponse)
    {
        CallbackProcess(GameType.Minus, statResponse);
    }

    private void MultCallback(StatResponse statResponse)
    {
        CallbackProcess(GameType.Multiply, statResponse);
    }

    private void GuessNumberCallback(StatResponse statResponse)
    {
        CallbackProcess(GameType.GuessNumber, statResponse);
    }

    private void ClearList()
    {
        pieChart.ResetChart();

        // GetComponentsInChildren also returns content itself and every nested descendant, hence
        // the skip below.
        RectTransform[] children = content.GetComponentsInChildren<RectTransform>();

        foreach (RectTransform child in children)
        {
            if (child == null || child == content)
            {
                continue;
            }
            // Rows are detached first because Destroy only takes effect at the end of the frame;
            // otherwise old rows would stay under content alongside rows added in the same frame.
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        // (0, 1) scrolls the view back to the top.
        userView.normalizedPosition = new Vector2(0f, 1f);
    }

    /// <summary>
    /// Builds one day row from the prefab and makes it the first child, so each later-added day
    /// appears above the earlier ones; the scale is reset because reparenting keeps world scale.
    /// </summary>
    private UIStatDateItem AddDateItem(DateTime dateTime)
    {
        GameObject item = Instantiate(itemDatePrefab);
        UIStatDateItem dateItem = item.GetComponent<UIStatDateItem>().Init(dateTime);
        item.transform.SetParent(content.transform);
        item.transform.localScale = Vector3.one;
        item.transform.SetAsFirstSibling();
        return dateItem;
    }

    /// <summary>
    /// Builds per-record rows appended at the end of the list: one row for arithmetic types, whose
    /// action count is right plus wrong, and up to two rows for GuessNumber, one for each non-zero
    /// count; any other type adds nothing.
    /// </summary>
    private void AddSingleDateItem(StatItem item)
    {
        if (item.gameType == GameType.PlusMinus || item.gameType == GameType.Plus || item.gameType == GameType.Minus || item.gameType == GameType.Multiply)
        {
            GameObject row = Instantiate(itemSingleDatePrefab);
            // The game name is looked up under the key "MiniGameName" followed by the enum's
            // integer value.
            row.GetComponent<UIStatSingleDateItem>().Init(item.dateTime.ToShortTimeString(), (int)item.capacity, Session.I.GetLanguageString("MiniGameName" + (int)item.gameType), item.speed, item.theme, item.correctAnswers + item.incorrectAnswers, calculateImages[item.calculateId], resultImages[item.isCorrect ? 1 : 0]);
            row.transform.SetParent(content.transform);
            row.transform.localScale = Vector3.one;
        }
        else if (item.gameType == GameType.GuessNumber)
        {
            if (item.correctAnswers > 0)
            {
                GameObject row = Instantiate(itemSingleDatePrefab);
                row.GetComponent<UIStatSingleDateItem>().Init(item.dateTime.ToShortTimeString(), (int)item.capacity, Session.I.GetLanguageString("MiniGameName" + (int)item.gameType), item.speed, item.theme, item.correctAnswers, calculateImages[item.calculateId], resultImages[1]);
                row.transform.SetParent(content.transform);
                row.transform.localScale = Vector3.one;
            }
            if (item.incorrectAnswers > 0)
            {
                GameObject row = Instantiate(itemSingleDatePrefab);
                row.GetComponent<UIStatSingleDateItem>().Init(item.dateTime.ToShortTimeString(), (int)item.capacity, Session.I.GetLanguageString("MiniGameName" + (int)item.gameType), item.speed, item.theme, item.incorrectAnswers, calculateImages[item.calculateId], resultImages[0]);
                row.transform.SetParent(content.transform);
                row.transform.localScale = Vector3.one;
            }
        }
    }
}
