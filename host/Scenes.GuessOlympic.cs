using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guess the number and the olympiad: their panels on the school canvas (guess-number screen, olympiad screen, its
/// ladder with the row prefab, the multiple-choice answer pad) and, in "Soroban", the GuessNumber runner and the
/// OlympicManager with its six OlympicSettings (Resources/OlympicSettings.json, by GameHelper.CalculateOlympicId).
/// </summary>
public static partial class Scenes
{
    static partial void DressGuessOlympicPanels(UIPrimeController prime)
    {
        UIGuessNumberPanel guess = prime.guessNumberPanel;
        var generic = Node("Generic", guess.transform);
        Set(guess, "genericPanel", generic.GetComponent<RectTransform>());
        Set(guess, "homeworkBtn", Button("Homework", generic.transform, "Homework"));
        Set(guess, "statBtn", Button("Statistics", generic.transform, "Statistics"));
        Button("Quit", generic.transform, "Quit");
        var game = Node("Game", guess.transform);
        Set(guess, "gamePanel", game.GetComponent<RectTransform>());
        TMP_InputField answer = TmpInput("Answer", game.transform);
        answer.characterLimit = 4;
        answer.onValueChanged.AddPersistentListener(guess, nameof(UIGuessNumberPanel.OnManualAnswerUpdate));
        Set(guess, "answerInput", answer);
        var timerBG = Add<Image>("TimerBG", guess.transform);
        Set(guess, "timerBGImage", timerBG);
        var timer = Add<Image>("Timer", timerBG.transform);
        timer.type = Image.Type.Filled;
        Set(guess, "timerImage", timer);

        // The answer pad's six choices carry their labels, which it fills; a tap hands the label to OnEnterNumber.
        // Started once, then hidden, as the other answer pads.
        UIOlympicInput pad = prime.olympicInputPanel;
        for (int i = 1; i <= 6; i++)
            Add<Button>("Choice" + i, pad.transform).gameObject.AddComponent<TextMeshProUGUI>();
        prime.gameObject.AddComponent<PadStarter>().pads = new Component[] { pad };

        UIOlympicPanel olympic = prime.olympicGenericPanel;
        Set(olympic, "numpadInput", pad);
        Set(olympic, "ladder", prime.olympicLadder);
        Set(olympic, "inGameCountText", Tmp("GamesLeft", olympic.transform));
        Button("Ladder", olympic.transform, "Ladder");

        UIOlympicLadder ladder = prime.olympicLadder;
        var rows = Add<VerticalLayoutGroup>("Rows", Add<ScrollRect>("Scroll", ladder.transform).transform);
        Set(ladder, "content", rows.GetComponent<RectTransform>());
        Button("Close", ladder.transform, "Close");
        Set(ladder, "ladderItemPrefab", Prefab(() =>
        {
            var item = Add<UILadderItem>("Row", null);
            var position = Tmp("Position", item.transform);
            Add<Image>("Badge", position.transform);
            Set(item, "playerNumber", position);
            Set(item, "playerName", Tmp("Name", item.transform));
            Set(item, "correctAnswers", Tmp("Correct", item.transform));
            Set(item, "playTime", Tmp("Time", item.transform));
            Set(item, "leaderBackground", Mark("Leader", item.transform, "leader"));
            Set(item, "currentUserBackground", Mark("You", item.transform, "you"));
            return item;
        }).gameObject);
    }

    /// <summary>A placeholder background picture, named in a label so that the printout shows it.</summary>
    static Image Mark(string name, Transform parent, string text)
    {
        var image = Add<Image>(name, parent);
        Tmp(name + "Mark", image.transform, text);
        return image;
    }

    static partial void SorobanGuessOlympic(Transform root)
    {
        Add<GuessNumber>("GuessNumberGame", root, false);
        var olympic = Add<OlympicManager>("Olympiad", root, false);
        Set(olympic, "settings", JsonConvert.DeserializeObject<OlympicSettings[]>(Resources.Load<TextAsset>("OlympicSettings").text));
    }
}
