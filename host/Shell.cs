/*
 * Turns typed command lines into button calls, field edits, key presses, taps, pointer placement,
 * messages and time steps on the scene's active objects, and prints the resulting screen and log
 * lines to a writer. Run splits a line, dispatches on its first word and then runs 0.2 seconds of
 * frames, so effects the command started take place before the next line is read. Objects are
 * found by name among the active ones, and a "#n" suffix picks the n-th of several with that name.
 * The static pointer position and the two PointerHits lists outlive a single command, so a `point`
 * shapes what later presses and clicks see. Log messages raised through Engine.Logged are echoed
 * until Dispose unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands that stand in for touch, mouse and keyboard, and the printout of what the screen shows. After
/// each command the frame loop runs a little, so that what it started shows.
/// </summary>
public class Shell : IDisposable
{
    /// <summary>
    /// Every printout and echoed log line goes here; Dispose only unhooks the log handler and
    /// leaves the writer open.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// Kept in a field so Dispose can remove this same delegate; a new lambda written in Dispose
    /// would not be equal to it, and the handler would stay attached.
    /// </summary>
    readonly Action<LogType, string> print;

    public Shell(TextWriter output)
    {
        this.output = output;
        // Plain logs are prefixed "log: " and other types get their lower-cased name, e.g. a
        // warning "x" prints "warning: x".
        print = (type, message) => output.WriteLine((type == LogType.Log ? "log: " : type.ToString().ToLowerInvariant() + ": ") + message);
        Engine.Logged += print;
    }

    public void Dispose() => Engine.Logged -= print;

    /// <summary>
    /// Printed by the `help` command; this text is the only description of the syntax, so it must
    /// match the cases in Run.
    /// </summary>
    public const string Help = @"commands:
  press [Object:]Type.Method [args]   invoke the handler a button would call, on an active component
  set Object text...                   type into the input field on Object
  toggle Object [on|off]               switch the toggle on Object
  slide Object value                   move the slider on Object
  pick Object index                    choose an option of the dropdown on Object
  key KeyCode                          press a key (Return, KeypadEnter, E)
  click Object                         tap a 3-D object or a UI element (a button fires its click listeners, a
                                       touch area its pointer-down and -up handlers); pointed objects lie behind it
  point [Object...]                    put objects under the pointer (UI and physics, front first) for the commands
                                       that follow (a drag's presses, a tap on a touch area); the pointer goes where
                                       the first shows on its camera, and each press's x,y moves it; alone it clears
  mouse Object Message                 send a mouse message (OnMouseDown, OnMouseOver, OnMouseExit)
  trigger Object Other                 Other enters the trigger on Object
  button Name                          press an on-screen button (Menu, Debug, Map, Fire1, Potion)
  wait seconds                         let time pass
  show Object Type.member[.member]     print a field or property of a component on Object (3-D state, sounds)
  screen                               print what the screen shows
  quit
Object#2 is the second active object of that name (clones share one).";

    /// <summary>Runs one command line; false when it asks to quit.</summary>
    public bool Run(string line)
    {
        // Splitting drops empty entries, so several spaces between words count as one; words[0] is
        // the command.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # count as comments and return true, so a script
        // keeps running.
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        // rest keeps the inner spacing after the command word; `set` takes its text from it, so
        // "set Name  a  b" types "a  b" with both spaces.
        string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
        // A missing word (words[1] out of range), a bad number or an unknown name throws inside
        // this block and is reported instead of ending the shell.
        try
        {
            switch (words[0])
            {
                case "press": Press(words.Skip(1).ToArray()); break;
                case "set": SetText(Find(words[1]), rest.Substring(words[1].Length).Trim()); break;
                // With no third word the toggle switches on; any third word other than "on", such
                // as "off", switches it off.
                case "toggle": Get<Toggle>(words[1]).isOn = words.Length < 3 || words[2] == "on"; break;
                // The invariant culture makes "0.5" parse the same whatever the machine's locale.
                case "slide": Get<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture); break;
                case "pick": Get<Dropdown>(words[1]).value = int.Parse(words[2]); break;
                // Enum.Parse is case-sensitive here, so the KeyCode name must be typed exactly,
                // e.g. Return.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
                case "click": Click(Find(words[1])); break;
                // `point` with no objects passes an empty list, which empties both hit lists and
                // leaves the pointer position unchanged.
                case "point": Aim(words.Skip(1).Select(Find).ToList()); break;
                case "mouse": Send(Find(words[1]), words[2]); break;
                // Object's components get OnTriggerEnter with Other's collider as the argument.
                case "trigger": Send(Find(words[1]), "OnTriggerEnter", Find(words[2]).GetComponent<Collider>()); break;
                case "button": SimpleInput.PressButton(words[1]); break;
                // wait, screen, show and help return before the 0.2-second step at the end, so
                // `wait 1` advances exactly one second.
                case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return true;
                case "screen": output.Write(Screen()); return true;
                // `show` uses FindAny, so it can read an object inside an inactive panel, which
                // the other commands cannot reach.
                case "show": output.WriteLine(words[1] + " " + words[2] + " = " + Show(FindAny(words[1]), words[2])); return true;
                case "help": output.WriteLine(Help); return true;
                case "quit": return false;
                default: output.WriteLine("unknown command: " + words[0]); return true;
            }
        }
        catch (TargetInvocationException e)
        {
            // As in the player: the handler's exception is logged and the app goes on.
            Debug.LogException(e.InnerException);
        }
        catch (Exception e)
        {
            // Returning here also skips the closing frame step, so a command that failed before
            // doing anything does not advance time.
            output.WriteLine("cannot: " + e.Message);
            return true;
        }
        // Reached after success and after a handler exception, which was already logged, so
        // partial effects still get frames to play out.
        Engine.Run(0.2f);
        return true;
    }

    void Press(string[] args)
    {
        // args[0] is "[Object:]Type.Method"; the remaining words are the method's arguments.
        string target = args[0];
        string objectName = null;
        // "Menu:Panel.Open" gives objectName "Menu" and target "Panel.Open", and then only
        // components on Menu are searched.
        if (target.Contains(':'))
        {
            objectName = target.Substring(0, target.IndexOf(':'));
            target = target.Substring(objectName.Length + 1);
        }
        // The split is at the last dot, so "Panel.Open" gives type Panel and method Open; with no
        // dot, Substring gets -1, throws, and the command prints "cannot".
        string typeName = target.Substring(0, target.LastIndexOf('.'));
        string methodName = target.Substring(typeName.Length + 1);
        GameObject named = objectName == null ? null : Named(Active(), objectName);
        // Takes the first match across all active objects; a type matches by its own or any base
        // class's short name, so a base-class name hits the first derived component found.
        Component component = Active().SelectMany(go => go.GetComponents<Component>())
            .FirstOrDefault(c => (named == null || c.gameObject == named) && TypeNames(c.GetType()).Contains(typeName))
            ?? throw new InvalidOperationException("no active " + typeName + (objectName == null ? "" : " on " + objectName));
        string[] values = args.Skip(1).ToArray();
        // Picks the first method with this name whose required-parameter count is at most the
        // number of values and whose total parameter count is at least that number; own type
        // before bases, private ones included. Overloads are therefore chosen by argument count
        // only, never by argument type.
        MethodInfo method = Methods(component.GetType()).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= values.Length && m.GetParameters().Length >= values.Length)
            ?? throw new InvalidOperationException(typeName + " has no " + methodName + " taking " + values.Length + " values");
        ParameterInfo[] ps = method.GetParameters();
        // Missing trailing arguments take the parameter's declared default; each given word is
        // converted to its parameter's type.
        object[] call = ps.Select((p, i) => i < values.Length ? Convert(values[i], p.ParameterType) : p.DefaultValue).ToArray();
        // Invoke wraps any exception thrown by the handler in a TargetInvocationException, which
        // Run logs.
        object result = method.Invoke(component, call);
        // Calling an iterator method only builds the enumerator, so a handler returning
        // IEnumerator is started as a coroutine to make its body run.
        if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb)
            mb.StartCoroutine(routine);
    }

    /// <summary>
    /// Short names of the type and every base up to Object; a Button component yields Button, then
    /// Selectable, and so on up the chain.
    /// </summary>
    static IEnumerable<string> TypeNames(Type t)
    {
        for (; t != null; t = t.BaseType)
            yield return t.Name;
    }

    /// <summary>
    /// DeclaredOnly on each level lists a type's own methods before its base's, and it reaches
    /// private methods of base classes, which GetMethods on the derived type does not return.
    /// </summary>
    static IEnumerable<MethodInfo> Methods(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                yield return m;
    }

    static object Convert(string value, Type type)
    {
        // Enum names are matched case-sensitively.
        if (type.IsEnum)
            return Enum.Parse(type, value);
        // A Unity-object parameter is given by object name; the named object's component of the
        // parameter type is passed, falling back to the object itself.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            GameObject go = FindAny(value);
            return go.GetComponent(type) ?? (object)go;
        }
        // Event-data parameters take "x,y", which is added to the shared pointer as a move: two
        // presses with 10,0 leave the pointer 20 right of where it started. The same pair is used
        // as both delta and scroll delta, and a word without a comma throws.
        if (typeof(BaseEventData).IsAssignableFrom(type))
        {
            float[] v = value.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            var delta = new Vector2(v[0], v[1]);
            pointer += delta;
            return new PointerEventData(EventSystem.current) { position = pointer, delta = delta, scrollDelta = delta };
        }
        // Everything else goes through ChangeType with the invariant culture, e.g. "2.5" to float
        // or "true" to bool.
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Recomputed on every call, so objects that the previous command activated are found.
    /// </summary>
    static IEnumerable<GameObject> Active() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go => go.activeInHierarchy);

    /// <summary>The active object of that name; "Name#2" is the second one (in order of making), as clones share a name.</summary>
    static GameObject Find(string name) => Named(Active(), name);

    /// <summary>An object of that name, active or under an active object (an inactive panel).</summary>
    static GameObject FindAny(string name) =>
        Named(Active().SelectMany(a => a.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Distinct(), name);

    /// <summary>The object of that name among these, or with "Name#n" the n-th.</summary>
    static GameObject Named(IEnumerable<GameObject> objects, string name)
    {
        // "Name#2" splits into "Name" and 2 and skips one match; "#0" gives Skip(-1), which skips
        // nothing and so returns the first match.
        string[] parts = name.Split('#');
        return objects.Where(go => go.name == parts[0]).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault()
            ?? throw new InvalidOperationException("no active object " + name);
    }

    /// <summary>A member (or a member's member: Type.a.b) of the object or of a component on it, by the type's name.</summary>
    static object Show(GameObject go, string path)
    {
        // A path such as "Door.isOpen.x" starts with a type name and then continues member by
        // member.
        string[] names = path.Split('.');
        // The GameObject is put in front of its components, so a path starting with "GameObject"
        // reads the object's own members; otherwise the first component whose type chain has that
        // name is used.
        object value = go.GetComponents<Component>().Cast<object>().Prepend(go).FirstOrDefault(x => TypeNames(x.GetType()).Contains(names[0]))
            ?? throw new InvalidOperationException(go.name + " has no " + names[0]);
        // A null value part-way along the path throws on GetType, and the command prints "cannot".
        foreach (string name in names.Skip(1))
            value = Member(value, name);
        return value;
    }

    static object Member(object target, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // Walks from the runtime type down through its bases; on each level a field is tried
        // before a property of the same name.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            if (t.GetField(name, all) is FieldInfo f)
                return f.GetValue(target);
            if (t.GetProperty(name, all) is PropertyInfo p)
                return p.GetValue(target);
        }
        throw new InvalidOperationException(target.GetType().Name + " has no " + name);
    }

    /// <summary>
    /// Used by toggle, slide and pick; the Unity UI setters of isOn and value then raise the
    /// control's change event, as a user's edit would.
    /// </summary>
    static T Get<T>(string name) where T : Component =>
        Find(name).GetComponent<T>() ?? throw new InvalidOperationException(name + " has no " + typeof(T).Name);

    /// <summary>Types into either input field kind on an object.</summary>
    static void SetText(GameObject go, string text)
    {
        // The TMP field is tried first, so an object with both kinds only gets its TMP field set.
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmp)
            tmp.text = text;
        else
            (go.GetComponent<InputField>() ?? throw new InvalidOperationException(go.name + " has no input field")).text = text;
    }

    /// <summary>A tap: the object is under the pointer (UI raycast and physics), the pointed objects behind it, while
    /// the button goes down and up; a UI button fires its click, a touch area (EventTrigger) its pointer handlers.</summary>
    static void Click(GameObject go)
    {
        // The list is copied because Point clears PointerHits itself; without the copy, the
        // earlier pointed objects would be lost before the restore at the end.
        List<GameObject> behind = EventSystem.PointerHits.ToList();
        // The tapped object goes in front, so raycasts during the tap find it before anything
        // pointed earlier.
        Point(behind.Prepend(go).ToList());
        Input.PressMouseButton();
        var tap = new PointerEventData(EventSystem.current);
        // Pointer-down reaches every component on the object, and one frame runs before the click,
        // so next-frame logic sees the button held down.
        Send(go, "OnPointerDown", tap);
        Engine.Step();
        // Only an interactable button fires; an object without a Button, such as a touch area,
        // gets only the pointer messages.
        if (go.GetComponent<Button>() is Button button && button.IsInteractable())
            button.onClick.Invoke();
        Send(go, "OnPointerUp", tap);
        Engine.Step();
        // Restores the objects that were pointed before the tap.
        Point(behind);
    }

    /// <summary>The pointer's place on the screen: set by `point`, moved by each typed press's x,y.</summary>
    static Vector2 pointer;

    /// <summary>The `point` command: the objects go under the pointer, and the pointer goes where the first one shows on
    /// the nearest camera above it in the hierarchy (for a lock's bead, the lock's camera).</summary>
    static void Aim(List<GameObject> objects)
    {
        Point(objects);
        // At each ancestor, GetComponentInChildren searches that ancestor's whole subtree, so the
        // camera found is the one under the nearest common ancestor; if no camera is found, the
        // pointer stays where it was.
        for (Transform t = objects.FirstOrDefault()?.transform; t != null; t = t.parent)
            if (t.GetComponentInChildren<Camera>() is Camera camera)
            {
                // The Vector3-to-Vector2 conversion drops the depth z.
                pointer = camera.WorldToScreenPoint(objects[0].transform.position);
                return;
            }
    }

    /// <summary>These objects, front first, are what the UI raycast and the physics raycast find under the pointer.</summary>
    static void Point(List<GameObject> objects)
    {
        // Both lists are cleared first, so each call replaces the hits rather than adding to them;
        // objects without a collider appear only in the UI list.
        EventSystem.PointerHits.Clear();
        EventSystem.PointerHits.AddRange(objects);
        Physics.PointerHits.Clear();
        Physics.PointerHits.AddRange(objects.Select(o => o.GetComponent<Collider>()).Where(c => c != null));
    }

    static void Send(GameObject go, string message, params object[] args)
    {
        // Each component gets the message separately, in GetComponents order.
        foreach (Component c in go.GetComponents<Component>())
            Engine.Send(c, message, args);
    }

    /// <summary>The active UI: each visible panel (a direct child of a canvas) with its texts, fields and toggles.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        // Only direct children of a canvas count as panels, listed in whatever order
        // FindObjectsOfType returns the canvases.
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            foreach (Transform panel in canvas.transform)
                if (panel.gameObject.activeInHierarchy)
                {
                    var lines = new List<string>();
                    Describe(panel, lines);
                    // A panel with nothing to describe prints no header.
                    if (lines.Count > 0)
                        sb.AppendLine("[" + panel.name + "]").Append(string.Concat(lines.Select(l => "  " + l + "\n")));
                }
        return sb.ToString();
    }

    static void Describe(Transform t, List<string> lines)
    {
        // Skipping an inactive object also skips everything under it.
        if (!t.gameObject.activeInHierarchy)
            return;
        GameObject go = t.gameObject;
        // A control prints as one line and its children are not walked, so a button's label
        // appears only inside the brackets, e.g. "Ok: <Confirm>"; a dropdown whose value is out of
        // range shows "{}".
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmpField)
            lines.Add(go.name + ": [" + tmpField.text + "]" + Placeholder(tmpField.text, tmpField.placeholder));
        else if (go.GetComponent<InputField>() is InputField field)
            lines.Add(go.name + ": [" + field.text + "]" + Placeholder(field.text, field.placeholder));
        else if (go.GetComponent<Toggle>() is Toggle toggle)
            lines.Add(go.name + ": (" + (toggle.isOn ? "x" : " ") + ")" + Label(t));
        else if (go.GetComponent<Button>() is Button button)
            lines.Add(go.name + ": <" + Label(t).Trim() + ">" + (button.interactable ? "" : " (off)"));
        else if (go.GetComponent<Dropdown>() is Dropdown list)
            lines.Add(go.name + ": {" + (list.value < list.options.Count ? list.options[list.value].text : "") + "}");
        else if (go.GetComponent<Slider>() is Slider slider)
            lines.Add(go.name + ": <" + slider.value.ToString(CultureInfo.InvariantCulture) + ">");
        else
        {
            // The abacus shows its rods' digits while their beads are shown.
            if (go.GetComponent<AbacusController>() is AbacusController abacus && abacus.abacusColumns.Any(c => c.gameObject.activeSelf))
                lines.Add("Rods: " + string.Concat(abacus.abacusColumns.Select(c => c.currentDigit)));
            // TMP text is tried before legacy Text.
            string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
            // Text is listed only when it is not blank and its Graphic is enabled, and an object
            // without a Graphic counts as shown. Newlines become " / ", so "Score\n10" prints
            // "Score / 10". A filled Image with fillAmount 0.375 prints "filled 38%".
            if (!string.IsNullOrWhiteSpace(text) && (go.GetComponent<Graphic>()?.enabled ?? true))
                lines.Add(go.name + ": " + text.Replace("\n", " / "));
            else if (go.GetComponent<Image>() is Image image && image.type == Image.Type.Filled)
                lines.Add(go.name + ": filled " + Math.Round(image.fillAmount * 100) + "%");
            // Children of plain objects are walked, so texts nested at any depth under a panel are
            // listed in hierarchy order.
            foreach (Transform child in t)
                Describe(child, lines);
        }
    }

    /// <summary>An empty field shows its placeholder text.</summary>
    static string Placeholder(string text, Graphic placeholder)
    {
        string hint = (placeholder as Text)?.text ?? (placeholder as TMP_Text)?.text;
        // The hint shows only while the field is empty: an empty field "Login" with hint "Name"
        // prints "Login: [] Name".
        return string.IsNullOrEmpty(text) && !string.IsNullOrWhiteSpace(hint) ? " " + hint : string.Empty;
    }

    static string Label(Transform t)
    {
        // Takes the first non-blank text under the object, including the object itself, with all
        // TMP texts before any legacy Text; inactive children are skipped.
        string text = t.GetComponentsInChildren<TMP_Text>().Select(x => x.text).Concat(t.GetComponentsInChildren<Text>().Select(x => x.text))
            .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
        return text == null ? string.Empty : " " + text;
    }
}
