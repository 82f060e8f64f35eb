// The host's part, as Unity would play it: build each scene's objects when it loads (wired as the
// inspector would, with blank art and sound), then play a short session through the devices and
// the scripts' public methods, printing the game's log and a few lines of state.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every field is static and outlives the scene change. The builders fill the fields inside the
/// sceneLoaded handler, and Main and Play read them afterwards.
/// </summary>
static class Program
{
    /// <summary>
    /// One mixer is handed to both the menu's scene manager and the sector's pause manager, so a
    /// value either one writes stays there after the scene change.
    /// </summary>
    static readonly AudioMixer mixer = new AudioMixer();
    /// <summary>
    /// Make fills this with each object under its name. A later Make with the same name replaces
    /// the entry, so once the sector loads, "Fader" points at the sector's fader rather than the
    /// menu's. Main finds the menu buttons here, and BuildSector reads back "Prefabs" and
    /// "RadioDisplay".
    /// </summary>
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds the last value Watch recorded for each state line, keyed by the line's label.
    /// </summary>
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// BuildSector assigns these. Until it runs they are null, and Play reads each of them as an
    /// empty line.
    /// </summary>
    static TextMeshProUGUI subtitle, radio, balance, hint;
    static StoreManager store;

    static void Main()
    {
        Host.Clear();
        // The handler is subscribed before the first LoadScene so that the menu gets built. Any
        // scene name other than "MainMenu", such as the "Sector" passed by the confirm button,
        // builds the sector.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("[host] scene loaded: " + scene.name);
            if (scene.name == "MainMenu") BuildMenu(); else BuildSector();
        };
        SceneManager.LoadScene("MainMenu");
        // Runs 0.5 s of steps, about 25 at 0.02 s each, before any input is sent.
        Play(0.5f);

        var start = named["StartButton"];
        Console.WriteLine("[host] pointer over the start button, click");
        // Pointer-enter goes to every enter handler before the click, the order in which the
        // EventSystem sends them when the pointer moves onto a button and then presses.
        foreach (var h in start.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(null));
        Click(start);
        // ConfirmButton sits under the confirmation panel. Its click calls ConfirmAndStartGame
        // with "Sector", which the sceneLoaded handler turns into BuildSector.
        Click(named["ConfirmButton"]);
        // 35 s of steps, about 1750, outlasts the 30 s advisor clip that BuildSector gives the
        // intro voice.
        Play(35f);

        var player = UnityEngine.Object.FindFirstObjectByType<AdvancedPlayerController>();
        Console.WriteLine("[host] the player clicks the printed page to read it");
        // This is a click through the host's mouse, not the handler path that Click uses.
        // IsReading is printed only after 1.5 s of frames have run.
        Host.Click();
        Play(1.5f);
        Console.WriteLine("[host] reading: " + PaperInspector.IsReading + ", click again to drop it");
        Host.Click();
        Play(2f);

