using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene builders: Unity's scenes are not files here, so each builder creates the objects and the project's
/// components a scene holds, as the code implies, and joins their serialized fields. This part holds the small
/// kit the builders share; each scene has its own file.
/// </summary>
public static partial class Scenes
{
    /// <summary>Registers every scene builder (build indices in this order) and loads "start", as the player does.</summary>
    public static void Start()
    {
        SceneManager.Register("start", BuildStart);
        SceneManager.Register("Soroban", () => BuildSoroban());
        SceneManager.Register("SorobanSchool", () => BuildSorobanSchool());
        SceneManager.Register("Map", () => BuildMap());
        SceneManager.Register("AR", () => BuildAR());
        RegisterLevels();
        SceneManager.LoadScene("start");
        Engine.Run(0.5f);
    }

    // Each part of the host fills in its own area of the scenes, in a file of its own (Scenes.<Area>.cs).

    /// <summary>"Soroban" (build index 1): the school app's 3-D game selection; calls the Soroban* hooks below.</summary>
    static partial void BuildSoroban();
    static partial void BuildSorobanSchool();
    static partial void BuildMap();
    static partial void BuildAR();

    /// <summary>The world's level scenes, named by the levels data.</summary>
    static partial void RegisterLevels();

    // The school app's panels (persistent canvas of UIPrimeController, built once in "start"), by area.
    static partial void DressSelectionPanels(UIPrimeController prime);
    static partial void DressGamePanels(UIPrimeController prime);
    static partial void DressGuessOlympicPanels(UIPrimeController prime);
    static partial void DressHomeworkPanels(UIPrimeController prime);
    static partial void DressStatsSettingsPanels(UIPrimeController prime);
    static partial void DressSchoolMapArPanels(UIPrimeController prime);

    // The start scene's UIPanelManager canvas, rebuilt on every load of "start", by area.
    static partial void DressWorldPanels(Transform canvas);
    static partial void DressGalleryPanels(Transform canvas);

    // The Soroban scene's objects, by area (root: the scene's root object, holding the selection's core).
    static partial void SorobanGames(Transform root);
    static partial void SorobanGuessOlympic(Transform root);
    static partial void SorobanHomework(Transform root);
    static partial void SorobanStatsSettings(Transform root);
    static partial void SorobanSchoolMapAr(Transform root);

    /// <summary>An object under a parent (UI objects get a RectTransform).</summary>
    public static GameObject Node(string name, Transform parent = null, bool ui = true)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An object under a parent carrying a component of T, returned.</summary>
    public static T Add<T>(string name, Transform parent = null, bool ui = true) where T : Component =>
        Node(name, parent, ui).AddComponent<T>();

    /// <summary>An inactive object: Awake waits until it is first shown, as for a panel saved inactive.</summary>
    public static T Hidden<T>(T component) where T : Component
    {
        component.gameObject.SetActive(false);
        return component;
    }

    public static Canvas Canvas(string name, Transform parent = null) => Add<Canvas>(name, parent);

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, string label = null)
    {
        var b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        if (label != null)
            Tmp("Text", b.transform, label);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn = false, ToggleGroup group = null)
    {
        var t = Add<Toggle>(name, parent);
        t.group = group;
        t.isOn = isOn;
        return t;
    }

    public static TMP_InputField TmpInput(string name, Transform parent)
    {
        var f = Add<TMP_InputField>(name, parent);
        f.textComponent = Tmp("Text", f.transform);
        f.placeholder = Tmp("Placeholder", f.transform);
        return f;
    }

    public static InputField Input(string name, Transform parent)
    {
        var f = Add<InputField>(name, parent);
        f.textComponent = Label("Text", f.transform);
        f.placeholder = Label("Placeholder", f.transform);
        return f;
    }

    /// <summary>A prefab: built outside every scene, instantiated by the game.</summary>
    public static T Prefab<T>(Func<T> build) where T : Component
    {
        T made = default;
        Engine.Asset(() => (made = build()).gameObject);
        return made;
    }
}
