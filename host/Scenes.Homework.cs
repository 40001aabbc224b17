using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The homework parts. On the school canvas: the homework panel (the manual view and the auto view, each with its
/// next-set panel and cancel button; the auto view's finished message holds the "another cycle" button; the submit
/// button) and the countdown panel. In "Soroban": the homework controller joined to them, and the table whose sushi
/// rolls count the homework parts.
/// </summary>
public static partial class Scenes
{
    static partial void DressHomeworkPanels(UIPrimeController prime)
    {
        Transform panel = prime.homeworkPanel;
        var manual = Add<UIHomework>("Manual", panel);
        Set(manual, "headerText", Tmp("Header", Node("HeaderBox", manual.transform).transform));
        Set(manual, "gamePanel", NextSet(manual.transform));
        Set(manual, "cancelButton", Hidden(Button("Cancel", manual.transform, "Cancel")));

        var auto = Add<UIAutoHomework>("Auto", panel);
        auto.cyclesTxt = Tmp("Cycles", Node("CyclesBox", auto.transform).transform);
        Set(auto, "setPanel", NextSet(auto.transform));
        Set(auto, "cancelButton", Hidden(Button("Cancel", auto.transform, "Cancel")));
        auto.finishedMessage = Hidden(Tmp("Finished", auto.transform));
        Button("AnotherCycle", auto.finishedMessage.transform, "Another cycle");

        Button("Submit", panel, "Start");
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
        RectTransform panel = UIPrimeController.I.homeworkPanel;
        var homework = root.GetComponentInChildren<HomeworkController>(true);
        Set(homework, "manualHomeworkPanel", panel.GetComponentInChildren<UIHomework>(true));
        homework.autoHomeworkPanel = panel.GetComponentInChildren<UIAutoHomework>(true);
        homework.submitButton = panel.Find("Submit").GetComponent<Button>();
        var calculate = new Sprite[3];
        for (int i = 0; i < calculate.Length; i++)
        {
            calculate[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2);
            calculate[i].name = "Calculate" + i;
        }
        Set(homework, "calculateTypes", calculate);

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
