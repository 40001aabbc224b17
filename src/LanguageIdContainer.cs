using UnityEngine;

/// <summary>
/// Carries the language a language button stands for, as a SystemLanguage value.
/// </summary>
public class LanguageIdContainer : MonoBehaviour
{
    public int id;
}
