/*
 * Drives the player end to end with the shipped data: the tests reset the static game state, send
 * Player.Do the same typed commands a user would, and check the screen through GameObject.Find and
 * the lines the engine printed. Engine, PlayerPrefs, the XMLReader dictionaries, the UI culture
 * and the error writer are all static, so tests run one at a time. The quiz helper plays a whole
 * quiz by reading the asked sound from the printed log and tapping the picture with the same name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // A clean start of the player with the shipped data, in memory, up to its first screen.
    private static void Start(string uiCulture = "en-US", string storedLanguage = null, string bundleFolder = null)
    {
        // Cleared first because the dictionaries are static and would still hold the previous
        // test's entries.
        XMLReader.XMLData.Clear();
        XMLReader.XMLDataTranslation.Clear();
        // Application.systemLanguage takes this culture's English name up to " (", so "pl-PL"
        // gives "Polish".
        CultureInfo.CurrentUICulture = new CultureInfo(uiCulture);
        Application.streamingAssetsPath = bundleFolder ?? Path.Combine(Player.DataFolder, "StreamingAssets");
        // A null file keeps PlayerPrefs in memory only: earlier values are dropped and nothing is
        // written to disk.
        PlayerPrefs.Open(null);
        if (storedLanguage != null)
            PlayerPrefs.SetString("language", storedLanguage);
        Player.Start();
    }

    private static void StartMenu()
    {
        Start();
        Player.Settle();
    }

    /// <summary>
    /// Find returns only active objects, so asking for a hidden one throws a NullReferenceException
    /// here.
    /// </summary>
    private static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Null when the image is disabled or has no sprite; otherwise the sprite's file name without
    /// its extension.
    /// </summary>
    private static string Shown(string name) => Get<Image>(name).enabled ? Get<Image>(name).sprite?.name : null;

    private static string Setting(string key) => XMLReader.XMLData["AssetNames"][key];

    private static bool Opened(string url) => Engine.Printed.Contains("open " + url);

    private static string StarsKey(string gallery) => "gallerybundlegalleryEnglish" + gallery;

    // Plays gallery 0's quiz to its end, tapping wrongTaps wrong pictures in all, three a question at most.
    private static void PlayQuiz(int wrongTaps)
    {
        Player.Do("click Gallery0");
        Player.Do("click Quiz");
        int questions = 0;
        while (GameObject.Find("Quiz") != null)
        {
            questions++;
            // Each question is asked through PlayDelayed, which prints "play NAME after N s"; the
            // number of such lines and the word after "play" in the latest one identify the
            // current question.
            int asks = Engine.Printed.Count(l => l.Contains(" after "));
            string asked = Engine.Printed.Last(l => l.Contains(" after ")).Split(' ')[1];
            string[] answers = Enumerable.Range(0, 4).Select(i => "Answer" + i).ToArray();
            Assert.Equal(4, answers.Select(Shown).Distinct().Count());
            // Exactly one answer picture must carry the asked sound's name.
            string right = Assert.Single(answers, a => Shown(a) == asked);
            // At most three wrong taps a question, so with 6 the first two questions take three
            // each and the rest take none.
            foreach (string wrong in answers.Where(a => a != right).Take(Math.Min(3, wrongTaps)).ToList())
            {
                Player.Do("click " + wrong);
                wrongTaps--;
                Assert.False(Get<Button>(wrong).interactable);
                Assert.True(Get<Image>("Wrong" + wrong[^1]).enabled);
            }
            Player.Do("click " + right);
            // The right tap must not ask another question at once.
            Assert.Equal(asks, Engine.Printed.Count(l => l.Contains(" after ")));
            // Taps while waiting for the next question count for nothing.
            Player.Do("click " + right);
            Player.Do("click " + answers.First(a => a != right));
            // The loop ends once the congrats scene has replaced the quiz.
            Player.Do("wait 1");
        }
        Assert.Equal(int.Parse(Setting("QuizSize")), questions);
        Assert.NotNull(GameObject.Find("Congrats"));
    }

    [Fact]
    public void StartShowsLoadingTextThenOpensMenu()
    {
        Start();
        // Before any Settle, the loading scene has run one frame: under en-US the language is
        // English and the loading text is shown.
        Assert.Equal("English", PlayerPrefs.GetString("language"));
        Assert.Equal("Loading...", Get<Text>("LoadingMessage").text);
        Player.Settle();
        Assert.Null(GameObject.Find("Loader"));
        Assert.NotNull(GameObject.Find("Menu"));
    }

    [Fact]
    public void MenuShowsGalleriesStoredStarsAndTimedTip()
    {
        Start();
        // Set between Start and Settle, so the menu built during Settle reads it; gallery 0 has no
        // entry and shows no stars.
        PlayerPrefs.SetInt(StarsKey("1"), 2);
        Player.Settle();
        Assert.Equal("Animals", Get<Text>("Gallery0Name").text);
        Assert.Equal("Vehicles", Get<Text>("Gallery1Name").text);
        Assert.Equal("menu_vehicles", Shown("Gallery1"));
        Assert.Null(Shown("Gallery0Stars"));
        Assert.Equal("star2", Shown("Gallery1Stars"));
        Assert.False(Get<Text>("TapirSay").enabled);
        // The tip is hidden at first, appears within four seconds, and its cloud is gone eight
        // seconds later.
        Player.Do("wait 4");
        Assert.True(Get<Text>("TapirSay").enabled);
        Assert.Equal("Tap a picture!", Get<Text>("TapirSay").text);
        Player.Do("wait 8");
        Assert.False(Get<Image>("TapirCloud").enabled);
        Player.Do("click Tapir");
        Assert.True(Opened(Setting("MainMenuURL")));
    }

    [Fact]
    public void LanguageChoiceColoursInfoRateAndMenu()
    {
        StartMenu();
        Player.Do("click Languages");
        Assert.Equal(Color.red, Get<Text>("English").color);
        Player.Do("click Polish");
        Assert.Equal("Polish", PlayerPrefs.GetString("language"));
        Assert.Equal(Color.red, Get<Text>("Polish").color);
        Assert.Equal(Color.gray, Get<Text>("English").color);
        Player.Do("click Info");
        Assert.Equal(XMLReader.XMLData["Polish"]["AndroidRateAppText"], Get<Text>("RateAppText").text);
        Player.Do("click RateApp");
        Assert.True(Opened(Setting("AndroidRateAppUrl")));
        Player.Do("click Info");
        Assert.Null(GameObject.Find("RateAppText"));
        Player.Do("click Back");
        // Going back rebuilds the menu, whose gallery names now come from the Polish data.
        Assert.Equal("Zwierzęta", Get<Text>("Gallery0Name").text);
    }

    [Fact]
    public void GalleryLabelsWrapAroundAndShowAdOnce()
    {
        StartMenu();
        Player.Do("click Gallery0");
        string[] pictures = Setting("0").Split(',');
        string first = Shown("Picture");
        Assert.Equal(XMLReader.XMLDataTranslation["English"]["0"][first].ToUpper(), Get<Text>("Label").text);
        Assert.Contains("play " + first, Engine.Printed);
        // A full round each way passes both ends and comes back to the first picture.
        foreach (string button in new[] { "Next", "Prev" })
        {
            var seen = Enumerable.Range(0, pictures.Length).Select(_ =>
            {
                Player.Do("click " + button);
                return Shown("Picture");
            }).ToList();
            Assert.Equal(pictures.OrderBy(p => p), seen.OrderBy(p => p));
            Assert.Equal(first, seen.Last());
        }
        Assert.Single(Engine.Printed, "ad " + Setting("AndroidadUnitId"));
    }

    [Fact]
    public void QuizMarksWrongTapsAndStoresStars()
    {
        StartMenu();
        PlayQuiz(1);
        // One wrong tap in the whole quiz still earns two stars.
        Assert.Equal(2, PlayerPrefs.GetInt(StarsKey("0")));
        Assert.Equal("star2", Shown("Stars"));
        Player.Do("click Menu");
        Assert.Equal("star2", Shown("Gallery0Stars"));
    }

    /// <summary>
    /// Together with the single wrong tap above: 0 wrong taps give 3 stars, 1 gives 2, 6 give 1 and
    /// 10 give 0.
    /// </summary>
    [Theory]
    [InlineData(0, 3)]
    [InlineData(6, 1)]
    [InlineData(10, 0)]
    public void QuizStarBands(int wrongTaps, int stars)
    {
        StartMenu();
        PlayQuiz(wrongTaps);
        Assert.Equal(stars, PlayerPrefs.GetInt(StarsKey("0")));
    }

    [Fact]
    public void CongratsShowsStoredRankAndSharesFeed()
    {
        StartMenu();
        // Sets the chosen gallery and its stars directly, then loads the congrats scene without
        // playing a quiz.
        LoadOnClick.galleryName = "1";
        PlayerPrefs.SetInt(StarsKey("1"), 1);
        SceneManager.LoadScene(5);
        Player.Settle();
        Assert.Equal("star1", Shown("Stars"));
        Player.Do("click Share");
        string feed = Engine.Printed.Last();
        Assert.StartsWith("open https://www.facebook.com/dialog/feed?", feed);
        // Spaces in the shared text are sent as %20.
        Assert.Contains("&link=" + Setting("FacebookUrl") + "&name=Picture%20Gallery&description=I%20got%20stars", feed);
    }

    [Fact]
    public void ExitButtonAndBackKeyQuit()
    {
        StartMenu();
        Player.Do("click Exit");
        Assert.True(Engine.Quitting);
        // A new StartMenu clears Quitting again through Engine.Open.
        StartMenu();
        Assert.False(Engine.Quitting);
        Player.Do("key escape");
        Assert.True(Engine.Quitting);
    }

    /// <summary>
    /// pl-PL finds Polish in the data; under ja-JP, and with an unknown stored language, the test
    /// expects English.
    /// </summary>
    [Theory]
    [InlineData("pl-PL", null, "Polish")]
    [InlineData("ja-JP", null, "English")]
    [InlineData("pl-PL", "Klingon", "English")]
    public void LanguageComesFromSystemOrFallsBackToEnglish(string uiCulture, string stored, string language)
    {
        Start(uiCulture, stored);
        Assert.Equal(language, PlayerPrefs.GetString("language"));
        Assert.Equal(XMLReader.XMLData[language]["LoadingMessageText"], Get<Text>("LoadingMessage").text);
    }

    [Fact]
    public void MissingBundleKeepsLoadingScreenWithError()
    {
        var errors = new StringWriter();
        // Debug.LogError writes to standard error, so redirecting it captures the loader's
        // message.
        Console.SetError(errors);
        // An empty temporary folder holds no bundle, so the download reports an error and the
        // loading screen stays.
        Start(bundleFolder: Directory.CreateTempSubdirectory().FullName);
        Player.Settle();
        Assert.NotNull(GameObject.Find("Loader"));
        Assert.Contains("error: cannot load", errors.ToString());
    }

    [Fact]
    public void XmlReaderSortsTheThreeKindsOfChild()
    {
        XMLReader.XMLData.Clear();
        XMLReader.XMLDataTranslation.Clear();
        // LanguageName gives the language key, a plain child is stored by its tag, a child with
        // gallery_id_c is stored under that id, and a child with gallery_id holds per-item
        // translations.
        new XMLReader(new TextAsset("<r><InformationGroup><LanguageName>L</LanguageName><Plain>p</Plain>"
            + "<G gallery_id_c=\"7\">a,b</G><T gallery_id=\"7\"><I name=\"a\">A</I></T></InformationGroup></r>"));
        Assert.Equal("p", XMLReader.XMLData["L"]["Plain"]);
        Assert.Equal("a,b", XMLReader.XMLData["L"]["7"]);
        Assert.Equal("A", XMLReader.XMLDataTranslation["L"]["7"]["a"]);
        // The translation child appears only in XMLDataTranslation, not as a plain entry.
        Assert.False(XMLReader.XMLData["L"].ContainsKey("T"));
    }
}
