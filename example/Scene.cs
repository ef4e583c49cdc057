// Unity's part, played here: builds the objects of the app's scene as the scene file would, calls
// the managers' handlers as its buttons and input fields would, runs the continuations of async
// handlers on this thread as Unity's player loop does, and prints what the screen would show.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the managers it wires up and the root objects; every Run, TypeInto and Show works on these
/// same objects, so state left by one command is seen by the next.
/// </summary>
public class Scene
{
    public readonly SettingsManager settings;
    public readonly VertretungsplanManager vertretungsplan;
    public readonly UiAnimationManager uiAnimation;
    public readonly AccountManager account;
    public readonly Animator switchAnimator;
    public readonly TMP_InputField IF_Digits;

    /// <summary>
    /// Top-level objects in printing order: Show walks only these, and TypeInto takes the first
    /// field of a matching name in this order. Managers and prefabs are built with no parent and
    /// left out, so they are never printed or typed into.
    /// </summary>
    readonly GameObject[] roots;
    /// <summary>
    /// One context for all commands: a continuation still queued when a RunUntil returns stays in
    /// the queue and runs in the next RunUntil that has to wait.
    /// </summary>
    readonly MainThread mainThread = new MainThread();

    public Scene(string vertretungsplanUrl)
    {
        GameObject mainMenu = new GameObject("MainMenuScreen");
        GameObject settingsScreen = new GameObject("settingsScreen");
        GameObject planScreen = new GameObject("VertretungsplanScreen");
        // Starts inactive, so Show prints neither it nor anything under it until a handler
        // switches it on.
        planScreen.SetActive(false);
        GameObject switchObject = new GameObject("Switch");
        // The one Animator in the scene: Run hands it to every Animator parameter, so all switch
        // handlers drive the same bools.
        switchAnimator = switchObject.AddComponent<Animator>();
        // An input field of the app that takes digits only.
        IF_Digits = Add<TMP_InputField>("IF_Digits", null);
        // Typing goes through Append, so this validator sees each character; the tests expect
        // "12a3-" to leave "123".
        IF_Digits.inputValidator = new TMP_DigitValidator();
        roots = new[] { mainMenu, settingsScreen, planScreen, switchObject, IF_Digits.gameObject };

        //  SETTINGS  
        settings = new GameObject("SettingsManager").AddComponent<SettingsManager>();
        // One AccountManager is both settings.accountManager and account, so saves through the
        // settings handlers and direct calls on account reach the same component.
        account = settings.accountManager = new GameObject("accountManager").AddComponent<AccountManager>();
        settings.appearanceManager = new GameObject("appearanceManager").AddComponent<AppearanceManager>();
        settings.lanManager = new GameObject("lanManager").AddComponent<LanguageManager>();
        settings.settingsScreen = settingsScreen;
        settings.mainmenuScreen = mainMenu;
        GameObject user = Child("UserSubScreen", settingsScreen);
        GameObject appearance = Child("AppearanceSubScreen", settingsScreen);
        GameObject permissions = Child("PermissionsSubScreen", settingsScreen);
        settings.DateTimeSubScreen = Child("DateTimeSubScreen", settingsScreen);
        // The managers see the subscreens in this array's order; the tests expect the user
        // subscreen, first here, to be the one left active after setup.
        settings.subScreens = new[] { user, appearance, permissions, settings.DateTimeSubScreen };
        settings.ConfirmSubScreen = Child("ConfirmSubScreen", settingsScreen);
        settings.colorSelected = new Color(0.2f, 0.6f, 1, 1);

        settings.txt_username_description = Add<TextMeshProUGUI>("txt_username_description", user);
        settings.IF_Username = Add<TMP_InputField>("IF_Username", user);
        settings.IF_Username_Placeholder = Add<TextMeshProUGUI>("IF_Username_Placeholder", settings.IF_Username.gameObject);

        // Each button gets an Image and a child label named Text, so a test finds the label with
        // GetComponentInChildren and the background with GetComponent<Image>.
        settings.bt_light = NewButton("bt_light", appearance, "Hell");
        settings.bt_dark = NewButton("bt_dark", appearance, "Dunkel");
        settings.bt_deutsch = NewButton("bt_deutsch", appearance, "Deutsch");
        settings.bt_english = NewButton("bt_english", appearance, "English");

        settings.txt_permissions_basic = Text("txt_permissions_basic", permissions, "Basic");
        settings.image_Basic = Child("image_Basic", permissions);
        settings.txt_permissions_school = Text("txt_permissions_school", permissions, "Schule");
        settings.image_School = Child("image_School", permissions);
        settings.txt_permissions_class = Text("txt_permissions_class", permissions, "Klasse");
        settings.image_Class = Child("image_Class", permissions);
        settings.txt_permissions_description = Add<TextMeshProUGUI>("txt_permissions_description", permissions);
        settings.txt_permissions_password_description = Add<TextMeshProUGUI>("txt_permissions_password_description", permissions);
        settings.IF_Klasse = Add<TMP_InputField>("IF_Klasse", permissions);
        settings.IF_Klasse_Placeholder = Add<TextMeshProUGUI>("IF_Klasse_Placeholder", settings.IF_Klasse.gameObject);
        settings.IF_Password = Add<TMP_InputField>("IF_Password", permissions);
        settings.Image_btSavePerms = Add<Image>("Image_btSavePerms", permissions);
        settings.txt_Error = Text("txt_Error", permissions, string.Empty);
        settings.txt_Error.color = new Color(1, 0, 0, 1);
        settings.txt_Success = Text("txt_Success", permissions, "Gespeichert");

        //  VERTRETUNGSPLAN  
        vertretungsplan = new GameObject("VertretungsplanManager").AddComponent<VertretungsplanManager>();
        vertretungsplan.vertretungsplanUrl = vertretungsplanUrl;
        // Both fields name the one plan screen, as settings and plan name the one main menu.
        vertretungsplan.MainMenuScreen = mainMenu;
        vertretungsplan.VertretungsplanScreen = vertretungsplan.vertretungsplanScreen = planScreen;
        vertretungsplan.txt_VetretungsplanSpecification = Add<TextMeshProUGUI>("txt_VetretungsplanSpecification", planScreen);
        // Kept as a GameObject and switched by activeSelf, because Run waits on exactly that: a
        // command returns once this object is inactive.
        vertretungsplan.txt_loading = Text("txt_loading", planScreen, "Lädt ...").gameObject;
        // Must start inactive: RunUntil checks it before taking work, and if it stayed active with
        // nothing posted, Take would block forever.
        vertretungsplan.txt_loading.SetActive(false);
        vertretungsplan.txt_loadingFailed = Text("txt_loadingFailed", planScreen, "Laden fehlgeschlagen");
        // Switched by enabled, not activeSelf, so Show keeps printing the line as "(off)" instead
        // of dropping it.
        vertretungsplan.txt_loadingFailed.enabled = false;
        vertretungsplan.ScrollView_Vertretungsplan = Add<ScrollRect>("ScrollView_Vertretungsplan", planScreen);

        // Prefabs: assets outside the scene, so under no screen.
        vertretungsplan.scrollviewLayoutGroupPrefab_vertretungsplan = Add<VerticalLayoutGroup>("scrollviewLayoutGroupPrefab_vertretungsplan", null);
        vertretungsplan.field_Änderungen = new GameObject("field_Änderungen");
        // The six column texts are children in this order, and GetComponentsInChildren returns
        // them in hierarchy order, which the tests' expected lists follow.
        foreach (string column in new[] { "klasse", "stunde", "fach", "lehrer", "raum", "info" })
            Add<TextMeshProUGUI>("txt_" + column, vertretungsplan.field_Änderungen);
        vertretungsplan.txt_vertretungsplan_subtitle = Add<TextMeshProUGUI>("txt_vertretungsplan_subtitle", null);
        vertretungsplan.txt_vertretungsplan_informationen = Add<TextMeshProUGUI>("txt_vertretungsplan_informationen", null);
        vertretungsplan.txt_vertretungsplan_keineänderungen = Text("txt_vertretungsplan_keineänderungen", null, "Keine Änderungen für deine Klasse");

        //  ANIMATION  
        uiAnimation = new GameObject("UiAnimationManager").AddComponent<UiAnimationManager>();
    }

