// Does the engine's part for the game's scripts: a builder for each scene that creates the objects
// and fields the scripts use, the frame loop, and the user's commands, one a line:
// click NAME... | type TEXT | escape | look | wait SECONDS | quit.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the game's scripts run with no engine or screen: lines from standard input become commands,
/// and the main thread alternates between running the commands that have arrived and running one
/// frame, so scripts are touched only from that one thread.
/// </summary>
public static class Host
{
    public static void Main(string[] args)
    {
        Utils.API_IP_PORT = args.Length > 0 ? args[0] : "127.0.0.1:5080";
        // A concurrent queue, because the reader thread adds lines while the main thread takes
        // them out.
        var commands = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so reading runs on its own thread and frames keep going while
        // no line comes; as a background thread it does not hold the process open.
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            // At the end of input a quit is queued, so a script piped in ends the run instead of
            // leaving the loop with nothing to read.
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();
        // Must come before Engine.Start, which looks the scene up by name among the registered
        // builders.
        RegisterScenes();
        Engine.Start("init");
        while (Engine.Running) {
            while (Engine.Running && commands.TryDequeue(out string command)) Execute(command);
            Engine.Frame();
        }
        // Ends the process with code 0 at once, even if threads the scripts started are still
        // running.
        Environment.Exit(0);
    }

