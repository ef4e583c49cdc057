using UnityEngine;

/// <summary>
/// The settings screen's reference for the language; the texts themselves are chosen by
/// SettingsManager.SetText from the stored language.
/// </summary>
public class LanguageManager : MonoBehaviour
{
}
