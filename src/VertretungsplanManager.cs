/*
 * Downloads a substitution plan as XML for a chosen weekday and builds its entries into a scroll
 * view. LoadVertretungsplan opens the screen and starts SetVertretungsPlan for tomorrow with the
 * stored class, unless a plan is already loaded and no reload is requested; the static
 * vertretungsplanIsLoaded flag, which SettingsManager clears when the class changes, decides this.
 * SetVertretungsPlan saves the file under Application.dataPath, reads it, deletes it, and shows
 * the header title, matching change rows and footnotes. OpenVertretungsplanInWebMethod builds the
 * same address and passes it to Process.Start.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VertretungsplanManager : MonoBehaviour
{

    //  MAINMENU VARIABLES  
    public GameObject MainMenuScreen;
    public GameObject VertretungsplanScreen;
    /// <summary>
    /// Template cloned once for each matching change row; its text children are filled by matching
    /// their object names.
    /// </summary>
    public GameObject field_Änderungen;



    //  MAINMENU TEXT  
    public TextMeshProUGUI txt_VetretungsplanSpecification;
    public TextMeshProUGUI txt_vertretungsplan_subtitle;
    /// <summary>
    /// Template cloned for the footnote text block.
    /// </summary>
    public TextMeshProUGUI txt_vertretungsplan_informationen;
    /// <summary>
    /// Shown directly when the last load found no changes, and also cloned into the list as a row
    /// when a main section matches nothing.
    /// </summary>
    public TextMeshProUGUI txt_vertretungsplan_keineänderungen;
    /// <summary>
    /// Enabled when no network is available or the download throws, and disabled after a successful
    /// download.
    /// </summary>
    public TextMeshProUGUI txt_loadingFailed;

    //  EXTRA VARIABLES  
    public GameObject txt_loading;
    public GameObject vertretungsplanScreen; // for load animator purposes
    /// <summary>
    /// A fresh copy of this prefab becomes the scroll content on each load, after the previous copy
    /// is destroyed.
    /// </summary>
    public VerticalLayoutGroup scrollviewLayoutGroupPrefab_vertretungsplan;
    public ScrollRect ScrollView_Vertretungsplan;
    // The plan's address up to the day; the day's code and ".xml" follow, e.g. pMo.xml.
    public string vertretungsplanUrl = "https://substitutions.example/plan/p";

    //  Todays vertetungsplan is loaded
    public static bool vertretungsplanIsLoaded = false; 



    /// <summary>
    /// Open the Vertretungsplan Screen in Programm
    /// </summary>
    public void LoadVertretungsplan(bool isReload)
    {
        this.vertretungsplanScreen.SetActive(true);
        this.MainMenuScreen.SetActive(false);

        // SetVertretungsPlan is async and not awaited here, so this method returns while the plan
        // is still loading; the screen is already visible.
        if(isReload || !vertretungsplanIsLoaded)
            SetVertretungsPlan(Wochentage.morgen, AccountManager.GetJson().klasse);
    }

    /// <summary>
    /// Open the Vertretungsplan Website
    /// </summary>
    public void OpenVertretungsplanInWeb()
    {
        OpenVertretungsplanInWebMethod(Wochentage.morgen);
    }

    /// <summary>
    /// Order matters: the network check runs before the old list is destroyed, so an offline
    /// attempt leaves the previous plan on screen, while a failed download happens after the new
    /// empty list is in place.
    /// </summary>
    public async Task SetVertretungsPlan(Wochentage wochentag = Wochentage.morgen, string requestedKlasse = "")
    {
        //  Loading animation  
        this.txt_loading.SetActive(true);


        //  jump to next frame
        await Task.Delay(1);

        //  Internet lost during loading
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            // Shows the failure text and stops without touching the current list or the loaded
            // flag.
            this.txt_loadingFailed.enabled = true;
            this.txt_loading.SetActive(false);
            return;
        }


        //  Destroy alte content / Vertretungsplaner Generell
        if (ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>() != null)
            GameObject.Destroy(ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>().gameObject);


        //  Instantiate Layout  
        GameObject scrollviewLayoutGroup_vertretungsplan = Instantiate(this.scrollviewLayoutGroupPrefab_vertretungsplan.gameObject, ScrollView_Vertretungsplan.transform);
        // Pointing the ScrollRect at the new layout group makes scrolling act on this load's rows.
        ScrollView_Vertretungsplan.content = scrollviewLayoutGroup_vertretungsplan.GetComponent<RectTransform>();

    








        // Dictionaries
        Dictionary<string, float> weekDays = new Dictionary<string, float>();
        weekDays.Add("Mo", 1);
        weekDays.Add("Di", 2);
        weekDays.Add("Mi", 3);
        weekDays.Add("Do", 4);
        weekDays.Add("Fr", 5);
        weekDays.Add("Sa", 5);
        weekDays.Add("So", 5);

        Dictionary<string, string> weekDaysEng = new Dictionary<string, string>();
        // Maps the first three letters of the English DayOfWeek name to the German code; e.g.
        // tomorrow Thursday gives "Thursday".Remove(3) = "Thu", then "Do".
        weekDaysEng.Add("Mon", "Mo");
        weekDaysEng.Add("Tue", "Di");
        weekDaysEng.Add("Wed", "Mi");
        weekDaysEng.Add("Thu", "Do");
        weekDaysEng.Add("Fri", "Fr");
        weekDaysEng.Add("Sat", "Sa");
        weekDaysEng.Add("Sun", "So");

        // Wochentag that is requested
        string wochentagKürzel;
        // morgen uses tomorrow's date; any other value uses the first two letters of the enum
        // name, the first in upper case, e.g. montag gives "Mo".
        if (wochentag == Wochentage.morgen)
            wochentagKürzel = weekDaysEng[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        else
            wochentagKürzel = char.ToUpper(wochentag.ToString()[0]) + wochentag.ToString().Substring(1, 1);

        // KEIN VERTRETUNGSPLAN AN WOCHENENDE
        if (wochentagKürzel == "Sa" || wochentagKürzel == "So")
            wochentagKürzel = "Mo";


        // Because the weekend step turns Sa and So into Mo, fetching tomorrow's plan on a Friday,
        // Saturday or Sunday requests the Monday file.
        string url = vertretungsplanUrl + wochentagKürzel + ".xml";
        string filepath = Path.Combine(Application.dataPath, "Vertretungsplan.xml"); // download path



        //  download and save file  
        using (WebClient client = new WebClient())
        {
            try
            {
                // DownloadFile is synchronous; any exception shows the failure text and returns,
                // leaving the new empty list visible and the loaded flag unchanged.
                client.DownloadFile(url, filepath);
                this.txt_loadingFailed.enabled = false;
                this.txt_loading.SetActive(false);
            }
            catch
            {
                this.txt_loadingFailed.enabled = true;
                this.txt_loading.SetActive(false);
                return;
            }
        }








        //  VERTRETUNGSPLAN DISPLAY
        string klasse = "";
        string stunde = "";
        string fach = "";
        string lehrer = "";
        string raum = "";
        string info = "";
        // Counts matching rows over the whole document; it decides whether the heading, the
        // per-section no-change row and the final no-change text appear.
        int changes = 0;

        // XML 
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched
        // while it loads.
        doc.XmlResolver = null;
        doc.Load(filepath);
        XmlNode node = doc.DocumentElement;
        // The file is removed right after parsing; the parsed document stays in memory for the
        // loop below.
        File.Delete(filepath);

        // interprete every document
        foreach (XmlNode xmlNode in node.ChildNodes)
        {

            // display header -> date
            if (xmlNode.Name == "kopf")
            {
                // The titel element fills the heading, prefixed by the requested class when one is
                // given, e.g. "7b - " followed by the title.
                foreach (XmlNode kopfXmlNode in xmlNode.ChildNodes)
                {
                    if (kopfXmlNode.Name == "titel")
                    {
                        if(requestedKlasse == "")
                            txt_VetretungsplanSpecification.text = kopfXmlNode.InnerText;
                        else
                            txt_VetretungsplanSpecification.text = requestedKlasse + " - " + kopfXmlNode.InnerText;
                    }
                }
            }



            // display changes 
            if (xmlNode.Name == "haupt")
            {
                foreach (XmlNode hauptXmlNode in xmlNode.ChildNodes)
                {
                    // A row matches when its first child's text contains requestedKlasse as a
                    // substring, so "7" matches "7a" as well as "17b", and an empty class matches
                    // every row.
                    if (hauptXmlNode.ChildNodes.Item(0).InnerText.Contains(requestedKlasse))
                    {
                        // The heading is added only before the first matching row.
                        if (changes == 0)
                        {
                            TextMeshProUGUI subtitleÄnderungen = Instantiate(txt_vertretungsplan_subtitle, scrollviewLayoutGroup_vertretungsplan.transform);
                            subtitleÄnderungen.text = "Änderungen";
                            subtitleÄnderungen.color = AppearanceManager.SetColor(Color.black, Color.white);
                        }


                        // save changes information in variable
                        klasse = hauptXmlNode.ChildNodes.Item(0).InnerText;
                        // Cells are read by position: 0 class, 1 hour, 2 subject, 3 teacher, 4
                        // room, 5 info.
                        stunde = hauptXmlNode.ChildNodes.Item(1).InnerText;
                        fach = hauptXmlNode.ChildNodes.Item(2).InnerText;
                        lehrer = hauptXmlNode.ChildNodes.Item(3).InnerText;
                        raum = hauptXmlNode.ChildNodes.Item(4).InnerText;
                        info = hauptXmlNode.ChildNodes.Item(5).InnerText;


                        // adapt InnerText for better readability
                        if (stunde.Length == 0)
                            stunde = "----";
                        // Empty hour, subject, teacher and room are shown as ----, while an empty
                        // class or info stays blank.
                        if (fach.Length == 0)
                            fach = "----";
                        if (lehrer.Length == 0)
                            lehrer = "----";
                        if (raum.Length == 0)
                            raum = "----";


                        // create field and set values
                        GameObject currentField = Instantiate(field_Änderungen, scrollviewLayoutGroup_vertretungsplan.transform, false);

                        // Each text child gets a value when its lowercased object name contains a
                        // field key, and every child gets the theme colour whether or not it
                        // matched.
                        foreach (TMP_Text child in currentField.GetComponentsInChildren<TMP_Text>())
                        {
                            if (child.gameObject.name.ToLower().Contains("klasse"))
                                child.text = klasse;
                            if (child.gameObject.name.ToLower().Contains("stunde"))
                                child.text = stunde;
                            if (child.gameObject.name.ToLower().Contains("fach"))
                                child.text = fach;
                            if (child.gameObject.name.ToLower().Contains("lehrer"))
                                child.text = lehrer;
                            if (child.gameObject.name.ToLower().Contains("raum"))
                                child.text = raum;
                            if (child.gameObject.name.ToLower().Contains("info"))
                                child.text = info;


                            child.color = AppearanceManager.SetColor(Color.black, Color.white);
                        }

                        changes++;
                    }
                }
                // Checked at the end of each haupt section: if nothing has matched so far, a copy
                // of the no-change text is added to the list.
                if (changes == 0)
                {
                    TextMeshProUGUI subtitleKeineÄnderungen = Instantiate(txt_vertretungsplan_keineänderungen, scrollviewLayoutGroup_vertretungsplan.transform);
                    // The text is cloned from txt_vertretungsplan_keineänderungen, which the end of
                    // the last load switched off if that plan had changes.
                    subtitleKeineÄnderungen.enabled = true;
                    subtitleKeineÄnderungen.color = AppearanceManager.SetColor(Color.black, Color.white);
                }
            }



            // display footnotes
            string zusÄndText = string.Empty;
            // The footnote text is reset for every child node; a fuss node joins its children's
            // texts, each followed by a newline.
            if (xmlNode.Name == "fuss")
            {
                foreach (XmlNode fußXmlNode in xmlNode.ChildNodes)
                    zusÄndText += fußXmlNode.InnerText + "\n";


                // Heading and text are added only when the fuss node contributed at least one
                // child.
                if (zusÄndText != string.Empty)
                {
                    TextMeshProUGUI subtitleZusÄnd = Instantiate(txt_vertretungsplan_subtitle, scrollviewLayoutGroup_vertretungsplan.transform);
                    subtitleZusÄnd.text = "Zusätzliche Informationen";
                    subtitleZusÄnd.color = AppearanceManager.SetColor(Color.black, Color.white);


                    TextMeshProUGUI subtextZusÄnd = Instantiate(txt_vertretungsplan_informationen, scrollviewLayoutGroup_vertretungsplan.transform);
                    subtextZusÄnd.text = zusÄndText;
                    subtextZusÄnd.color = AppearanceManager.SetColor(Color.black, Color.white);
                }
            }
        }





        // Wenn keine änderungen
        if (changes == 0)
            txt_vertretungsplan_keineänderungen.enabled = true;
        else
            txt_vertretungsplan_keineänderungen.enabled = false;

        // The loaded flag is set only here, after a full load; offline or failed attempts leave it
        // as it was, so LoadVertretungsplan tries again unless an earlier load already succeeded.
        this.txt_loading.SetActive(false);
        vertretungsplanIsLoaded = true;
    }

    /// <summary>
    /// Builds the same day code and address as SetVertretungsPlan and passes the URL to
    /// Process.Start, without any network check or download.
    /// </summary>
    public void OpenVertretungsplanInWebMethod(Wochentage wochentag = Wochentage.morgen)
    {
        // Dictionaries
        Dictionary<string, float> weekDays = new Dictionary<string, float>();
        weekDays.Add("Mo", 1);
        weekDays.Add("Di", 2);
        weekDays.Add("Mi", 3);
        weekDays.Add("Do", 4);
        weekDays.Add("Fr", 5);
        weekDays.Add("Sa", 5);
        weekDays.Add("So", 5);

        Dictionary<string, string> weekDaysEng = new Dictionary<string, string>();
        weekDaysEng.Add("Mon", "Mo");
        weekDaysEng.Add("Tue", "Di");
        weekDaysEng.Add("Wed", "Mi");
        weekDaysEng.Add("Thu", "Do");
        weekDaysEng.Add("Fri", "Fr");
        weekDaysEng.Add("Sat", "Sa");
        weekDaysEng.Add("Sun", "So");

        // Wochentag that is requested
        string wochentagKürzel;
        if (wochentag == Wochentage.morgen)
            wochentagKürzel = weekDaysEng[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        else
            wochentagKürzel = char.ToUpper(wochentag.ToString()[0]) + wochentag.ToString().Substring(1, 1);

        // KEIN VERTRETUNGSPLAN AN WOCHENENDE
        if (wochentagKürzel == "Sa" || wochentagKürzel == "So")
            wochentagKürzel = "Mo";


        string url = vertretungsplanUrl + wochentagKürzel + ".xml";

        System.Diagnostics.Process.Start(url);
    }



    /// <summary>
    /// morgen means tomorrow's date; every other value gives a code from the first two letters of
    /// its name, e.g. dienstag gives "Di" and donnerstag gives "Do".
    /// </summary>
    public enum Wochentage
    {
        morgen,
        montag,
        dienstag,
        mittwoch,
        donnerstag,
        freitag,
    }



}
