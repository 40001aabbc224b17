// Stand-in for the SimpleInput package (class SimpleInput, namespace SimpleInputNamespace): on-screen buttons and
// axes whose state the host sets. Part of the UI stand-in (see README); not the package's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SimpleInput
{
    static readonly HashSet<string> down = new HashSet<string>();

    static SimpleInput()
    {
        Engine.Updating += down.Clear;
    }

    /// <summary>An on-screen axis; the host (or the game) sets its value.</summary>
    [Serializable]
    public class AxisInput
    {
        public float value;
    }

    /// <summary>True in the frame after the host pressed the named button.</summary>
    public static bool GetButtonDown(string button) => down.Contains(button);

    /// <summary>Host: the named button ("Menu", "Map", "Fire1", …) is down during the next frame's Update.</summary>
    public static void PressButton(string button) => down.Add(button);
}

namespace SimpleInputNamespace
{
    /// <summary>An on-screen joystick or stick: its axis value is what the host sets.</summary>
    public class AxisInputUI : MonoBehaviour
    {
        public SimpleInput.AxisInput axis = new SimpleInput.AxisInput();
    }
}