    public static void Execute(string command)
    {
        // At most two parts, so the command word is cut off and the rest kept whole: "type hello
        // world" gives rest "hello world"; an empty line gives one empty word and falls to the
        // usage text.
        string[] words = command.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0]) {
        case "click":
            // Names are clicked left to right, and empty entries from repeated spaces are dropped;
            // "click en start" clicks en, then start.
            foreach (string name in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
                // Names repeat across dialogs (confirm, settings, start), so only active buttons
                // are searched, and of those the first made wins.
                Button button = Active<Button>().FirstOrDefault(b => b.name == name);
                // Listeners run through Engine.Safely, so an exception in one is logged and the
                // remaining names are still clicked.
                if (button == null) Console.WriteLine("no button " + name);
                else Engine.Safely(button.onClick.Invoke);
            }
            break;
        case "type":
            // The text replaces the content of the first active input field; with none active, for
            // instance while the registration dialog is still hidden, the command does nothing.
            InputField field = Active<InputField>().FirstOrDefault();
            if (field != null) field.text = rest;
            break;
        case "escape":
            Input.Press(KeyCode.Escape);
            break;
        case "look":
            Console.Write(Look());
            break;
        case "wait":
            // Parsed with the invariant culture, so "0.5" means half a second whatever the
            // system's locale.
            DateTime end = DateTime.Now.AddSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
            while (Engine.Running && DateTime.Now < end) Engine.Frame();
            break;
        case "quit":
            Application.Quit();
            break;
        default:
            Console.WriteLine("commands: click NAME..., type TEXT, escape, look, wait SECONDS, quit");
            break;
        }
    }

    /// <summary>Active texts, [name] label of active buttons, then the GUI labels of the last frame.</summary>
    public static string Look()
    {
        var screen = new StringBuilder();
        // Only active objects with a Canvas on themselves or an ancestor count, which means
        // objects under a root made by Root; they are walked in creation order, so a parent prints
        // before its children.
        foreach (GameObject go in Engine.Objects.Where(go => go.activeInHierarchy && go.GetComponentInParent<Canvas>() != null)) {
            Text text = go.GetComponent<Text>();
            // A button prints as its name in brackets and its label's text: "play" with label
            // "Play" gives "[play] Play"; keyboard keys, made without a label, give just "[q] ".
            if (go.GetComponent<Button>() != null)
                screen.AppendLine("[" + go.name + "] " + go.GetComponentInChildren<Text>()?.text);
            else if (text != null && text.text.Length > 0 && go.transform.parent?.GetComponent<Button>() == null)
                screen.AppendLine(text.text);
        }
        // Engine.Frame clears this list and refills it during OnGUI, so it holds the most recent
        // frame's texts only.
        foreach (string label in Engine.GuiLabels) screen.AppendLine(label);
        return screen.ToString();
    }

    /// <summary>
    /// An object inside an inactive parent counts as inactive, so its components are left out.
    /// </summary>
    static T[] Active<T>() => Engine.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>
    /// Each builder plays the part of a scene file, creating the objects and filling the public
    /// fields the scripts read; Engine.Frame sends Start only on the next frame, so every field set
    /// here is in place before any Start runs.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.Register("init", () => {
            GameObject root = Root("init");
            InitController init = root.AddComponent<InitController>();
            init.KeyClickSound = Obj("key click", root).AddComponent<AudioSource>();
            init.AddWordSound = Obj("word added", root).AddComponent<AudioSource>();
            init.GameWinSound = Obj("game won", root).AddComponent<AudioSource>();
            init.GameLoseSound = Obj("game lost", root).AddComponent<AudioSource>();
            root.AddComponent<ErrorMessageViewPresenter>();
        });
        Engine.Register("hello scene", () => {
            GameObject root = Root("hello");
            HelloSceneViewPresenter view = root.AddComponent<HelloSceneViewPresenter>();
            view.playBtn = Btn(root, "play");
            view.facebookBtn = Btn(root, "facebook");
            view.googleBtn = Btn(root, "google");
            view.circularProgress = Progress(root);
            root.AddComponent<ErrorMessageViewPresenter>();
            // Made inactive, so the dialog's field and button are hidden from type, click and
            // look, and its presenter gets no Start or Update, until Show activates it.
            GameObject dialog = Obj("registration", root, false);
            RegDialogViewPresenter reg = dialog.AddComponent<RegDialogViewPresenter>();
            reg.nameField = Obj("name", dialog).AddComponent<InputField>();
            reg.confirmButton = Btn(dialog, "confirm");
            // Added after the presenters, so within a frame this object's controller gets Start
            // and Update after them, the loop following the order components were added.
            root.AddComponent<HelloSceneContoller>();
        });
        Engine.Register("Lets play", () => {
            GameObject root = Root("menu");
            LetsPlayViewPresenter view = root.AddComponent<LetsPlayViewPresenter>();
            view.settingsButton = Btn(root, "settings");
            view.helpButton = Btn(root, "help");
            view.startButton = Btn(root, "start");
            view.lifesMenuButton = Btn(root, "lifes");
            view.fruitsText = Label(root, "fruits");
            view.jamText = Label(root, "jam");
            view.lifesText = Label(root, "lifes");
            view.lifesTimerText = Label(root, "timer");
            view.circularProgress = Progress(root);
            root.AddComponent<ErrorMessageViewPresenter>();
            GameObject langs = Obj("languages", root);
            CkeckLangViewPresenter checkLang = langs.AddComponent<CkeckLangViewPresenter>();
            checkLang.menuNameText = Label(langs, "title");
            // Index i of langButtons and langChecks belongs to the same language, 0 English and 1
            // Russian; the checks carry fixed text so look shows which one is visible.
            checkLang.langButtons = new[] { Btn(langs, "en"), Btn(langs, "ru") };
            checkLang.langChecks = new[] { Label(langs, "en check", "✓ en").gameObject, Label(langs, "ru check", "✓ ru").gameObject };
            GameObject lifes = Obj("lifes canvas", root);
            CanvasLifeViewPresenter canvas = lifes.AddComponent<CanvasLifeViewPresenter>();
            canvas.mainText = Label(lifes, "title");
            canvas.textGetOneLife = Label(lifes, "one");
            canvas.textGetThreeLifes = Label(lifes, "all");
            canvas.timerText = Label(lifes, "timer");
            canvas.fruitsBuyButton = Btn(lifes, "fruits");
            canvas.bucksBuyButton = Btn(lifes, "bucks");
            canvas.AdVideoBtn = Btn(lifes, "ad");
            root.AddComponent<LetsPlayController>();
        });
        Engine.Register("Lobby", () => {
            GameObject root = Root("lobby");
            LobbyViewPresenter view = root.AddComponent<LobbyViewPresenter>();
            view.backButton = Btn(root, "back");
            view.helpButton = Btn(root, "help");
            view.settingsButton = Btn(root, "settings");
            view.startButton = Btn(root, "start");
            view.fruitsText = Label(root, "fruits");
            view.jamText = Label(root, "jam");
            view.listJoinedText = Label(root, "joined");
            // The entry template has no parent and is marked a prefab, which Engine.Prefab keeps
            // out of the scene; the lobby view receives both the template and the players panel.
            GameObject entry = Engine.Prefab(Obj("player"));
            PlayerListEntityViewPresenter entryView = entry.AddComponent<PlayerListEntityViewPresenter>();
            entryView.playerIcon = Obj("icon", entry).AddComponent<Image>();
            entryView.playerName = Label(entry, "name");
            view.playerPrefab = entry;
            view.listContentPanel = Obj("players", root);
            view.circularProgress = Progress(root);
            root.AddComponent<ErrorMessageViewPresenter>();
            root.AddComponent<LobbyController>().confirmDialogView = Dialog(root);
            // No parent means no canvas above it, so it never shows in look; it gets four blank
            // sprites as player pictures.
            Obj("websocket").AddComponent<MyWebSocket>().userPics = Pictures(4);
        });
        Engine.Register("Game", () => {
            GameObject root = Root("game");
            root.AddComponent<ErrorMessageViewPresenter>();
            GameController game = root.AddComponent<GameController>();
            game.circularProgress = Progress(root);
            game.areUSureDialogView = Dialog(root);
            game.gameResultView = Result(root);
            GameObject keyboard = Obj("keyboard", root);
            KeyboardViewPresenter keys = keyboard.AddComponent<KeyboardViewPresenter>();
            // Each layout returns its delete key; letter keys are named by their letter, so "click
            // h i" presses h, then i.
            keys.enRemove = Layout(keyboard, "qwertyuiopasdfghjklzxcvbnm");
            keys.ruRemove = Layout(keyboard, "йцукенгшщзхъфывапролджэёячсмитьбю");
            keys.inputText = Label(keyboard, "word");
            keys.okButton = Btn(keyboard, "ok");
            keys.HelpCanvas = Obj("help", keyboard);
            Label(keys.HelpCanvas, "text");
            // The keyboard controller gets the same progress object as the game controller, so
            // either can show or hide it.
            keyboard.AddComponent<KeyboardController>().circularProgress = game.circularProgress;
            GameObject time = Obj("time panel", root);
            TimePanelViewPresenter timeView = time.AddComponent<TimePanelViewPresenter>();
            timeView.timerText = Label(time, "timer");
            timeView.timeBar = Obj("bar", time).AddComponent<Image>();
            time.AddComponent<TimePanelController>();
            GameObject menu = Obj("menu", root);
            MenuViewPresenter menuView = menu.AddComponent<MenuViewPresenter>();
            menuView.fruitsText = Label(menu, "fruits");
            menuView.jamButton = Btn(menu, "jam");
            menuView.timeButton = Btn(menu, "time");
            GameObject panel = Obj("panel", root);
            GamePanelViewPresenter panelView = panel.AddComponent<GamePanelViewPresenter>();
            panelView.WordViewLeft = WordView();
            panelView.WordViewRight = WordView();
            // Label with a null parent makes a root object, which is then marked a prefab like the
            // two word views.
            panelView.SmbLeftText = Engine.Prefab(Label(null, "has left").gameObject);
            GameObject scroll = Obj("scroll", panel);
            scroll.AddComponent<ScrollRect>();
            panelView.ContentPanel = Obj("words", scroll);
            panelView.OpponentsText = Label(panel, "opponents");
        });
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>A scene's root: a canvas that the UI under it is drawn on.</summary>
    static GameObject Root(string name)
    {
        // The Canvas is what Look searches upward for, so only objects under a root made here are
        // listed.
        GameObject go = Obj(name);
        go.AddComponent<Canvas>();
        return go;
    }

    static Text Label(GameObject parent, string name, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The button's text lives on a child named "label", which Look prints beside the button's
    /// name; passing false leaves a button without one.
    /// </summary>
    static Button Btn(GameObject parent, string name, bool withLabel = true)
    {
        GameObject go = Obj(name, parent);
        if (withLabel) Label(go, "label");
        return go.AddComponent<Button>();
    }

    /// <summary>
    /// Starts hidden until a script calls setOnProgress(true).
    /// </summary>
    static CircularProgress Progress(GameObject parent) => Obj("progress", parent, false).AddComponent<CircularProgress>();

    static Sprite[] Pictures(int count) => Enumerable.Range(0, count).Select(i => new Sprite()).ToArray();

    static AreUSureDialogViewPresenter Dialog(GameObject parent)
    {
        GameObject go = Obj("are you sure", parent);
        AreUSureDialogViewPresenter dialog = go.AddComponent<AreUSureDialogViewPresenter>();
        dialog.ExitConfirmationText = Label(go, "question");
        dialog.ConfirmButton = Btn(go, "confirm");
        dialog.CancelmButton = Btn(go, "cancel");
        return dialog;
    }

    static GameResultViewPresenter Result(GameObject parent)
    {
        GameObject go = Obj("result", parent);
        GameResultViewPresenter result = go.AddComponent<GameResultViewPresenter>();
        result.ExitButton = Btn(go, "exit");
        result.ResultRibbon = Obj("ribbon", go);
        result.ResultRibbon.AddComponent<Image>();
        GameObject score = Obj("score", go);
        result.JamText = Label(score, "jam");
        result.JamRate = Label(score, "jam rate");
        result.Fruitstext = Label(score, "fruits");
        result.FruitsNumber = Label(score, "fruits number");
        result.PlayButton = Btn(go, "again");
        result.ShareButton = Btn(go, "share");
        result.RateQuestion = Label(go, "rate");
        result.YesButton = Btn(go, "yes");
        result.NotReallyButton = Btn(go, "no");
        result.Ribbons = Pictures(4);
        return result;
    }

    /// <summary>A key layout: one key a letter, named by its letter, then its delete key.</summary>
    static Button Layout(GameObject keyboard, string letters)
    {
        // One child button per character, in order, each named by and told its letter; 26 letters
        // give 27 buttons counting delete, which comes last and alone has a label.
        GameObject layout = Obj("layout", keyboard);
        foreach (char letter in letters) {
            Button key = Btn(layout, letter.ToString(), false);
            key.gameObject.AddComponent<KeyBoardBtnViewPresenter>().letter = letter.ToString();
        }
        return Btn(layout, "delete");
    }

    static GameObject WordView()
    {
        GameObject go = Engine.Prefab(Obj("word"));
        WordViewPresenter view = go.AddComponent<WordViewPresenter>();
        view.playerName = Label(go, "player");
        view.word = Label(go, "word");
        view.playerIcon = Obj("icon", go).AddComponent<Image>();
        return go;
    }
}