    /// <summary>
    /// One command: "handler [arguments]" or "type field text"; returns what the screen shows
    /// after it, or a short error.
    /// </summary>
    public string Run(string line)
    {
        // At most two parts: the first word names the command and the rest stays whole with its
        // spaces, e.g. "type IF_Username Anna" gives "type" and "IF_Username Anna".
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        if (words[0] == "type")
            return TypeInto(rest);

        // DeclaredOnly keeps inherited MonoBehaviour methods from matching; when more than one
        // manager declares the name, the first in this order wins.
        MonoBehaviour target = new MonoBehaviour[] { settings, vertretungsplan, uiAnimation, account }
            .FirstOrDefault(manager => manager.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
        if (target == null)
            return "unknown handler: " + words[0] + "\n";
        MethodInfo handler = target.GetType().GetMethod(words[0]);

        ParameterInfo[] parameters = handler.GetParameters();
        // One piece per non-Animator parameter, so the last piece keeps the remainder with its
        // spaces; an empty rest gives no pieces, where splitting it would give one empty piece.
        string[] texts = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ' }, parameters.Count(p => p.ParameterType != typeof(Animator)));
        int next = 0;
        // Filled in parameter order: Animator parameters take switchAnimator without using text,
        // others take the next piece, then their default, then an empty string;
        // "SetVertretungsPlan donnerstag 5a" passes "donnerstag" and "5a" through Parse.
        object[] arguments = parameters.Select(p =>
            p.ParameterType == typeof(Animator) ? switchAnimator
            : next < texts.Length ? Parse(p.ParameterType, texts[next++])
            : p.HasDefaultValue ? p.DefaultValue
            : string.Empty).ToArray();

        string error = string.Empty;
        // The handler's awaits capture the current context, so installing mainThread brings their
        // continuations back to this thread; the previous context is restored in finally.
        SynchronizationContext previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(mainThread);
        try
        {
            // Invoke returns when the handler finishes or, for an async handler, at its first
            // await that is not yet complete.
            handler.Invoke(target, arguments);
            // A plan load goes on after its first await; the loading text goes off at its end.
            mainThread.RunUntil(() => !vertretungsplan.txt_loading.activeSelf);
        }
        catch (TargetInvocationException e)
        {
            // Only exceptions thrown while Invoke runs arrive wrapped here; the message is put
            // ahead of the screen listing.
            error = "error: " + e.InnerException.Message + "\n";
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
        return error + Show();
    }

    string TypeInto(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, 2);
        // GetComponentsInChildren without an argument skips inactive objects, so a hidden field is
        // reported as unknown.
        TMP_InputField field = roots.SelectMany(root => root.GetComponentsInChildren<TMP_InputField>())
            .FirstOrDefault(f => f.gameObject.name == words[0]);
        if (field == null)
            return "unknown input field: " + words[0] + "\n";
        // Characters go in one at a time, like keystrokes, so the field's validator can refuse
        // each; a name with no text after it appends nothing.
        foreach (char ch in words.Length > 1 ? words[1] : string.Empty)
            field.Append(ch);
        return Show();
    }

    static object Parse(Type type, string text)
    {
        // Enum.Parse takes a member name or a number, so "1" works for an enum parameter as well
        // as its name; the invariant culture below keeps "2" or "false" independent of the
        // machine's locale.
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The active objects of the scene in order, each with its text and colour, input, button,
    /// image colour or animator bools.
    /// </summary>
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject root in roots)
            Show(root.transform, 0, screen);
        return screen.ToString();
    }

