/*
 * Shows sushi rolls, sticks and a bowl on the table and tracks how many rolls remain. Session
 * events reset the roll count, add one roll for manual homework, or report how many rolls the auto
 * homework timer leaves. CheckSushiEatingEvent compares that report with the shown count and
 * queues an eating animation on SorobanAnimator.
 */
using UnityEngine;

public class TableManager : Singleton<TableManager> {
    public Transform sticks, bowl;
    public Transform[] rolls;
    public GameObject[] objectsToHide;

    public Vector3 IKSushiPosition {
        get {
            if (numberOfRolls > 0) {
                // numberOfRolls may exceed the slots: 7 rolls with 5 slots aims at index 4, the
                // last visible roll.
                int last = Mathf.Min(numberOfRolls, rolls.Length) - 1;
                return rolls[last].GetChild(0).position - rolls[last].right * .1f;
            } else {
                return Vector3.zero;
            }
        }
    }
    public Vector3 SticksPosition { get; private set; }
    public Vector3 BowlPosition { get; private set; }

    private int numberOfRolls;

    //  Control variables for auto homework
    private bool initiateEating;
    private int sushiLeft;

    private void Start () {
        SticksPosition = sticks.position;
        BowlPosition = bowl.position;
        // OnEnable runs before Start, so a count set by an earlier event is redrawn here.
        InitSushiList (numberOfRolls);
    }

    private void OnEnable() {
        Session.OnHomeworkMapRecieved += InitSushiList;
        Session.OnHomeworkTimerPartUpdated += AutoHWPatTimeUpdate;
        Session.OnManualHomeworkPartRecieved += AddOneSushi;
    }
    private void OnDisable () {
        Session.OnHomeworkMapRecieved -= InitSushiList;
        Session.OnHomeworkTimerPartUpdated -= AutoHWPatTimeUpdate;
        Session.OnManualHomeworkPartRecieved -= AddOneSushi;
    }

    public void AddOneSushi () {
        InitSushiList (numberOfRolls + 1);
    }
    public void DecrementSushiList () {
        InitSushiList (numberOfRolls - 1);
    }
    public void Clear () {
        InitSushiList (0);
    }

    public void ShowSticks () {
        sticks.gameObject.SetActive(true);
    }
    public void HideSticks () {
        sticks.gameObject.SetActive(false);
    }

    public bool CheckSushiEatingEvent (ICallback callback = null) {
        // Eating begins only after the timer event has arrived; with 5 rolls and 3 left, one
        // eating animation is queued.
        if (!initiateEating || numberOfRolls - sushiLeft <= 0)
            return false;

        Singleton<SorobanAnimator>.I.EatSushi(callback);
        // The count drops straight to sushiLeft without redrawing; the visible rolls change when
        // TakeRoll calls DecrementSushiList.
        numberOfRolls = sushiLeft;
        return true;
    }

    private void InitSushiList(int amount) {
        numberOfRolls = amount;
        HideAllRolls();
        ToggleStaticObjects(true);

        // Only the first numberOfRolls slots are shown, and a zero or negative count leaves all
        // hidden.
        for (int i = 0; i < numberOfRolls && i < rolls.Length; i++) {
            rolls[i].GetChild(0).GetComponent<Renderer>().enabled = true;
        }
    }
    private void AutoHWPatTimeUpdate(int sushiLeft) {
        initiateEating = true;
        this.sushiLeft = sushiLeft;
    }
    private void HideAllRolls() {
        for (int i = 0; i < rolls.Length; i++)
            rolls [i].GetChild (0).GetComponent<Renderer> ().enabled = false;
    }
    private void ToggleStaticObjects(bool isOn) {
        bowl.gameObject.SetActive (isOn);
        for (int i = 0; i < objectsToHide.Length; i++)
            objectsToHide[i].SetActive(isOn);
    }
}
