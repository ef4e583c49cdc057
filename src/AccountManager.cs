using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the user's settings in a JSON file under Application.persistentDataPath and holds the
/// passwords of the permission levels.
/// </summary>
public class AccountManager : MonoBehaviour
{


    //  PASSWORDS  
    public static string permissionSchoolPassword = "vertretung";
    public static string permissionClassPassword = "klassenintern";



    //  SETTINGS_FILE  
    static string SettingsPath => Path.Combine(Application.persistentDataPath, "settings.json");



    // In this order: SettingsManager casts 0, 1 and 2 to these and compares levels as numbers.
    public enum PermissionState
    {
        basic,
        school,
        klasse,
    }

    public enum AppearanceMode
    {
        light,
        dark,
    }

    public enum Languages
    {
        deutsch,
        english,
    }



    [Serializable]
    public class AccountData
    {
        public string username = string.Empty;
        public PermissionState permissionState;
        public AppearanceMode appearance;
        public string klasse = string.Empty;
        public Languages language;
        public bool fullScreen;
        public bool autoStart;
    }



    /// <summary>
    /// The stored settings, or the defaults while nothing is stored yet.
    /// </summary>
    public static AccountData GetJson()
    {
        if (!File.Exists(SettingsPath))
            return new AccountData();

        return JsonUtility.FromJson<AccountData>(File.ReadAllText(SettingsPath));
    }

    public void SaveSettingsJson(string username, PermissionState permissionState, AppearanceMode appearance, string klasse, Languages language, bool fullScreen, bool autoStart)
    {
        AccountData data = new AccountData
        {
            username = username,
            permissionState = permissionState,
            appearance = appearance,
            klasse = klasse,
            language = language,
            fullScreen = fullScreen,
            autoStart = autoStart,
        };

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SettingsPath, JsonUtility.ToJson(data));
    }
}
