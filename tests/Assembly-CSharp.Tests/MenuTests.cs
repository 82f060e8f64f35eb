/*
 * Drives the menu, pause, settings, transition and cursor components through a simulated frame
 * loop and checks their visible effects. Each test builds its objects with Make and Add, assigns
 * the serialized fields, advances time with Step or Run, and then asserts on active flags, fader
 * alpha, listener and mixer volume, cursor state and the active scene. Components whose setup must
 * see their assigned fields are added to inactive roots. Waits are written in terms of the
 * components' own duration fields, so the checks follow any change to those values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Host;

public class MenuTests : Scene
{
    /// <summary>
    /// Reads the mixer's exposed music parameter in decibels. A failed read yields NaN, so any
    /// equality check against it fails instead of passing on a default of 0.
    /// </summary>
    static float Music(AudioMixer mixer) => mixer.GetFloat("MusicVolume", out float v) ? v : float.NaN;
    /// <summary>
    /// One pointer event is shared by every test. Handlers are called directly on the components
    /// rather than dispatched by an event system.
    /// </summary>
    static readonly PointerEventData Pointer = new PointerEventData(null);
    /// <summary>
    /// Compares activeSelf, the object's own flag, so a panel counts as shown even if a parent is
    /// inactive.
    /// </summary>
    static void Shown(bool shown, params GameObject[] objects) => Assert.All(objects, o => Assert.Equal(shown, o.activeSelf));
    /// <summary>
    /// A free cursor must be both unlocked and visible, and a locked one both locked and hidden, so
    /// a half-applied state fails either check.
    /// </summary>
    static bool CursorFree => Cursor.lockState == CursorLockMode.None && Cursor.visible;
    static bool CursorLocked => Cursor.lockState == CursorLockMode.Locked && !Cursor.visible;

    [Fact]
    public void TitleMenuFadesOutAndLoadsTheScene()
    {
        // The manager is added while its object is inactive, so its start-up code runs only at
        // SetActive(true), after its panels, fader and mixer are assigned.
        var menu = Make("Menu"); menu.SetActive(false);
        var manager = menu.AddComponent<RebloomSceneManager>();
        manager.confirmationPanel = Make("Confirm"); manager.quitConfirmationPanel = Make("Quit");
        manager.faderPanelGroup = Add<CanvasGroup>("Fader"); manager.mainMixer = new AudioMixer();
        menu.SetActive(true);
        // Starts from a low listener volume and a locked, hidden cursor so that the reset asserted
        // after the first Step is observable.
        AudioListener.volume = 0.3f;
        Cursor.lockState = CursorLockMode.Locked; Cursor.visible = false;
        Step();

        Assert.True(AudioListener.volume == 1f && Music(manager.mainMixer) == 0f && CursorFree);
        Shown(false, manager.confirmationPanel, manager.quitConfirmationPanel);
        Assert.Equal(0f, manager.faderPanelGroup.alpha);

        manager.OpenQuitWindow();
        Shown(true, manager.quitConfirmationPanel);
        manager.CloseQuitWindow();
        Shown(false, manager.quitConfirmationPanel);
        manager.ConfirmQuit();
        Assert.True(QuitRequested);
        manager.OpenConfirmationWindow();
        Shown(true, manager.confirmationPanel);
        manager.CloseConfirmationWindow();
        Shown(false, manager.confirmationPanel);
        var yes = Add<Button>("Yes", default, manager.confirmationPanel.transform);
        yes.onClick.AddListener(() => manager.ConfirmAndStartGame("Sector"));
        manager.OpenConfirmationWindow();
        // The second click 0.2 s later checks that a repeated confirm does not restart the fade.
        // The waits are counted from the first click, so at fadeDuration/2 alpha (0 to 1) and
        // volume (1 to 0) should both be about half way.
        yes.OnPointerClick(Pointer);
        Run(0.2f);
        yes.OnPointerClick(Pointer);
        Run(manager.fadeDuration / 2 - 0.2f);
        Assert.True(manager.faderPanelGroup.alpha is > 0.45f and < 0.6f && AudioListener.volume is > 0.4f and < 0.55f);
        Run(manager.fadeDuration / 2);
        Assert.True(manager.faderPanelGroup.alpha == 1f && AudioListener.volume == 0f);
        // At the end of the fade the scene has not yet changed. The load follows within the next
        // 0.5 s, after which the manager is destroyed and compares equal to null.
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Run(0.5f);
        Assert.True(SceneManager.GetActiveScene().name == "Sector" && manager == null);
    }

    [Fact]
    public void EscapePausesTheSectorAndReturnLoadsTheMenu()
    {
        var root = Make("Pause"); root.SetActive(false);
        var pause = root.AddComponent<RebloomPauseManager>();
        pause.pauseMenuCanvas = Make("PauseCanvas"); pause.returnConfirmationPanel = Make("Return");
        pause.faderPanelGroup = Add<CanvasGroup>("Fader"); pause.crosshairUI = Make("Crosshair");
        pause.mainMixer = new AudioMixer(); pause.pauseVolume = Add<Volume>("PauseVolume");
        root.SetActive(true);
        Step();

        // Pausing stops time, frees the cursor and lowers the music parameter to -15 dB.
        Tap(Key.Escape);
        Assert.True(RebloomPauseManager.isGamePaused && Time.timeScale == 0f && CursorFree && Music(pause.mainMixer) == -15f);
        Shown(false, pause.crosshairUI);
        Shown(true, pause.pauseMenuCanvas);
        // Time.timeScale is 0 throughout, yet the pause volume weight must still reach 1 within
        // this 1.5 s wait.
        Run(1.5f);
        Assert.Equal(1f, pause.pauseVolume.weight);

        // The left button is held while resuming. The canvas hides within 0.3 s, but timeScale
        // stays 0 until the button is released. Only then do time, music (0 dB), cursor lock,
        // volume weight and crosshair return.
        PressMouse(0);
        Tap(Key.Escape);
        Run(0.3f);
        Shown(false, pause.pauseMenuCanvas);
        Assert.Equal(0f, Time.timeScale);
        ReleaseMouse(0);
        Run(1.5f);
        Assert.True(!RebloomPauseManager.isGamePaused && Time.timeScale == 1f && Music(pause.mainMixer) == 0f && CursorLocked);
        Assert.Equal(0f, pause.pauseVolume.weight);
        Shown(true, pause.crosshairUI);

        pause.OpenReturnWindow();
        Shown(true, pause.returnConfirmationPanel);
        pause.CloseReturnWindow();
        Shown(false, pause.returnConfirmationPanel);
        var yes = Add<Button>("Yes", default, pause.returnConfirmationPanel.transform);
        yes.onClick.AddListener(pause.ConfirmReturnToMenu);
        pause.OpenReturnWindow();
        // As on the title menu, the repeated click must not restart the fade. After
        // fadeOutDuration from the first click, the fader is opaque and music sits at -80 dB.
        yes.OnPointerClick(Pointer);
        Run(0.2f);
        yes.OnPointerClick(Pointer);
        Run(pause.fadeOutDuration - 0.2f);
        Assert.True(pause.faderPanelGroup.alpha == 1f && Music(pause.mainMixer) == -80f);
        // The load waits delayBeforeLoad after the fade, and the extra 0.04 s covers frame
        // rounding.
        Run(pause.delayBeforeLoad + 0.04f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void InSceneMenuStartsThePlayerAndEscapePausesIt()
    {
        var root = Make("Menu"); root.SetActive(false);
        var menu = root.AddComponent<MainMenuManager>();
        menu.menuCamera = Add<Camera>("MenuCamera");
        menu.playerObject = Make("Player"); menu.mainMenuCanvas = Make("MainMenu"); menu.inGameHUD = Make("HUD");
        menu.pauseMenuCanvas = Make("PauseMenu"); menu.settingsMenuCanvas = Make("Settings"); menu.depthOfFieldEffect = Make("DoF");
        var transition = Add<SceneTransition>("Transition");
        transition.fadeOverlay = Add<Image>("Overlay");
        root.SetActive(true);
        // Before StartGame, the menu camera and canvas are shown while the player and HUD stay
        // hidden.
        Step();
        Shown(false, menu.playerObject, menu.inGameHUD);
        Shown(true, menu.menuCamera.gameObject, menu.mainMenuCanvas);

        menu.OpenSettings();
        Shown(false, menu.mainMenuCanvas);
        menu.CloseSettings();
        Shown(true, menu.mainMenuCanvas);
        Shown(false, menu.settingsMenuCanvas);

        // Starting the game switches from the menu camera to the player, shows the transition
        // overlay and locks the cursor.
        menu.StartGame();
        Shown(false, menu.menuCamera.gameObject, menu.mainMenuCanvas);
        Shown(true, menu.playerObject, menu.inGameHUD, transition.fadeOverlay.gameObject);
        Assert.True(CursorLocked);

        // Escape in game stops time, frees the cursor and shows the depth of field object with the
        // pause canvas. Settings opened from pause return to pause, not to the main menu canvas.
        Tap(Key.Escape);
        Assert.True(Time.timeScale == 0f && CursorFree);
        Shown(true, menu.depthOfFieldEffect, menu.pauseMenuCanvas);
        menu.OpenSettings();
        Shown(false, menu.pauseMenuCanvas);
        menu.CloseSettings();
        Shown(true, menu.pauseMenuCanvas);
        Shown(false, menu.mainMenuCanvas);
        // Settings are left open so the next Escape is shown to close them along with the pause
        // canvas and the effect.
        menu.OpenSettings();

        Tap(Key.Escape);
        Assert.True(Time.timeScale == 1f && !Cursor.visible);
        Shown(false, menu.depthOfFieldEffect, menu.pauseMenuCanvas, menu.settingsMenuCanvas);

        menu.QuitGame();
        Assert.True(QuitRequested);
    }

    [Fact]
    public void WakeUpShowsTheOverlayAndFadesItOut()
    {
        var transition = Add<SceneTransition>("Transition");
        var overlay = transition.fadeOverlay = Add<Image>("Overlay");
        Step();
        Shown(false, overlay.gameObject);

        // The overlay appears nearly opaque at once, is about half faded at fadeDuration/2, and is
        // fully transparent and inactive just after fadeDuration.
        transition.StartWakeUp();
        Shown(true, overlay.gameObject);
        Assert.True(overlay.color.a > 0.95f);
        Run(transition.fadeDuration / 2);
        Assert.InRange(overlay.color.a, 0.4f, 0.55f);
        Run(transition.fadeDuration / 2 + 0.04f);
        Assert.Equal(0f, overlay.color.a);
        Shown(false, overlay.gameObject);
    }

    [Fact]
    public void SectorStartLocksTheCursorThenFadesInPictureAndSound()
    {
        var root = Make("Init"); root.SetActive(false);
        var init = root.AddComponent<RebloomSectorInit>();
        var fader = init.faderPanelGroup = Add<CanvasGroup>("Fader");
        // Preset to transparent and windowed so the start-up changes are visible after the first
        // Step.
        fader.alpha = 0f; Screen.fullScreen = false;
        root.SetActive(true);
        Step();
        // Start locks the cursor, forces fullscreen, mutes the listener, and makes the fader
        // opaque and blocking input.
        Assert.True(CursorLocked && Screen.fullScreen);
        Assert.True(AudioListener.volume == 0f && fader.alpha == 1f && fader.blocksRaycasts);

        // Nothing fades during initialDelay. Afterwards picture and sound cross over together,
        // alpha 1 to 0 and volume 0 to 1, and the fader stops blocking raycasts only when the fade
        // is done.
        Run(init.initialDelay);
        Assert.Equal(1f, fader.alpha);
        Run(init.fadeDuration / 2);
        Assert.True(fader.alpha is > 0.4f and < 0.6f && AudioListener.volume is > 0.4f and < 0.6f && fader.blocksRaycasts);
        Run(init.fadeDuration / 2 + 0.04f);
        Assert.True(fader.alpha == 0f && AudioListener.volume == 1f && !fader.blocksRaycasts);
    }

    [Fact]
    public void SettingsShowAndSetVolumesResolutionAndWindowMode()
    {
        var root = Make("Settings"); root.SetActive(false);
        var settings = root.AddComponent<SettingsManager>();
        settings.audioPanel = Make("Audio"); settings.videoPanel = Make("Video");
        settings.audioTabButton = Add<Image>("AudioTab"); settings.videoTabButton = Add<Image>("VideoTab");
        var master = settings.masterSlider = Add<Slider>("Master");
        var music = settings.musicSlider = Add<Slider>("Music");
        // Sliders run from 0 to 20, so a slider value is the volume times 20. Listener 0.5 gives
        // master 10 and source 0.25 gives music 5. Moving the sliders works in reverse: master 4
        // gives 0.2 and music 20 gives 1.
        master.maxValue = music.maxValue = 20f;
        settings.musicSource = Add<AudioSource>("MusicSource"); settings.musicSource.volume = 0.25f;
        var dropdown = settings.resolutionDropdown = Add<TMP_Dropdown>("Resolution");
        var toggle = settings.fullscreenToggle = Add<Toggle>("Fullscreen");
        master.onValueChanged.AddListener(settings.SetMasterVolume); music.onValueChanged.AddListener(settings.SetMusicVolume);
        dropdown.onValueChanged.AddListener(settings.SetResolution); toggle.onValueChanged.AddListener(settings.SetFullscreen);
        // The 1600 x 900 resolution is set before activation, so the dropdown starts on that
        // entry, index 1 of the three listed.
        Screen.SetResolution(1600, 900, true); AudioListener.volume = 0.5f;
        root.SetActive(true);
        Step();

        // The settings open on the video tab, with the audio panel hidden.
        Shown(false, settings.audioPanel);
        Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080" }, dropdown.options.ConvertAll(o => o.text));
        Assert.True(dropdown.value == 1 && master.value == 10f && music.value == 5f);

        settings.ShowAudioTab();
        Shown(false, settings.videoPanel);
        Assert.Equal(new[] { settings.activeColor, settings.inactiveColor }, new[] { settings.audioTabButton.color, settings.videoTabButton.color });

        master.value = 4f;
        music.value = 20f;
        Assert.True(Mathf.Approximately(AudioListener.volume, 0.2f) && settings.musicSource.volume == 1f);
        // The listeners attached above route dropdown and toggle changes into the settings. Index
        // 0 applies 1280 x 720, and the toggle switches between windowed and fullscreen window
        // mode.
        dropdown.value = 0;
        Assert.True(Screen.currentResolution.width == 1280 && Screen.currentResolution.height == 720);
        toggle.isOn = false;
        Assert.True(!Screen.fullScreen && Screen.fullScreenMode == FullScreenMode.Windowed);
        toggle.isOn = true;
        Assert.True(Screen.fullScreen && Screen.fullScreenMode == FullScreenMode.FullScreenWindow);
    }

    [Fact]
    public void MenuButtonHoverClickAndDisableFeedback()
    {
        var root = Make("Button"); root.SetActive(false);
        var hover = root.AddComponent<RebloomButtonHover>();
        hover.buttonImage = Add<Image>("Image", default, root.transform);
        hover.buttonText = Add<TextMeshProUGUI>("Text", default, root.transform);
        hover.hoverSound = Clip(); hover.clickSound = Clip(3f);
        root.SetActive(true);
        Step();
        // Time is stopped before hovering, so the colour transitions must still complete at
        // timeScale 0. The hover sound plays exactly once on enter.
        Time.timeScale = 0f;
        hover.OnPointerEnter(Pointer);
        Run(hover.transitionDuration + 0.02f);
        Assert.Equal(hover.hoverTextColor, hover.buttonText.color);
        Assert.Equal(new[] { hover.hoverSound }, root.GetComponent<AudioSource>().played);
        hover.OnPointerExit(Pointer);
        Run(hover.transitionDuration + 0.02f);
        Assert.Equal(hover.defaultImageColor, hover.buttonImage.color);

        hover.OnPointerClick(Pointer); // still paused: the pulse fades back on unscaled time
        // The click sound plays from a separate object found by name, not from the button's own
        // source.
        var temp = GameObject.Find("TempClickAudio");
        Assert.Equal(new[] { hover.clickSound }, temp.GetComponent<AudioSource>().played);
        Assert.Equal(hover.clickImagePulseColor, hover.buttonImage.color);
        // The pulse holds for 0.1 s, then fades over clickFadeBackDuration back to the hover
        // colour, because the pointer has not left.
        Run(0.1f + hover.clickFadeBackDuration + 0.04f);
        Assert.Equal(hover.hoverImageColor, hover.buttonImage.color);
        Time.timeScale = 1f;
        hover.OnPointerExit(Pointer);
        Run(hover.transitionDuration + 0.02f);
        // Disabling the button while hovered snaps the text straight back to its default colour.
        // After re-enabling, the image settles on its default within transitionDuration.
        hover.OnPointerEnter(Pointer);
        Step();
        root.SetActive(false);
        Assert.Equal(hover.defaultTextColor, hover.buttonText.color);
        root.SetActive(true);
        Run(hover.transitionDuration);
        Assert.Equal(hover.defaultImageColor, hover.buttonImage.color);

        // Loading another scene destroys the button but not the temporary click audio object. That
        // object is removed after about the 3 s length of its clip.
        SceneManager.LoadScene("Sector");
        Step();
        Assert.True(hover == null && temp != null);
        Run(3f);
        Assert.True(temp == null);
    }

    [Fact]
    public void CursorsFollowThePointer()
    {
        Texture2D normal = new Texture2D(1, 1), over = new Texture2D(1, 1), black = new Texture2D(1, 1);
        // The cursor manager applies its texture at start. The hover component starts disabled so
        // that it does not override that texture.
        Add<CursorManager>("CursorManager").cursorTexture = over;
        var hover = Add<CursorHover>("Hover");
        hover.enabled = false; hover.defaultCursor = normal; hover.hoverCursor = over;
        var menu = Add<MenuCursor>("MenuCursor");
        menu.defaultCursor = normal; menu.hoverCursor = over;
        var changer = Add<CursorChanger>("White"); changer.blackCursor = black;
        Step();
        Assert.Same(over, CursorTexture);

        // Enabling the hover component sets the default cursor. Both pointer components then swap
        // to the hover texture on enter and back on exit.
        hover.enabled = true;
        Step();
        Assert.Same(normal, CursorTexture);
        foreach (var ui in new MonoBehaviour[] { hover, menu })
        {
            ((IPointerEnterHandler)ui).OnPointerEnter(Pointer);
            Assert.Same(over, CursorTexture);
            ((IPointerExitHandler)ui).OnPointerExit(Pointer);
            Assert.Same(normal, CursorTexture);
        }

        // With a pause manager present and unpaused, the changer sets the black cursor on enter.
        // It resets to null, the system cursor, on exit or when disabled while hovered. Once
        // paused, entering leaves the cursor null.
        var pause = Add<RebloomPauseManager>("Pause");
        Step();
        changer.OnPointerEnter(Pointer);
        Assert.Same(black, CursorTexture);
        changer.OnPointerExit(Pointer);
        Assert.Null(CursorTexture);
        changer.OnPointerEnter(Pointer);
        changer.gameObject.SetActive(false);
        Assert.Null(CursorTexture);
        changer.gameObject.SetActive(true);
        pause.PauseGame();
        changer.OnPointerEnter(Pointer);
        Assert.Null(CursorTexture);
    }

    [Fact]
    public void MenuAudioPlaysHoverAndClickOnce()
    {
        var root = Make("MenuAudio");
        var source = root.AddComponent<AudioSource>();
        var audio = root.AddComponent<MenuAudioManager>();
        audio.hoverSound = Clip(); audio.clickSound = Clip();
        // The singleton is set as soon as the component is added to an active object.
        Assert.Same(audio, MenuAudioManager.instance);

        // Both sounds go through the AudioSource on the same object, which records them in play
        // order.
        MenuAudioManager.instance.PlayHover();
        Assert.Equal(new[] { audio.hoverSound }, source.played);
        MenuAudioManager.instance.PlayClick();
        Assert.Equal(new[] { audio.hoverSound, audio.clickSound }, source.played);
    }
}
