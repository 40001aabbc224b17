// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle/ToggleGroup, Slider, Dropdown, InputField and
// ScrollRect. Values set are kept and their events fire when they change; nothing is drawn. The host presses a
// button by calling its onClick.Invoke() or the handler it is wired to. Part of the UI stand-in (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;

        /// <summary>Interactable, and no CanvasGroup above it (or on it) blocks interaction.</summary>
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable)
                        return false;
            return interactable;
        }

        /// <summary>An input field's new text, cut to limit (0 = none); false when it is the current one.</summary>
        protected static bool Clip(ref string current, string value, int limit)
        {
            string v = value ?? string.Empty;
            if (limit > 0 && v.Length > limit)
                v = v.Substring(0, limit);
            if (v == current)
                return false;
            current = v;
            return true;
        }

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>Setting it fires onValueChanged on a change; in a group, turning one on turns the others off,
        /// and the last one on stays on unless the group allows switching off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                bool grouped = group != null && group.isActiveAndEnabled && isActiveAndEnabled;
                if (m_IsOn == value || !value && grouped && !group.allowSwitchOff && !group.ActiveToggles().Any(t => t != this))
                    return;
                m_IsOn = value;
                if (value && grouped)
                    foreach (Toggle other in group.ActiveToggles().Where(t => t != this).ToArray())
                        other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Its toggles are the active ones whose group field names it.</summary>
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        public IEnumerable<Toggle> ActiveToggles() =>
            FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled && t.isOn);
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Kept between minValue and maxValue; fires onValueChanged on a change.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        /// <summary>The chosen option's index, kept within the options; fires onValueChanged on a change.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }

        [SerializeField] string m_Text = string.Empty;
        public ContentType contentType;
        public int characterLimit;
        public Text textComponent;
        public Graphic placeholder;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>Cut to characterLimit (0 = none); fires onValueChanged on a change and shows in textComponent.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (!Clip(ref m_Text, value, characterLimit))
                    return;
                if (textComponent != null)
                    textComponent.text = m_Text;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public float elasticity = 0.1f;
        public Vector2 normalizedPosition;
    }
}
