// Stand-in for TextMeshPro (namespace TMPro): TMP_Text/TextMeshProUGUI, TMP_InputField, the text info the link
// helpers read (links, characters and a colour per vertex, taken from the text's <link> and other tags),
// TMP_TextUtilities and the Color32.Tint extension. Nothing is laid out or drawn. Part of the UI stand-in (see README).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, All = 255 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = string.Empty;
        public float outlineWidth;
        [NonSerialized] TMP_TextInfo info;
        [NonSerialized] string infoText;

        public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }

        /// <summary>Links, characters and vertex colours of the current text; kept until the text changes.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null || infoText != m_text)
                {
                    info = new TMP_TextInfo(m_text, color);
                    infoText = m_text;
                }
                return info;
            }
        }

        /// <summary>Nothing is drawn: the vertex colours stay in textInfo.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        static readonly Regex Tag = new Regex("<(/?)([^<>=]*)(?:=\"?([^<>\"]*)\"?)?>");

        public TMP_LinkInfo[] linkInfo;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;

        /// <summary>Tags are not characters; every character shown gets a quad of four vertices, the blank ones none.</summary>
        internal TMP_TextInfo(string text, Color32 color)
        {
            var links = new List<TMP_LinkInfo>();
            var chars = new List<TMP_CharacterInfo>();
            int vertices = 0, pos = 0;
            TMP_LinkInfo open = null;
            foreach (Match tag in Tag.Matches(text + "<>"))
            {
                foreach (char c in text.Substring(pos, Math.Min(tag.Index, text.Length) - pos))
                {
                    bool visible = !char.IsWhiteSpace(c);
                    chars.Add(new TMP_CharacterInfo { isVisible = visible, vertexIndex = vertices });
                    vertices += visible ? 4 : 0;
                }
                pos = Math.Min(tag.Index + tag.Length, text.Length);
                string name = tag.Groups[2].Value;
                if (name == "link" && tag.Groups[1].Value == "")
                    links.Add(open = new TMP_LinkInfo { linkTextfirstCharacterIndex = chars.Count, id = tag.Groups[3].Value });
                else if (name == "link" && open != null)
                {
                    open.linkTextLength = chars.Count - open.linkTextfirstCharacterIndex;
                    open = null;
                }
            }
            linkInfo = links.ToArray();
            characterInfo = chars.ToArray();
            var colors = new Color32[vertices];
            for (int i = 0; i < vertices; i++)
                colors[i] = color;
            meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
        }
    }

    public class TMP_LinkInfo
    {
        internal string id;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() => id;
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The host has no text geometry, so the pointer is over no link: -1. (The camera may be any
        /// engine object; it is not read.)</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, UnityEngine.Object camera) => -1;
    }

    public static class TMPro_ExtensionMethods
    {
        /// <summary>The colour with red, green and blue scaled by tint; alpha kept.</summary>
        public static Color32 Tint(this Color32 c, float tint) =>
            new Color32((byte)Mathf.Clamp(c.r * tint, 0, 255), (byte)Mathf.Clamp(c.g * tint, 0, 255), (byte)Mathf.Clamp(c.b * tint, 0, 255), c.a);
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = string.Empty;
        public int characterLimit;
        public bool readOnly;
        public Color caretColor = new Color(0.196f, 0.196f, 0.196f);
        public TMP_Text textComponent;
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

        /// <summary>Focuses the field for typing; there is no caret or on-screen keyboard to show.</summary>
        public void ActivateInputField()
        {
        }
    }
}
