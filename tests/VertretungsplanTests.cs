/*
 * Writes plan files, runs the load handlers through the scene and checks the screens, the
 * specification line and the texts under the scroll view's content.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using Xunit;

public class VertretungsplanTests : SceneTests
{
    public VertretungsplanTests(Folders folders) : base(folders) { }

    VertretungsplanManager plan => scene.vertretungsplan;

    /// <summary>
    /// Reads the enabled texts under the scroll view's content in hierarchy order, so texts that
    /// are switched off are left out of the list.
    /// </summary>
    string[] Liste() => plan.ScrollView_Vertretungsplan.content.gameObject.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled).Select(t => t.text).ToArray();

    // Tomorrow's plan; Saturday and Sunday give Monday's.
    static string Morgen => new[] { "Mo", "Mo", "Di", "Mi", "Do", "Fr", "Mo" }[(int)DateTime.Today.AddDays(1).DayOfWeek];

    [Fact]
    public void TomorrowsPlanListsTheOwnKlasse()
    {
        // Rows are klasse|stunde|fach|lehrer|raum|info; the 6c row must be filtered out, and the
        // empty cells of the second 5a row are expected as "----".
        WritePlans("5a|2|Mathe|Müller|R101|Vertretung", "6c|3|Bio|Weber|R012|", "5a|4||||entfällt");
        Run("SaveKlasse 5a", "LoadVertretungsplan false");

        Assert.True(plan.vertretungsplanScreen.activeSelf);
        Assert.False(plan.MainMenuScreen.activeSelf);
        Assert.Equal("5a - " + Morgen, plan.txt_VetretungsplanSpecification.text);
        Assert.Equal(new[] { "Änderungen",
                             "5a", "2", "Mathe", "Müller", "R101", "Vertretung",
                             "5a", "4", "----", "----", "----", "entfällt",
                             "Zusätzliche Informationen", "Fuss " + Morgen + "\n" }, Liste());
        Assert.False(plan.txt_loadingFailed.enabled);
        Assert.False(plan.txt_vertretungsplan_keineänderungen.enabled);
        Assert.True(VertretungsplanManager.vertretungsplanIsLoaded);
    }

    [Fact]
    public void NoMatchingRowShowsTheNoChangesText()
    {
        WritePlans("6c|3|Bio|Weber|R012|");
        // A load for 6c comes first, then one for 5a, so the no-changes case follows an earlier
        // successful list.
        Run("SaveKlasse 6c", "LoadVertretungsplan false", "SaveKlasse 5a", "LoadVertretungsplan false");
        Assert.Equal(new[] { plan.txt_vertretungsplan_keineänderungen.text, "Zusätzliche Informationen", "Fuss " + Morgen + "\n" }, Liste());
    }

    [Fact]
    public void AFailedDownloadShowsItAndRetriesNextTime()
    {
        // No plans are written before this load, so it fails.
        Run("LoadVertretungsplan false");
        Assert.True(plan.txt_loadingFailed.enabled);
        Assert.False(VertretungsplanManager.vertretungsplanIsLoaded);

        WritePlans("5a|2|Mathe|Müller|R101|");
        Run("LoadVertretungsplan false");
        Assert.False(plan.txt_loadingFailed.enabled);
        Assert.Contains("Mathe", Liste());
    }

    [Fact]
    public void AGivenWeekdayLoadsThatDaysFile()
    {
        WritePlans("5a|2|Mathe|Müller|R101|");
        Run("SetVertretungsPlan donnerstag 5a");
        Assert.Equal("5a - Do", plan.txt_VetretungsplanSpecification.text);
    }

    [Fact]
    public void SavingTheKlasseMakesTheNextOpenDownloadAgain()
    {
        WritePlans("5a|2|Mathe|Müller|R101|");
        Run("SaveKlasse 5a", "LoadVertretungsplan false");
        WritePlans("5a|2|Physik|Koch|R305|");
        // Without a new SaveKlasse this load is expected to keep the first plan, Mathe, even
        // though Physik is now written.
        Run("LoadVertretungsplan false");
        Assert.Contains("Mathe", Liste());

        Run("SaveKlasse 5a", "LoadVertretungsplan false");
        Assert.Contains("Physik", Liste());
    }
}