    static void Show(Transform transform, int depth, StringBuilder screen)
    {
        // An inactive object ends the walk for its whole subtree, so children of a hidden screen
        // are never printed, even if they are active themselves.
        if (!transform.gameObject.activeSelf)
            return;
        screen.Append(new string(' ', 2 * depth)).Append(transform.gameObject.name);
        TMP_Text text = transform.GetComponent<TMP_Text>();
        if (text != null)
            screen.Append(text.enabled ? " \"" + text.text.Replace("\n", "\\n") + "\" " + text.color : " (off)");
        TMP_InputField input = transform.GetComponent<TMP_InputField>();
        if (input != null)
            screen.Append(" [input \"" + input.text + "\"]");
        Button button = transform.GetComponent<Button>();
        if (button != null)
            screen.Append(button.enabled ? " [button]" : " [button disabled]");
        Image image = transform.GetComponent<Image>();
        if (image != null)
            screen.Append(" [image " + image.color + "]");
        Animator animator = transform.GetComponent<Animator>();
        if (animator != null)
            screen.Append(" [MouseEnter=" + animator.GetBool("MouseEnter") + " on=" + animator.GetBool("on") + "]");
        screen.AppendLine();
        foreach (Transform child in transform)
            Show(child, depth + 1, screen);
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent?.transform);
        return child;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new() => Child(name, parent).AddComponent<T>();

    static TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static Button NewButton(string name, GameObject parent, string label)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        Text("Text", button.gameObject, label);
        return button;
    }

    /// <summary>
    /// Runs the continuations posted to it on the thread that waits, as Unity's player loop.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        /// <summary>
        /// Every posted callback is queued instead of run, so it runs only inside RunUntil on the
        /// waiting thread; the collection accepts adds from any thread.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) => posted.Add(() => callback(state));

        public void RunUntil(Func<bool> done)
        {
            // done is checked before each item, so the loop stops as soon as the condition holds,
            // and Take blocks while the queue is empty until some thread posts.
            while (!done())
                posted.Take()();
        }
    }
}
