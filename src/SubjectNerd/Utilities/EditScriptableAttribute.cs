/*
 * A Unity PropertyAttribute marker with no members of its own.
 */
using UnityEngine;

namespace SubjectNerd.Utilities
{
    public class EditScriptableAttribute : PropertyAttribute { }
}
