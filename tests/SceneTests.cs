using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

[CollectionDefinition("scene")]
public class SceneCollection : ICollectionFixture<Folders> { }

/// <summary>
/// A temporary folder for the settings (the user's configuration folder) and the plan files.
/// </summary>
public class Folders : IDisposable
{
    public readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    public string plans => Path.Combine(root, "plan");

    public Folders() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);

    public void Dispose() => Directory.Delete(root, true);
}

/// <summary>
/// Each test starts on a new scene with no stored settings and no plan files, as on a first start.
/// </summary>
[Collection("scene")]
public abstract class SceneTests
{
    protected readonly Folders folders;
    protected Scene scene;

    protected SceneTests(Folders folders)
    {
        this.folders = folders;
        if (Directory.Exists(folders.root))
            Directory.Delete(folders.root, true);
        Directory.CreateDirectory(folders.plans);
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        UiAnimationManager.ToggleFullscreen_Switch_is_on = false;
        UiAnimationManager.ToggleAutostart_is_on = false;
        Restart();
    }

    protected void Restart() => scene = new Scene(new Uri(Path.Combine(folders.plans, "p")).AbsoluteUri);

    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            string screen = scene.Run(line);
            Assert.False(screen.StartsWith("error") || screen.StartsWith("unknown"), screen);
        }
    }

    /// <summary>
    /// pMo.xml to pFr.xml, each titled with its day's code; a row is "klasse|stunde|fach|lehrer|raum|info".
    /// </summary>
    protected void WritePlans(params string[] rows)
    {
        foreach (string day in new[] { "Mo", "Di", "Mi", "Do", "Fr" })
            new XElement("plan",
                new XElement("kopf", new XElement("titel", day)),
                new XElement("haupt", rows.Select(row => new XElement("zeile", row.Split('|').Select(column => new XElement("spalte", column))))),
                new XElement("fuss", new XElement("zeile", "Fuss " + day)))
                .Save(Path.Combine(folders.plans, "p" + day + ".xml"));
    }
}
