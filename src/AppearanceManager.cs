using UnityEngine;

/// <summary>
/// Picks a text or image colour for the stored light or dark theme.
/// </summary>
public class AppearanceManager : MonoBehaviour
{
    public static Color SetColor(Color light, Color dark)
    {
        if (AccountManager.GetJson().appearance == AccountManager.AppearanceMode.dark)
            return dark;
        else
            return light;
    }
}
