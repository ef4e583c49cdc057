/*
 * Checks the settings handlers against two things: the account data read back through GetJson
 * after each command, and the screen objects the handlers update. Commands run in the order given,
 * and each builds on the state the earlier ones left, so the password and permission steps depend
 * on their sequence.
 */
using UnityEngine;
using Xunit;
using static AccountManager;

public class SettingsTests : SceneTests
{
    public SettingsTests(Folders folders) : base(folders) { }

    SettingsManager settings => scene.settings;

    [Fact]
    public void SavedSettingsComeBackAndDefaultsWithoutFile()
    {
        // Read before anything is saved, so these are the values expected when no settings file
        // exists.
        AccountData defaults = GetJson();
        Assert.Equal(("", PermissionState.basic, AppearanceMode.light, "", Languages.deutsch, false, false),
            (defaults.username, defaults.permissionState, defaults.appearance, defaults.klasse, defaults.language, defaults.fullScreen, defaults.autoStart));

        scene.account.SaveSettingsJson("Anna", PermissionState.klasse, AppearanceMode.dark, "5a", Languages.english, true, false);
        AccountData saved = GetJson();
        Assert.Equal(("Anna", PermissionState.klasse, AppearanceMode.dark, "5a", Languages.english, true, false),
            (saved.username, saved.permissionState, saved.appearance, saved.klasse, saved.language, saved.fullScreen, saved.autoStart));
    }

    [Fact]
    public void OpeningShowsTheStoredValues()
    {
        scene.account.SaveSettingsJson("Anna", PermissionState.school, AppearanceMode.dark, "5a", Languages.english, false, false);
        // Subscreen 2 is opened before setup, yet the first subscreen is expected active
        // afterwards, so setup decides which subscreen shows.
        Run("OpenSubScreen 2", "SetUpSettingsScreen");

        Assert.Equal(new[] { true, false, false, false }, System.Array.ConvertAll(settings.subScreens, s => s.activeSelf));
        Assert.Equal("", settings.txt_Error.text + settings.txt_Success.text);
        Assert.Equal("Anna", settings.IF_Username_Placeholder.text);
        Assert.Equal("5a", settings.IF_Klasse_Placeholder.text);
        Assert.Equal(settings.colorSelected, settings.txt_permissions_school.color);
        Assert.True(settings.image_School.activeSelf);
        // The buttons of the stored theme and language are expected disabled, the others enabled.
        Assert.False(settings.bt_dark.enabled);
        Assert.False(settings.bt_english.enabled);
        Assert.True(settings.bt_light.enabled && settings.bt_deutsch.enabled);
    }

    [Fact]
    public void UsernameIsSavedAndATooShortOneRefused()
    {
        // After a save the input is expected empty, with the name moved to the placeholder.
        Run("type IF_Username Anna", "SaveUsername Anna");
        Assert.Equal("Anna", GetJson().username);
        Assert.Equal("Anna", settings.IF_Username_Placeholder.text);
        Assert.Equal("", settings.IF_Username.text);

        // A one-letter name is refused, and the stored name stays as it was.
        Run("SaveUsername A");
        Assert.Equal("Benutzername zu kurz", settings.txt_username_description.text);
        Assert.Equal("Anna", GetJson().username);
    }

    [Fact]
    public void KlasseIsSavedAndShown()
    {
        Run("SaveKlasse 6c");
        Assert.Equal("6c", GetJson().klasse);
        Assert.Equal("6c", settings.IF_Klasse_Placeholder.text);
    }

    [Fact]
    public void ThemeIsSavedAndMarksItsButton()
    {
        // The other button takes the colour of the theme stored before, so it follows on the next open.
        Run("SetAppearanceMode 1", "SetUpSettingsScreen");
        Assert.Equal(AppearanceMode.dark, GetJson().appearance);
        Assert.False(settings.bt_dark.enabled);
        Assert.Equal(settings.colorSelected, settings.bt_dark.GetComponentInChildren<TMPro.TMP_Text>().color);
        // The label of the button not chosen is expected white while dark is stored and black
        // while light is stored.
        Assert.Equal(Color.white, settings.bt_light.GetComponentInChildren<TMPro.TMP_Text>().color);

        Run("SetAppearanceMode 0", "SetUpSettingsScreen");
        Assert.Equal(AppearanceMode.light, GetJson().appearance);
        Assert.True(settings.bt_dark.enabled);
        Assert.False(settings.bt_light.enabled);
        Assert.Equal(Color.black, settings.bt_dark.GetComponentInChildren<TMPro.TMP_Text>().color);
    }

    [Fact]
    public void LanguageIsSavedAndUsedByLaterTexts()
    {
        // The refused name right after the switch shows the error text in the language just
        // chosen.
        Run("SetLanguage 1", "SaveUsername A");
        Assert.Equal(Languages.english, GetJson().language);
        Assert.False(settings.bt_english.enabled);
        Assert.Equal(settings.colorSelected, settings.bt_english.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal("Username too short", settings.txt_username_description.text);

        Run("SetLanguage 0", "SaveUsername A");
        Assert.Equal("Benutzername zu kurz", settings.txt_username_description.text);
    }

    [Fact]
    public void RaisingThePermissionLevelNeedsItsPassword()
    {
        // Level 1 is school: a wrong password leaves the stored state basic, writes the error text
        // and colours the save button red.
        Run("SetUpSettingsScreen", "OpenSubScreen 2", "SetPermissionsState 1", "type IF_Password falsch", "SavePermissionsState");
        Assert.Equal("Falsches Passwort", settings.txt_Error.text);
        Assert.Equal(new Color(1, 0, 0, 1), settings.Image_btSavePerms.color);
        Assert.Equal(PermissionState.basic, GetJson().permissionState);

        // The passwords come from AccountManager through the static import.
        Run("SetPermissionsState 1", "type IF_Password " + permissionSchoolPassword, "SavePermissionsState");
        Assert.Equal(PermissionState.school, GetJson().permissionState);
        Assert.Equal(settings.colorSelected, settings.txt_permissions_school.color);

        // From school to klasse the school password is not enough.
        Run("SetPermissionsState 2", "type IF_Password " + permissionSchoolPassword, "SavePermissionsState");
        Assert.Equal(PermissionState.school, GetJson().permissionState);
        Run("SetPermissionsState 2", "type IF_Password " + permissionClassPassword, "SavePermissionsState");
        Assert.Equal(PermissionState.klasse, GetJson().permissionState);

        // Level 0 hides the password field, and dropping back to basic is saved without one.
        Run("SetPermissionsState 0");
        Assert.False(settings.IF_Password.gameObject.activeSelf);
        Run("SavePermissionsState");
        Assert.Equal(PermissionState.basic, GetJson().permissionState);
    }

    [Fact]
    public void SettingsAreKeptAcrossStarts()
    {
        Run("SaveUsername Anna", "SetLanguage 1");
        // The username and language must survive Restart.
        Restart();
        Run("SetUpSettingsScreen");
        Assert.Equal("Anna", settings.IF_Username_Placeholder.text);
        Assert.False(settings.bt_english.enabled);
    }
}
