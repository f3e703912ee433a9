// The start: does the Unity engine's part for the scripts in src/. It builds each of the six scenes
// as its scene file would, runs frames on the stand-in engine and takes typed commands as taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Holds Game.xml and the StreamingAssets folder that the bundles are read from; it sits beside
    /// the built program, not in the working directory.
    /// </summary>
    public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// Indexed by build index: a scene's position here is the number that LoadScene(int) takes, and
    /// LoadScene(string) looks names up in this array.
    /// </summary>
    private static readonly string[] _sceneNames = { "loading", "menu", "language", "gallery", "quiz", "congrats" };

    public static void Main()
    {
        // Set before the first scene is built, since the loading scene reads its bundles from this
        // folder.
        Application.streamingAssetsPath = Path.Combine(DataFolder, "StreamingAssets");
        // The file name is relative to the working directory, so the stored language and stars
        // carry over between runs started in the same place.
        PlayerPrefs.Open("PlayerPrefs.txt");
        Console.WriteLine("Commands: click NAME, key escape, wait SECONDS.");
        Start();
        Settle();
        string line;
        // Stops when a script quits the game or when standard input ends.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
            Do(line);
    }

    // Opens scene 0 and shows its first frame.
    public static void Start()
    {
        Engine.Open(_sceneNames, Build);
        Engine.Frame();
        Show();
    }

    public static void Do(string command)
    {
        // Splits only once, so everything after the first space, spaces included, is the argument;
        // a bare word gets an empty argument.
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                Click(argument);
                break;
            case "key":
                // Engine.Frame clears KeyDown at its end, so only this one frame's Update calls
                // see the key.
                Engine.KeyDown = argument;
                Engine.Frame();
                break;
            case "wait":
                // Each frame advances the clock by a fixed 0.125 s, so wait 1 from clock 2.0 runs
                // the eight frames from 2.0 up to 2.875.
                float end = Engine.Clock + float.Parse(argument, CultureInfo.InvariantCulture);
                while (Engine.Clock < end && !Engine.Quitting)
                    Engine.Frame();
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                // Returns before Settle, so an unknown command runs no frame and prints no screen.
                return;
        }
        Settle();
    }

    // Runs frames until only the clock can move the game on, then shows the screen.
    public static void Settle()
    {
        // Busy stays true while a scene load is pending or a routine is due by the current clock;
        // the loop ends once every remaining routine waits for a later time.
        while (Engine.Busy)
            Engine.Frame();
        // After Application.Quit the screen is not printed.
        if (!Engine.Quitting)
            Show();
    }

    private static void Click(string name)
    {
        // Among objects with this name, active ones come first (false sorts before true, and
        // OrderBy otherwise keeps creation order), and the first that has a Button wins, so an
        // active button beats a hidden one of the same name.
        Button button = Engine.Objects.Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null)
            Console.WriteLine("no button named " + name);
        else if (button.gameObject.activeInHierarchy && button.interactable)
            button.onClick();
        // A frame runs either way, so even an ignored tap moves the clock one step.
        Engine.Frame();
    }

    private static void Show()
    {
        // Prints one line per active object that has an enabled Text, an enabled Image or any
        // Button, such as "Tapir: button".
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var parts = new List<string>();
            Text text = o.GetComponent<Text>();
            if (text != null && text.enabled)
                parts.Add("\"" + text.text + "\"" + (text.color != null ? " " + text.color : ""));
            Image image = o.GetComponent<Image>();
            if (image != null && image.enabled)
                parts.Add(("image " + image.sprite?.name).Trim());
            Button button = o.GetComponent<Button>();
            if (button != null)
                parts.Add(button.interactable ? "button" : "button (can't be pressed)");
            if (parts.Count > 0)
                Console.WriteLine(o.name + ": " + string.Join(", ", parts));
        }
        // A blank line separates one screen from the next.
        Console.WriteLine();
    }

    /// <summary>
    /// Called by Engine.Frame with the pending scene's index after the old scene's objects,
    /// routines and started set are cleared; Awake and Start for everything built here follow in
    /// that same frame. It creates the objects and wires the script fields and button handlers that
    /// the scene file would.
    /// </summary>
    private static void Build(int scene)
    {
        switch (scene)
        {
            case 0:
                LoadAssetsBundle loader = new GameObject("Loader").AddComponent<LoadAssetsBundle>();
                // The XML comes from the data folder as a file, not from a bundle.
                loader._XMLDocument = new TextAsset(File.ReadAllText(Path.Combine(DataFolder, "Game.xml")));
                loader._loadingMessage = AddText("LoadingMessage");
                loader._downloadProgressText = AddText("DownloadProgress");
                break;
            case 1:
                LoadOnClick menuNavigation = Navigation();
                MenuHandling menu = new GameObject("Menu").AddComponent<MenuHandling>();
                menu._galleryNameTextList = new List<Text>();
                menu._galleryButtonList = new List<Button>();
                menu._galleryImageList = new List<Image>();
                // Reads XMLData, so the menu can only be built once that is filled; a list "a,b"
                // gives two slots, Gallery0 and Gallery1, each with a name text, a picture button
                // and a stars image.
                int galleries = XMLReader.XMLData["AssetNames"]["MainMenuGaleryImagesList"].Split(',').Length;
                for (int i = 0; i < galleries; i++)
                {
                    // Declared inside the loop body, so each click handler keeps its own id.
                    string id = i.ToString();
                    menu._galleryNameTextList.Add(AddText("Gallery" + id + "Name"));
                    menu._galleryButtonList.Add(AddPictureButton("Gallery" + id, () =>
                    {
                        menuNavigation.ChooseGallery(id);
                        menuNavigation.LoadScene(3);
                    }));
                    menu._galleryImageList.Add(new GameObject("Gallery" + id + "Stars").AddComponent<Image>());
                }
                menu._tapirCloudImage = new GameObject("TapirCloud").AddComponent<Image>();
                menu._tapirCloudText = AddText("TapirSay");
                AddButton("Tapir", menu.onTapirClick);
                AddButton("Languages", () => menuNavigation.LoadScene(2));
                AddButton("Exit", menuNavigation.ClickExit);
                break;
            case 2:
                LangOnClick languages = new GameObject("LanguageChoice").AddComponent<LangOnClick>();
                // Every top-level key except AssetNames is taken as a language, and each gets a
                // button named after it with a Text showing that name.
                foreach (string language in XMLReader.XMLData.Keys.Where(k => k != "AssetNames"))
                {
                    AddButton(language, () => languages.SetLanguage(language)).gameObject.AddComponent<Text>().text = language;
                }
                AddButton("Info", languages.ShowInfo);
                // The rate text and button are children of this panel, so they count as active
                // only while the panel is.
                languages._InfoPanel = new GameObject("InfoPanel");
                AddText("RateAppText", languages._InfoPanel);
                AddButton("RateApp", languages.RateAppClick, languages._InfoPanel);
                AddBackButton("Back");
                break;
            case 3:
                // The image, animator and gallery script share one object, so GetComponent called
                // from any of them finds the others.
                GameObject picture = new GameObject("Picture");
                picture.AddComponent<Image>();
                picture.AddComponent<Animator>();
                GalleryHandling gallery = picture.AddComponent<GalleryHandling>();
                gallery._imageLabel = AddText("Label");
                AddButton("Prev", gallery.MovePrev);
                AddButton("Next", gallery.MoveNext);
                AddButton("Sound", gallery.PlaySound);
                // The Quiz button reuses the back button's LoadOnClick to load scene 4.
                LoadOnClick galleryNavigation = AddBackButton("Menu");
                AddButton("Quiz", () => galleryNavigation.LoadScene(4));
                break;
            case 4:
                Quiz quiz = new GameObject("Quiz").AddComponent<Quiz>();
                quiz._listOfAllQuizButtonsInUI = new List<Button>();
                quiz._listOfwrongImageIconPrefabs = new List<Image>();
                for (int i = 0; i < 4; i++)
                {
                    // Copied on each pass, because the for variable is shared: without the copy,
                    // every handler would see i as 4 after the loop.
                    int answer = i;
                    quiz._listOfAllQuizButtonsInUI.Add(AddPictureButton("Answer" + i, () => quiz.AnswearClick(answer)));
                    quiz._listOfwrongImageIconPrefabs.Add(new GameObject("Wrong" + i).AddComponent<Image>());
                }
                break;
            case 5:
                new GameObject("Stars").AddComponent<Image>();
                QuizCongrats congrats = new GameObject("Congrats").AddComponent<QuizCongrats>();
                AddButton("Share", congrats.onClick);
                AddBackButton("Menu");
                break;
        }
    }

    /// <summary>
    /// Each call adds a new object named Navigation to the current scene.
    /// </summary>
    private static LoadOnClick Navigation() => new GameObject("Navigation").AddComponent<LoadOnClick>();

    // A button back to the menu, through the scene's LoadOnClick.
    private static LoadOnClick AddBackButton(string name)
    {
        LoadOnClick navigation = Navigation();
        AddButton(name, () => navigation.LoadScene(1));
        return navigation;
    }

    /// <summary>
    /// With a parent, the object counts as active only while its parent is.
    /// </summary>
    private static Text AddText(string name, GameObject parent = null) => new GameObject(name, parent).AddComponent<Text>();

    private static Button AddButton(string name, Action onClick, GameObject parent = null)
    {
        Button button = new GameObject(name, parent).AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }

    private static Button AddPictureButton(string name, Action onClick)
    {
        Button button = AddButton(name, onClick);
        // The Image goes on the button's own object, which is where Button.image looks for it.
        button.gameObject.AddComponent<Image>();
        return button;
    }
}
