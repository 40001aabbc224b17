using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The homework parts. In "Soroban", the homework controller's boards, kept with it (it shows and hides them itself,
/// the selection shows and hides the controller, and the end of an auto cycle only turns the camera back to them):
/// the manual view and the auto view, each with its next-set panel and cancel button (the auto view's finished
/// message holds the "another cycle" button), and the submit button; the calculate-type icons (the game panel's);
/// the table whose sushi rolls count the homework parts. On the school canvas, the countdown panel.
/// </summary>
public static partial class Scenes
{
    static partial void DressHomeworkPanels(UIPrimeController prime)
    {
        prime.timerPanel.timerLabel = Tmp("Time", prime.timerPanel.transform);
    }

    /// <summary>A next-set panel: header, calculate icon and level badge, ten fields, each in a box it shows.</summary>
    static UINextSetPanel NextSet(Transform parent)
    {
        var set = Add<UINextSetPanel>("NextSet", parent);
        set.header = Tmp("Header", set.transform);
        set.calculate = Add<Image>("Calculate", Node("CalculateBox", set.transform).transform);
        set.gameLevel = Tmp("Level", Node("LevelBox", set.transform).transform);
        set.fields = new TextMeshProUGUI[10];
        for (int i = 0; i < set.fields.Length; i++)
            set.fields[i] = Tmp("Text", Node("Field" + i, set.transform).transform);
        return set;
    }

    static partial void SorobanHomework(Transform root)
    {
        var homework = root.GetComponentInChildren<HomeworkController>(true);
        Transform boards = Canvas("HomeworkBoards", homework.transform).transform;
        var manual = Add<UIHomework>("Manual", boards);
        Set(manual, "headerText", Tmp("Header", Node("HeaderBox", manual.transform).transform));
        Set(manual, "gamePanel", NextSet(manual.transform));
        Set(manual, "cancelButton", Hidden(Button("Cancel", manual.transform, "Cancel")));
        Set(homework, "manualHomeworkPanel", manual);

        var auto = Add<UIAutoHomework>("Auto", boards);
        auto.cyclesTxt = Tmp("Cycles", Node("CyclesBox", auto.transform).transform);
        Set(auto, "setPanel", NextSet(auto.transform));
        Set(auto, "cancelButton", Hidden(Button("Cancel", auto.transform, "Cancel")));
        auto.finishedMessage = Hidden(Tmp("Finished", auto.transform));
        Button("AnotherCycle", auto.finishedMessage.transform, "Another cycle");
        homework.autoHomeworkPanel = auto;
        homework.submitButton = Button("Submit", boards, "Start");

        Set(homework, "calculateTypes", UIPrimeController.I.sorobanGamePanel.CalculateTypes);

        var table = Add<TableManager>("Table", root, false);
        table.sticks = Node("Sticks", table.transform, false).transform;
        table.bowl = Node("Bowl", table.transform, false).transform;
        table.rolls = new Transform[10];
        for (int i = 0; i < table.rolls.Length; i++)
        {
            table.rolls[i] = Node("Roll" + i, table.transform, false).transform;
            Add<MeshRenderer>("Sushi", table.rolls[i], false);
        }
        table.objectsToHide = new GameObject[0];
    }
}
