/*
 * Shows an olympiad ladder: Init shows the panel and, when the current starter is an
 * OlympicManager, clears old rows and requests stats for its id, and the callback adds one prefab
 * row per entry under content, leader first.
 */
using UnityEngine;

public class UIOlympicLadder : MonoBehaviour
{
    [SerializeField]
    private GameObject ladderItemPrefab;
    [SerializeField]
    private RectTransform content;

    public void Init()
    {
        gameObject.SetActive(true);
        IGameStarter starter = Singleton<DisplayController>.I.ManualStarter.Starter;
        // Exact type comparison, so a subclass of OlympicManager also returns early, leaving
        // earlier rows in place.
        if (starter.GetType() != typeof(OlympicManager)) return;

        ClearList();
        int olympId = ((OlympicManager)starter).OlympicId;
        Singleton<Session>.I.RequestOlympicStat(OnStatRecieved, olympId);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    private void OnStatRecieved(OlympicStatisticsRequest olympicStats)
    {
        // The leader row appears only when it has a user with a non-empty name.
        if (olympicStats.leader_last_day.user != null && !string.IsNullOrEmpty(olympicStats.leader_last_day.user.name))
        {
            AddItem(olympicStats.leader_last_day, true);
        }

        if (olympicStats.students == null) return;

        for (int i = 0; i < olympicStats.students.Length; i++)
        {
            AddItem(olympicStats.students[i], false);
        }
    }

    private void AddItem(OlympicRowData rowData, bool isLeader)
    {
        GameObject go = Instantiate(ladderItemPrefab);
        go.GetComponent<UILadderItem>().Init(rowData, isLeader);

        // SetParent keeps world position by default, which can change the local scale, hence the
        // reset below.
        go.transform.SetParent(content.transform);
        go.transform.localScale = Vector3.one;
        go.transform.SetAsLastSibling();
    }

    private void ClearList()
    {
        // The result includes content itself and all nested descendants, so content is skipped
        // below; detaching first removes each row from the hierarchy right away, since Destroy
        // takes effect only at frame end.
        var children = content.GetComponentsInChildren<RectTransform>();
        foreach (var child in children)
        {
            if (child == null) continue;
            if (child == content) continue;

            child.SetParent(null);

            Destroy(child.gameObject);
        }
    }
}