        Console.WriteLine("[host] Escape");
        // Escape goes through the host keyboard. The pause flag and Time.timeScale are printed
        // half a second of frames later.
        Host.Tap(Key.Escape);
        Play(0.5f);
        Console.WriteLine("[host] paused: " + RebloomPauseManager.isGamePaused + ", time scale " + Time.timeScale);
        var pause = UnityEngine.Object.FindFirstObjectByType<RebloomPauseManager>();
        // The return window is opened before the confirmation is called, the same order in which
        // its buttons would be pressed.
        pause.OpenReturnWindow();
        pause.ConfirmReturnToMenu();
        Play(1f);
        Console.WriteLine("[host] session over in scene " + SceneManager.GetActiveScene().name);
    }

    // Runs frames, printing the state lines that changed.
    static void Play(float seconds)
    {
        // The number of steps is seconds / 0.02, so Play(1.5f) runs about 75. Because 0.02f is not
        // exact in binary, the running sum can fall just short of the limit and add one more step.
        for (float t = 0f; t < seconds; t += 0.02f)
        {
            Host.Step();
            // The implicit bool test is false while the field is null, so a text that is missing
            // or hidden reads as "".
            Watch("subtitle", subtitle && subtitle.gameObject.activeInHierarchy ? subtitle.text : "");
            // The radio and balance texts are watched even while inactive; only a missing object
            // gives "".
            Watch("radio", radio ? radio.text : "");
            Watch("hint", hint && hint.gameObject.activeInHierarchy ? hint.text : "");
            Watch("balance", balance ? balance.text : "");
        }
    }

    static void Watch(string what, string value)
    {
        // Values equal to the last one are skipped. A label seen for the first time always passes,
        // even with "".
        if (shown.TryGetValue(what, out var old) && old == value) return;
        shown[what] = value;
        // An empty value is recorded but not printed. A line going blank is therefore silent, and
        // the same text showing again later counts as a change and prints again.
        if (value != "") Console.WriteLine("[host] " + what + ": " + value);
    }

    // The EventSystem's part: a click goes to every click handler on the object.
    static void Click(GameObject target)
    {
        Console.WriteLine("[host] click " + target.name);
        // The event data has no EventSystem. Every click handler on the object gets the click, in
        // GetComponents order.
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// Registers the object in named under its name. The parent defaults to none and the position
    /// to the zero vector.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        // Passing false keeps the local values, so the position set next is relative to the
        // parent. For example, the camera's 1.6 is 1.6 above the player's origin.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        named[name] = go;
        return go;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();
    /// <summary>
    /// Builds a one-channel clip of seconds × 100 samples at 100 Hz, so its length comes back as
    /// seconds: 0.3 s gives 30 samples and a length of 0.3. The int cast truncates toward zero.
    /// </summary>
    static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

    /// <summary>
    /// Gives the hover script an image, a child label and hover and click sounds. The action passed
    /// in becomes the Button's onClick listener.
    /// </summary>
    static Button MenuButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        var go = Make(name, parent);
        var hover = go.AddComponent<RebloomButtonHover>();
        hover.buttonImage = go.AddComponent<Image>();
        hover.buttonText = Text(name + "Label", go);
        hover.hoverSound = Sound("hover", 0.1f);
        hover.clickSound = Sound("click", 0.2f);
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static void BuildMenu()
    {
        var title = Make("Title");
        // The root stays inactive while components are added and their fields set, and is switched
        // on at the end. The scripts therefore start with their fields already filled, as in a
        // loaded scene.
        title.SetActive(false);
        var menu = title.AddComponent<RebloomSceneManager>();
        menu.confirmationPanel = Make("ConfirmationPanel", title);
        menu.quitConfirmationPanel = Make("QuitPanel", title);
        menu.faderPanelGroup = Make("Fader", title).AddComponent<CanvasGroup>();
        menu.mainMixer = mixer;
        MenuButton("StartButton", title, menu.OpenConfirmationWindow);
        MenuButton("ConfirmButton", menu.confirmationPanel, () => menu.ConfirmAndStartGame("Sector"));
        title.SetActive(true);
    }

    static void BuildSector()
    {
        var root = Make("Sector");
        // As in BuildMenu, the root stays inactive until every field below is wired.
        root.SetActive(false);
        var canvas = Make("Canvas", root);
        var fader = Make("Fader", canvas).AddComponent<CanvasGroup>();
        var crosshair = Make("Crosshair", canvas);

        var subtitles = Make("Subtitles", root).AddComponent<SubtitleManager>();
        subtitles.subtitlePanel = Make("SubtitlePanel", canvas);
        subtitle = subtitles.subtitleText = Text("SubtitleText", subtitles.subtitlePanel);

        var hints = Make("Hints", root).AddComponent<HintManager>();
        hints.hintPanel = Make("HintPanel", canvas);
        hint = hints.hintText = Text("HintText", hints.hintPanel);

        store = Make("Store", root).AddComponent<StoreManager>();
        balance = store.balanceText = Text("Balance", canvas);
        store.contentGrid = Make("Content", canvas).transform;
        store.buyButton = Make("Buy", canvas).AddComponent<Button>();

        // The player, standing on the floor, with the main camera at eye height.
        var floor = Make("Floor", root, new Vector3(0f, -0.5f, 0f)).AddComponent<BoxCollider>();
        // A 40 × 40 slab one unit thick centred at y = −0.5, so its top face is at y = 0, where
        // the player stands.
        floor.size = new Vector3(40f, 1f, 40f);
        var body = Make("Player", root, new Vector3(0f, 0f, -3f));
        body.tag = "Player";
        // Raising the controller's centre by one unit puts the capsule above the player's origin
        // at floor level.
        body.AddComponent<CharacterController>().center = Vector3.up;
        var player = body.AddComponent<AdvancedPlayerController>();
        var camera = Make("Main Camera", body, new Vector3(0f, 1.6f, 0f));
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        player.playerCamera = camera.transform;
        player.crosshairObject = crosshair;
        // The hold point and the inspection anchor below are children of the camera, so they
        // follow the view at 0.5 and 0.4 units in front of it.
        player.holdPoint = Make("HoldPoint", camera, new Vector3(0f, 0f, 0.5f)).transform;

        // The desk: a chair view facing the printer.
        var chair = Make("DeskChair", root).AddComponent<OfficeView>();
        chair.interactionType = InteractionType.Chair_View;
        chair.cameraTargetPosition = Make("ChairSeat", chair.gameObject).transform;
        var postVolume = Make("GlobalVolume", root).AddComponent<Volume>();
        postVolume.weight = 0f;

        var paperPrefab = Make("Paper", Make("Prefabs"));
        // "Prefabs" is fetched from named because Make's result went straight into the paper's
        // parent argument. Deactivating it keeps the paper template out of play while the printer
        // holds it as its prefab.
        named["Prefabs"].SetActive(false);
        paperPrefab.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.02f);
        paperPrefab.AddComponent<PaperInspector>();
        paperPrefab.AddComponent<SimplePrinter>();
        Make("PaperSheet", paperPrefab).AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit"));
        var printer = Make("Printer", root).AddComponent<PrinterManager>();
        printer.storeManager = store;
        printer.paperPrefab = paperPrefab;
        printer.spawnPoint = Make("PaperSpawn", root, new Vector3(-0.2f, 1.6f, 1.5f)).transform;
        printer.sceneFinalLocations = new[] { Make("PaperTray", root, new Vector3(1f, 1f, 1f)).transform };
        printer.sceneInspectionAnchor = Make("InspectionPoint", camera, new Vector3(0f, 0f, 0.4f)).transform;
        printer.sceneGlobalVolume = postVolume;
        // There is one page only, with a 1 × 1 texture and a reward of 150 credits.
        printer.pages = new[] { new PageData { pageName = "Procedure", image = new Texture2D(1, 1), creditReward = 150 } };
        printer.pickupSound = Sound("paper", 0.3f);
        // The printer's events drive the hint: a print shows it and a pickup hides it.
        printer.onPaperPrinted.AddListener(() => hints.ShowHint("A page is printed: click it to read it"));
        printer.onPaperPickedUp.AddListener(hints.HideHint);

        var intro = Make("IntroVoice", root);
        var introVoice = intro.AddComponent<SectorIntroVoice>();
        introVoice.voiceAudioSource = intro.AddComponent<AudioSource>();
        introVoice.voiceAudioSource.clip = Sound("advisor", 30f);

        var radioObject = Make("Radio", root);
        var radioSystem = radioObject.AddComponent<RadioSystem>();
        radioSystem.radioSource = radioObject.AddComponent<AudioSource>();
        // Tracks and names are paired by index, so both arrays hold two entries.
        radioSystem.playlist = new[] { Sound("track1", 120f), Sound("track2", 120f) };
        radioSystem.songNames = new[] { "Rebloom FM - Morning Shift", "Rebloom FM - Focus" };
        radio = radioSystem.displayText = Text("RadioText", Make("RadioDisplay", canvas));
        // The display object is read back from named to give it a 200 × 40 RectTransform.
        named["RadioDisplay"].AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 40f);

        var pause = Make("PauseManager", root).AddComponent<RebloomPauseManager>();
        pause.pauseMenuCanvas = Make("PauseMenu", canvas);
        pause.returnConfirmationPanel = Make("ReturnPanel", pause.pauseMenuCanvas);
        pause.faderPanelGroup = fader;
        pause.crosshairUI = crosshair;
        pause.mainMixer = mixer;
        pause.pauseVolume = Make("PauseVolume", root).AddComponent<Volume>();

        // The sector's init and the pause manager share one fader CanvasGroup.
        Make("SectorInit", root).AddComponent<RebloomSectorInit>().faderPanelGroup = fader;

        var start = Make("GameStart", root);
        var game = start.AddComponent<GameStartManager>();
        game.startingChair = chair;
        game.introTimeline = start.AddComponent<PlayableDirector>();
        game.introCamera = Make("IntroCamera", root);
        game.introAudioSource = start.AddComponent<AudioSource>();
        game.introVoiceClip = Sound("wake", 2f);
        game.introSubtitleText = "...where am I?";
        // When the intro finishes, GameState.StartGame on the same object runs.
        game.onIntroFinished.AddListener(start.AddComponent<GameState>().StartGame);

        // Activating the root last lets every script start with its fields set.
        root.SetActive(true);
    }
}
