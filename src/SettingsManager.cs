/*
 * Drives the settings screen: it shows the stored account record in input fields, labels and
 * buttons and writes each change straight back. Every save reads the current record through
 * AccountManager.GetJson and passes it to SaveSettingsJson with only one value replaced, so a
 * change to one setting keeps the others. SetUpSettingsScreen is meant to run when the screen
 * opens; it fills the controls by calling the Set methods, some of which also save. Permission
 * changes take two steps: SetPermissionsState records a pending level in tempSelectedPermissions,
 * and SavePermissionsState checks the password for a raise and stores the level. SetText picks
 * German or English text from the stored language.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class SettingsManager : MonoBehaviour
{


    //  SUB_VARIABLES  
    public AccountManager accountManager;
    public AppearanceManager appearanceManager;
    public LanguageManager lanManager;



    //  MAINMENU  
    public GameObject settingsScreen;
    public GameObject mainmenuScreen;
    public GameObject DateTimeSubScreen;



    //  USER_MANAGEMENT  
    public GameObject[] subScreens;

    public TMP_InputField IF_Username;
    public TMP_InputField IF_Password;
    public TMP_InputField IF_Klasse;

    /// <summary>
    /// Holds the saved name, because a successful save empties the input field and leaves only the
    /// placeholder visible.
    /// </summary>
    public TextMeshProUGUI IF_Username_Placeholder;
    public TextMeshProUGUI IF_Klasse_Placeholder;
    public TextMeshProUGUI txt_Error;
    public TextMeshProUGUI txt_Success;
    public TextMeshProUGUI txt_username_description;
    public TextMeshProUGUI txt_permissions_description;
    public TextMeshProUGUI txt_permissions_password_description;
    /// <summary>
    /// The three level labels; the stored or just-saved level is drawn in colorSelected and the
    /// others in the theme color.
    /// </summary>
    public TextMeshProUGUI txt_permissions_basic;
    public TextMeshProUGUI txt_permissions_school;
    public TextMeshProUGUI txt_permissions_class;

    //  APPEARANCE  
    public Button bt_light;
    public Button bt_dark;
    public Button bt_deutsch;
    public Button bt_english;



    //  PERMISSIONS  
    public Image Image_btSavePerms;

    /// <summary>
    /// Markers for the level picked but not yet saved; SetPermissionsState shows exactly one of
    /// them for indexes 0 to 2.
    /// </summary>
    public GameObject image_Basic;
    public GameObject image_School;
    public GameObject image_Class;



    //  DATE_TIME_SETTINGS
    // none



    //  CONFIRM_SCREENS
    public GameObject ConfirmSubScreen;



    //  COLORS  
    public Color colorSelected;



    //  TEMP_VARIABLES  
    AccountManager.PermissionState tempSelectedPermissions;




    /// <summary>
    /// Activates only the sub-screen at index and deactivates every other one; an index outside the
    /// array's range deactivates them all.
    /// </summary>
    public void OpenSubScreen(int index)
    {
        for (int i = 0; i < subScreens.Length; i++)
        {
            if (i == index)
                subScreens[i].SetActive(true);
            else
                subScreens[i].SetActive(false);
        }
    }

    /// <summary>
    /// Fills every settings control from the stored record and opens the first sub-screen. Because
    /// it ends by calling SetAppearanceMode and SetLanguage, which save, opening the screen also
    /// writes the record back with the same values.
    /// </summary>
    public void SetUpSettingsScreen()
    {
        this.OpenSubScreen(0);

        // A snapshot used for the label and field values below; the called Set methods read the
        // record again themselves.
        AccountManager.AccountData jsonContent = AccountManager.GetJson();


        // Clears the confirm dialog and any message left from the last visit.
        ConfirmSubScreen.SetActive(false);
        txt_Error.text = string.Empty;
        txt_Success.text = string.Empty;

        // Only the stored level's label is coloured here; the other labels are not reset, whereas
        // SavePermissionsState resets all three before marking one.
        if (jsonContent.permissionState == AccountManager.PermissionState.basic)
            txt_permissions_basic.color = colorSelected;
        if (jsonContent.permissionState == AccountManager.PermissionState.school)
            txt_permissions_school.color = colorSelected;
        if (jsonContent.permissionState == AccountManager.PermissionState.klasse)
            txt_permissions_class.color = colorSelected;

        this.SetUsername(jsonContent.username);
        this.SetKlasse(jsonContent.klasse);
        // Passing the stored level makes it the pending choice, so pressing save without picking
        // another level keeps the level and skips the password check.
        this.SetPermissionsState((int)jsonContent.permissionState);
        this.SetAppearanceMode((int)jsonContent.appearance);
        this.SetLanguage((int)jsonContent.language);
    }





    // USER_MANAGEMENT ===============================================================================================
    #region USER_MANAGEMENT
    /// <summary>
    /// Set the username text
    /// </summary>
    public void SetUsername(string username)
    {
        // One character counts as too short, the same limit SaveUsername enforces with Length < 2;
        // an empty name shows the default placeholder text.
        if (username.Length > 1)
        {
            IF_Username_Placeholder.text = username;
            this.txt_username_description.text = SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");
        }
        else
        {
            this.txt_username_description.text = SetText("Benutzername zu kurz", "Username too short");
            IF_Username_Placeholder.text = SetText("Benutzername", "Username");
        }
    }

    /// <summary>
    /// Save the username text
    /// </summary>
    public void SaveUsername(string username)
    {
        // Names shorter than two characters are refused before anything is cleared or saved; only
        // the description text changes.
        if (username.Length < 2)
        {
            this.txt_username_description.text = SetText("Benutzername zu kurz", "Username too short");
            return;
        }

        // Emptying the input lets the placeholder, which now holds the new name, show through.
        IF_Username.text = string.Empty;
        IF_Username_Placeholder.text = username;
        this.txt_username_description.text = SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");

        // Arguments go in the order username, permission, appearance, klasse, language,
        // fullScreen, autoStart; all but the first are re-read from the record, so only the name
        // changes.
        accountManager.SaveSettingsJson(username,
                                        AccountManager.GetJson().permissionState, AccountManager.GetJson().appearance, AccountManager.GetJson().klasse, AccountManager.GetJson().language,
                                        AccountManager.GetJson().fullScreen, AccountManager.GetJson().autoStart);
    }


    public void SetKlasse(string klasse)
    {
        // An empty class shows the prompt text instead of a blank field.
        if (klasse.Length > 0)
            IF_Klasse_Placeholder.text = klasse;
        else
            IF_Klasse_Placeholder.text = SetText("Deine Klasse", "Your Class");
    }

    /// <summary>
    /// Unlike SaveUsername there is no length check, so an empty class is saved as well.
    /// </summary>
    public void SaveKlasse(string klasse)
    {
        IF_Klasse.text = string.Empty;
        IF_Klasse_Placeholder.text = klasse;
        // Clearing this static flag makes the next LoadVertretungsplan download the plan again
        // even without a reload request, so the list is filtered for the new class.
        VertretungsplanManager.vertretungsplanIsLoaded = false;

        accountManager.SaveSettingsJson(AccountManager.GetJson().username,
                                        AccountManager.GetJson().permissionState, AccountManager.GetJson().appearance, klasse, AccountManager.GetJson().language,
                                        AccountManager.GetJson().fullScreen, AccountManager.GetJson().autoStart);
    }
    #endregion



    // APPEARANCE ==================================================================================================
    #region APPEARANCE

    public void SetAppearanceMode(int appearance)
    {
        // Both buttons are first reset to the theme text colour and made clickable; values other
        // than 0 and 1 leave both unmarked but are still cast and saved.
        bt_light.GetComponentInChildren<TextMeshProUGUI>().color = AppearanceManager.SetColor(Color.black, Color.white);
        bt_light.enabled = true;
        bt_dark.GetComponentInChildren<TextMeshProUGUI>().color = AppearanceManager.SetColor(Color.black, Color.white);
        bt_dark.enabled = true;

        if (appearance == 0)
        {
            // The active mode's button is disabled so it can't be pressed again while selected.
            bt_light.GetComponentInChildren<TextMeshProUGUI>().color = colorSelected;
            bt_light.enabled = false;
        }
        else if (appearance == 1)
        {
            bt_dark.GetComponentInChildren<TextMeshProUGUI>().color = colorSelected;
            bt_dark.enabled = false;
        }

        accountManager.SaveSettingsJson(AccountManager.GetJson().username,
                                        AccountManager.GetJson().permissionState, (AccountManager.AppearanceMode)appearance, AccountManager.GetJson().klasse, AccountManager.GetJson().language,
                                        AccountManager.GetJson().fullScreen, AccountManager.GetJson().autoStart);
    }

    public void SetLanguage(int language)
    {
        // Same reset-then-mark pattern as SetAppearanceMode, but the background image of the
        // chosen button is coloured too and the other's is set back to white.
        bt_deutsch.GetComponentInChildren<TextMeshProUGUI>().color = AppearanceManager.SetColor(Color.black, Color.white);
        bt_deutsch.enabled = true;
        bt_english.GetComponentInChildren<TextMeshProUGUI>().color = AppearanceManager.SetColor(Color.black, Color.white);
        bt_english.enabled = true;
        bt_deutsch.GetComponent<Image>().color = Color.white;
        bt_english.GetComponent<Image>().color = Color.white;

        if (language == 0) // deu pressed
        {
            bt_deutsch.GetComponentInChildren<TextMeshProUGUI>().color = colorSelected;
            bt_deutsch.enabled = false;
            bt_deutsch.GetComponent<Image>().color = colorSelected;
        }
        else if (language == 1) // eng pressed
        {
            bt_english.GetComponentInChildren<TextMeshProUGUI>().color = colorSelected;
            bt_english.enabled = false;
            bt_english.GetComponent<Image>().color = colorSelected;
        }

        // SetText reads the stored language, so only texts set after this save use the new
        // language; texts already on screen keep the old one until set again.
        accountManager.SaveSettingsJson(AccountManager.GetJson().username,
                                        AccountManager.GetJson().permissionState, AccountManager.GetJson().appearance, AccountManager.GetJson().klasse, (AccountManager.Languages)language,
                                        AccountManager.GetJson().fullScreen, AccountManager.GetJson().autoStart);
    }
    #endregion



    // PERMISSIONS ==================================================================================================
    #region PERMISSIONS
    public void SetPermissionsState(int permissions)
    {
        // Everything this method can change is reset first, so selecting another level never
        // leaves a marker or message from the previous choice.
        image_Basic.SetActive(false);
        image_School.SetActive(false);
        image_Class.SetActive(false);
        // Keeps the button's alpha and gives it the theme colour, removing the red or green left
        // by the last save attempt.
        Image_btSavePerms.color = AppearanceManager.SetColor(new Color(0, 0, 0, Image_btSavePerms.color.a), new Color(1, 1, 1, Image_btSavePerms.color.a));
        IF_Password.text = string.Empty;
        txt_Error.text = string.Empty;
        // Success is hidden by disabling the component, while the error is hidden by clearing its
        // text.
        txt_Success.enabled = false;


        // Index 0 is basic, 1 school and 2 klasse; other values set no marker and leave
        // tempSelectedPermissions at the earlier pending level. The basic branch leaves the
        // password description as it was, since the password field is hidden then.
        if (permissions == 0)
        {
            image_Basic.SetActive(true);
            txt_permissions_description.text = SetText("Zugriff auf den Schlauen Rechner", "Access to the Calculator");

            tempSelectedPermissions = AccountManager.PermissionState.basic;
        }
        else if (permissions == 1)
        {
            image_School.SetActive(true);
            txt_permissions_description.text = SetText("Zugriff auf den Vertretungsplan", "Access to the Vertretungsplan");
            txt_permissions_password_description.text = SetText("Das normale Vertretungsplan - Passwort", "The normal password of the Vertretungsplan");

            tempSelectedPermissions = AccountManager.PermissionState.school;
        }
        else if (permissions == 2)
        {
            image_Class.SetActive(true);
            txt_permissions_description.text = SetText("Zugriff auf den SchulKalender", "Access to the SchoolCalendar");
            txt_permissions_password_description.text = SetText("Das Klasseninterne - Passwort", "The class intern password");

            tempSelectedPermissions = AccountManager.PermissionState.klasse;
        }


        // if (permissions bigger than) always be sure to change this part!
        if (permissions > 0)
        {
            // The check below can hide the password field again: with school stored, picking
            // klasse (2 > 1) keeps it shown, while picking basic or school hides it.
            IF_Password.gameObject.SetActive(true);
            IF_Klasse.gameObject.SetActive(true);
        }
        else
        {
            IF_Klasse.gameObject.SetActive(false);
            IF_Password.gameObject.SetActive(false);
        }


        // will hide password field, if level is decreasing (does not require passwords to decrease!) always be sure to change this part!
        if (permissions <= (int)AccountManager.GetJson().permissionState)
            IF_Password.gameObject.SetActive(false);
    }

    /// <summary>
    /// Commits the pending level. Raising it requires the password for the target level; keeping or
    /// lowering it needs none.
    /// </summary>
    public void SavePermissionsState()
    {
        // Clears the previous outcome, so only this attempt's error or success is shown.
        txt_Error.text = SetText(string.Empty, string.Empty);
        txt_Success.enabled = false;



        // Wrong password
        if (tempSelectedPermissions > AccountManager.GetJson().permissionState)
        {
            // Reached only when the pending level is above the stored one in the enum's order; the
            // entered password must equal the one for the target level.
            if ((tempSelectedPermissions == AccountManager.PermissionState.school && IF_Password.text != AccountManager.permissionSchoolPassword) ||
                (tempSelectedPermissions == AccountManager.PermissionState.klasse && IF_Password.text != AccountManager.permissionClassPassword))
            {
                txt_Error.text = SetText("Falsches Passwort", "Wrong password");
                // Red keeps the alpha; returning here saves nothing and leaves the labels and the
                // stored level as they were.
                Image_btSavePerms.color = new Color(1, 0, 0, Image_btSavePerms.color.a);
                return;
            }
        }



        // Success
        if(tempSelectedPermissions != AccountManager.GetJson().permissionState)
        {
            // Green and the success text appear only when the level actually changes; saving the
            // same level skips this feedback but still writes the record.
            Image_btSavePerms.color = new Color(0, 1, 0, Image_btSavePerms.color.a);
            txt_Success.enabled = true;
        }
        
        // All three labels go back to the theme colour before the pending one is marked, so only
        // one label is coloured.
        txt_permissions_basic.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_school.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_class.color = AppearanceManager.SetColor(Color.black, Color.white);

        if (tempSelectedPermissions == AccountManager.PermissionState.basic)
            txt_permissions_basic.color = colorSelected;
        if (tempSelectedPermissions == AccountManager.PermissionState.school)
            txt_permissions_school.color = colorSelected;
        if (tempSelectedPermissions == AccountManager.PermissionState.klasse)
            txt_permissions_class.color = colorSelected;


        // The entered password is cleared after every attempt that gets past the check.
        IF_Password.text = string.Empty;


        // After this save, the next SetPermissionsState compares against the new level when
        // deciding whether to show the password field.
        accountManager.SaveSettingsJson(AccountManager.GetJson().username,
                                        tempSelectedPermissions, AccountManager.GetJson().appearance, AccountManager.GetJson().klasse, AccountManager.GetJson().language,
                                        AccountManager.GetJson().fullScreen, AccountManager.GetJson().autoStart);
    }
    #endregion








    /// <summary>
    /// Returns the German or English string for the stored language; any other language value falls
    /// back to English. The record is read on each call.
    /// </summary>
    string SetText(string deutsch, string english)
    {
        if (AccountManager.GetJson().language == AccountManager.Languages.english)
            return english;
        else if (AccountManager.GetJson().language == AccountManager.Languages.deutsch)
            return deutsch;
        else
            return english;
    }
}
