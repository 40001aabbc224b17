/*
 * A Unity PropertyAttribute holding the header text, zero-index and single-line options used when
 * a list field is drawn.
 */
using UnityEngine;

namespace SubjectNerd.Utilities
{
    public class ReorderableAttribute : PropertyAttribute
    {
        public string ElementHeader { get; protected set; }
        public bool HeaderZeroIndex { get; protected set; }
        public bool ElementSingleLine { get; protected set; }

        /// <summary>
        /// With no arguments, the header is empty and both flags are false.
        /// </summary>
        public ReorderableAttribute()
        {
            ElementHeader = string.Empty;
            HeaderZeroIndex = false;
            ElementSingleLine = false;
        }

        /// <summary>
        /// Here isZeroIndex defaults to true, unlike the parameterless constructor; an explicit
        /// call with no arguments still binds to that constructor.
        /// </summary>
        public ReorderableAttribute(string headerString = "", bool isZeroIndex = true, bool isSingleLine = false)
        {
            ElementHeader = headerString;
            HeaderZeroIndex = isZeroIndex;
            ElementSingleLine = isSingleLine;
        }
    }
}
