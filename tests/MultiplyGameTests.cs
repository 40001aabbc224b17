using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The multiplication games on a stand-in panel, with the teacher, the sounds and the session they call.
/// </summary>
public class MultiplyGameTests : GameTest
{
    /// <summary>The panel side of a game: records what the game asks of it.</summary>
    class Host : Replay, IReusable, ICallback
    {
        public bool replay = true;
        public readonly List<string> calls = new List<string>();
        public override bool IsReplay => replay;
        public override void OnAcceptReplay() { calls.Add("retry"); base.OnAcceptReplay(); }
        protected override void DeactivateReplay() => replay = false;
        public void Preset(params object[] args) { }
        public void Reuse() { }
        public void NextGame() => calls.Add("next");
        public void Finish(Vector2 gameStat) => calls.Add("finish");
        public void Notify(bool isOk, CallbackAction action) { }
    }

    readonly string resources = Resources.Folder;
    readonly Host host;
    readonly ActiveCallbacks callbacks = new ActiveCallbacks();
    readonly TMP_InputField answer;
    readonly RectTransform anotherTryPanel;

    public MultiplyGameTests()
    {
        // Blank sounds for the teacher's reactions.
        Resources.Folder = Path.Combine(DataDir, "Resources");
        Directory.CreateDirectory(Path.Combine(Resources.Folder, "Audio"));
        foreach (var name in new[] { "right", "wrong", "SorobanDance" })
            File.WriteAllBytes(Path.Combine(Resources.Folder, "Audio", name + ".wav"), Wav());

        var session = new GameObject("Session").AddComponent<Session>();
        var assets = session.gameObject.AddComponent<AssetLoader>();
        assets.useDefaultBundles = true;
        Set(session, "assetLoader", assets);
        Set(session, "winStreakNumber", 5);
        Set(session, "homeworkIds", new string[11]);
        typeof(Session).GetProperty("AnimationLengths").SetValue(session, new Dictionary<string, float> { { "Happy0", 1 }, { "Angry0", 1 } });
        Session.IsNewApi = true;

        new GameObject("Skip").AddComponent<UISkipAnimation>();
        new GameObject("Audio", typeof(AudioSource)).AddComponent<AudioController>();
        Engine.Send(AudioController.I, "Start");
        new GameObject("Table").AddComponent<TableManager>();
        var teacher = new GameObject("Teacher", typeof(Animator)).AddComponent<SorobanAnimator>();
        var staff = new GameObject("Staff").AddComponent<StaffController>();
        Set(staff, "staffObject", new GameObject("Stick").transform);
        Set(teacher, "staff", staff);
        Set(teacher, "sticks", new GameObject("Sticks"));
        Set(teacher, "roll", new GameObject("Roll"));
        Engine.Send(teacher, "Start");

        host = new GameObject("Panel").AddComponent<Host>();
        answer = new GameObject("Answer").AddComponent<TMP_InputField>();
        answer.textComponent = answer.gameObject.AddComponent<TextMeshProUGUI>();
        anotherTryPanel = new GameObject("AnotherTry").AddComponent<RectTransform>();
        anotherTryPanel.gameObject.SetActive(false);
    }

    public override void Dispose()
    {
        Session.IsNewApi = false;
        Resources.Folder = resources;
        base.Dispose();
    }

    static void Set(object target, string field, object value)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        var type = target.GetType();
        while (type.GetField(field, all) == null)
            type = type.BaseType;
        type.GetField(field, all).SetValue(target, value);
    }

    static byte[] Wav()
    {
        var data = new MemoryStream();
        var w = new BinaryWriter(data);
        w.Write("RIFF"u8.ToArray()); w.Write(236); w.Write("WAVEfmt "u8.ToArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8.ToArray()); w.Write(200); w.Write(new byte[200]);
        return data.ToArray();
    }

    /// <summary>The game on the task 12 x 3, answered with the given text.</summary>
    T Answer<T>(T game, string typed) where T : MultiplyGame
    {
        var abacus = new GameObject("Abacus").AddComponent<AbacusController>();
        abacus.abacusColumns = new AbacusColumn[0];
        var repeatText = new GameObject("R").AddComponent<TextMeshProUGUI>();
        game.Init(host, new GameObject("Settings").AddComponent<GameSettings>(), callbacks,
            new SequenceMultiplyResponse { abacus = 12, factor = 3 }, abacus, null, repeatText, answer, "BlinkR", anotherTryPanel);
        answer.text = typed;
        game.ConfirmAnswer(7);
        return game;
    }

    [Fact]
    public void RightProductIsSavedAndCountedUntilTheLastGame()
    {
        var game = Answer(new MultiplyStandardGame(), "36");
        int count = 2;

        Assert.Equal(Color.green, answer.textComponent.color);
        Assert.True(callbacks.Finish(CallbackAction.DataSave));
        Assert.True(callbacks.Finish(CallbackAction.Animation));
        Assert.False(game.RestConfirmAnswer(ref count));
        Assert.True(game.RestConfirmAnswer(ref count));
        Assert.Equal(0, count);
        Assert.Equal(new[] { "next", "finish" }, host.calls);
    }

    [Fact]
    public void WrongProductIsTriedOnceMoreThenCounted()
    {
        var game = Answer(new MultiplyStandardGame(), "35");
        int count = 1;

        Assert.Equal(Color.red, answer.textComponent.color);
        Assert.False(callbacks.Finish(CallbackAction.DataSave));
        Assert.False(game.RestConfirmAnswer(ref count));
        Assert.Equal(1, count);
        Answer(game, "x");
        Assert.True(game.RestConfirmAnswer(ref count));
        Assert.Equal(new[] { "retry", "finish" }, host.calls);
    }

    [Fact]
    public void AutoHomeworkHoldsAFirstWrongProductOnTheAnotherTryPanel()
    {
        Answer(new MultiplyAutoHomeworkGame(), "35");

        Assert.True(anotherTryPanel.gameObject.activeSelf);
        Assert.True(callbacks.Finish(CallbackAction.SubmitWait));
        Assert.False(callbacks.Finish(CallbackAction.DataSave));
    }
}
