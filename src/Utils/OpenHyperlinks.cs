/*
 * Makes TextMesh Pro links clickable and highlights the hovered one. Update finds the link under
 * the mouse each frame, tints it and restores the previously hovered link to hyperlinkColor. A
 * click opens the link's ID as a URL. Colours are changed by writing the vertex colours of each
 * visible character in the link and pushing the mesh data back.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utils
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler, IPointerExitHandler
    {
        public TMP_Text pTextMeshPro;

        public Camera pCamera = null;
        /// <summary>
        /// Starts at -1 (no link hovered yet), so nothing is recoloured before a link was hovered
        /// and text with no links is left alone.
        /// </summary>
        private int lastLink = -1;

        private Color32 hyperlinkColor = new Color32(255, 156, 0, 255);

        public void OnPointerClick(PointerEventData eventData)
        {
            // Uses the current mouse position, not the event's, to find the link.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);

            if (linkIndex == -1) return;

            var linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            Application.OpenURL(linkInfo.GetLinkID());
        }

        public void Update()
        {
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
            if (linkIndex != -1)
            {
                // The hovered link gets the Tint(0.75f) colour; the previous link is reset only
                // when the hovered one has changed.
                SetLinkToColor(linkIndex, hyperlinkColor.Tint(0.75f));
                if (lastLink != linkIndex)
                {
                    SetLinkToColor(lastLink, hyperlinkColor);
                }

                lastLink = linkIndex;
            }
            else
            {
                // With nothing hovered, the last link is reset every frame, and lastLink keeps its
                // value.
                SetLinkToColor(lastLink, hyperlinkColor);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetLinkToColor(lastLink, hyperlinkColor);
        }


        private List<Color32[]> SetLinkToColor(int linkIndex, Color32 color)
        {
            if (linkIndex == -1) return new List<Color32[]>();
            var linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            var oldVertexColors = new List<Color32[]>();
            for (var i = 0; i < linkInfo.linkTextLength; i++)
            {
                // Each character owns four vertices starting at vertexIndex in the mesh of its
                // material.
                var characterIndex = linkInfo.linkTextfirstCharacterIndex + i;
                var charInfo = pTextMeshPro.textInfo.characterInfo[characterIndex];
                var meshIndex = charInfo.materialReferenceIndex;
                var vertexIndex = charInfo.vertexIndex;

                var vertexColors = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;

                // A copy of the whole mesh colour array is saved for each character before any
                // change, and these copies are returned.
                oldVertexColors.Add(vertexColors.ToArray());

                // Invisible characters, such as spaces, have no quad to colour.
                if (!charInfo.isVisible) continue;
                vertexColors[vertexIndex + 0] = color;
                vertexColors[vertexIndex + 1] = color;
                vertexColors[vertexIndex + 2] = color;
                vertexColors[vertexIndex + 3] = color;
            }

            pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

            return oldVertexColors;
        }
    }
}
