/*
 * Exercises the first-person player controller against office views, devices, carried items and
 * the intro sequence. Helpers place components with box colliders and tags at known points and
 * build OfficeView targets with a separate seat transform. The player sits by clicking and stands
 * or goes back by tapping Space, each followed by waiting out the controller's transition. Each
 * test aims with the player's default facing or with Face, feeds keys and mouse deltas, advances
 * time, and asserts on positions, rotations, cursor state and component flags.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Host;

public class PlayerTests : Scene
{
    /// <summary>
    /// Placed at camera height 1.6 and 2 units straight ahead, so a player at the origin facing
    /// forward aims at anything put here.
    /// </summary>
    static readonly Vector3 Ahead = new Vector3(0f, 1.6f, 2f);
    /// <summary>
    /// A floor-level point on the z axis, where the player's own transform ends up after sitting at
    /// a view.
    /// </summary>
    static Vector3 Seat(float z) => new Vector3(0f, 0f, z);

    /// <summary>
    /// Every placed thing gets a cube collider of the given size so camera raycasts can hit it. The
    /// tag selects how the controller treats the thing.
    /// </summary>
    static T Thing<T>(Vector3 at, float size = 0.4f, string tag = "Untagged") where T : Component
    {
        var thing = Add<T>(typeof(T).Name, at);
        Box(thing.gameObject, Vector3.one * size);
        thing.tag = tag;
        return thing;
    }

    static Transform Socket(Vector3 at)
    {
        var socket = Make("Socket", at); socket.tag = "Socket";
        return Box(socket, Vector3.one * 0.3f).transform;
    }

    static OfficeView View(float z, float seat, InteractionType type)
    {
        // The view's 1-unit collider sits at camera height, while its seat is placed separately at
        // the seat z.
        var view = Thing<OfficeView>(new Vector3(0f, 1.6f, z), 1f);
        view.interactionType = type;
        view.cameraTargetPosition = Make("Seat", Seat(seat)).transform;
        return view;
    }

    /// <summary>
    /// Applies thirty frames of the same delta, then waits 0.5 s to settle. At -20 per frame the
    /// total is -600, far past any limit, so the result shows the clamped angles.
    /// </summary>
    static void Look(float dx, float dy)
    {
        for (int i = 0; i < 30; i++) { MoveMouse(new Vector2(dx, dy)); Step(); }
        Run(0.5f);
    }

    /// <summary>
    /// True when the rotation is within half a degree of the given pitch and yaw, with no roll.
    /// </summary>
    static bool Turned(Transform t, float x, float y) => Quaternion.Angle(t.localRotation, Quaternion.Euler(x, y, 0f)) < 0.5f;

    static void Sit(AdvancedPlayerController player, bool click = true)
    {
        // A click enters the view being aimed at, and Space leaves the current one.
        if (click) Click(); else Tap(Key.Space);
        Run(player.transitionDuration + 0.04f);
    }

    [Fact]
    public void WalkingFallsBobsStepsAndTheMouseLooks()
    {
        var player = Player(new Vector3(0f, 1f, 0f));
        var steps = player.footstepSource = player.gameObject.AddComponent<AudioSource>();
        AudioClip floor = Clip(), grass = Clip();
        player.floorClips = new[] { floor }; player.grassClips = new[] { grass };
        // The player falls from y 1 onto the floor within one second.
        Run(1f);
        Assert.InRange(player.transform.position.y, -0.01f, 0.01f);

        Press(Key.W);
        // One second of W covers about 5 units and plays three floor steps, while the camera bobs
        // away from its 1.6 height.
        Run(1f);
        Assert.InRange(player.transform.position.z, 4.8f, 5.2f);
        Assert.True(Mathf.Abs(player.playerCamera.localPosition.y - 1.6f) > 0.01f);
        Assert.Equal(new[] { floor, floor, floor }, steps.played);
        // Retagging the floor as Grass switches the following steps to the grass clips.
        GameObject.Find("Floor").tag = "Grass";
        Run(0.5f);
        Release(Key.W);
        Assert.Equal(grass, steps.played.Last());

        // A horizontal delta of 450 turns the body to 90 degrees of yaw. The large vertical delta
        // is clamped, so the camera pitches only to -85.
        MoveMouse(new Vector2(450f, 1000f));
        Step();
        Assert.InRange(player.transform.eulerAngles.y, 89f, 91f);
        Assert.True(Turned(player.playerCamera, -85f, 0f));
    }

    // Issue: InteractionType.StaticObject was renamed Chair_View.
    [Fact]
    public void ChairViewTurnsWithinItsLimitsAndSpaceStandsUp()
    {
        var player = Player();
        var hint = Hints();
        var button = Add<PhysicalButton>("Button", new Vector3(5f, 0f, 0f));
        int pressed = 0;
        button.shortcutKey = Key.Q; button.onPressed.AddListener(() => pressed++);
        var view = View(3f, 3f, InteractionType.Chair_View);
        view.cameraTargetPosition.position = new Vector3(1f, 0f, 3f);
        view.cameraTargetPosition.rotation = Quaternion.Euler(0f, 90f, 0f);
        var chair = view.objectToRotate = Make("Chair").transform;
        view.linkedButtons = new[] { button };
        view.leftLimit = 30f; view.rightLimit = 60f; view.verticalLimit = 20f;
        Run(0.5f);
        // Q before entering the view does not press the linked button. Only the tap inside the
        // view counts, leaving pressed at 1.
        Tap(Key.Q);
        Click();
        // Halfway through the transition, the player is part way from x 0 to the seat at x 1. At
        // the end it sits exactly on the seat, facing its 90 degree yaw, with the Exit hint shown.
        Run(player.transitionDuration / 2);
        Assert.InRange(player.transform.position.x, 0.2f, 0.8f);
        Run(player.transitionDuration / 2 + 0.04f);
        Assert.True(player.transform.position == new Vector3(1f, 0f, 3f) && Turned(player.transform, 0f, 90f));
        Assert.True(hint.hintPanel.activeSelf && hint.hintText.text.Contains("Exit"));
        Tap(Key.Q);
        Assert.Equal(1, pressed);

        // The chair takes the yaw and the camera the pitch. leftLimit 30 stops the chair at -30
        // and rightLimit 60 at +60, verticalLimit 20 holds the camera pitch to ±20, and the body
        // keeps the seat's 90 degrees throughout.
        Look(-20f, 20f);
        Assert.True(Turned(chair, 0f, -30f) && Turned(player.playerCamera, -20f, -30f));
        Look(20f, -20f);
        Assert.True(Turned(chair, 0f, 60f) && Turned(player.playerCamera, 20f, 60f) && Turned(player.transform, 0f, 90f));

        // Space stands the player back up at the origin, with body and camera rotations reset and
        // the hint hidden.
        Sit(player, false);
        Assert.True(player.transform.position == Vector3.zero && Turned(player.transform, 0f, 0f) && Turned(player.playerCamera, 0f, 0f));
        Assert.False(hint.hintPanel.activeSelf);
    }

    [Fact]
    public void ScreenViewFromAChairFreesTheCursorAndSpaceGoesBack()
    {
        var player = Player();
        View(3f, 3f, InteractionType.Chair_View);
        var pc = View(5f, 4.2f, InteractionType.Screen_UI).linkedComputer = Add<ComputerInterface>("PC");
        pc.interfaceLayer = Make("Interface");
        pc.tabImages = new[] { Add<Image>("Tab1"), Add<Image>("Tab2") };
        Run(0.5f);
        pc.interfaceLayer.SetActive(false);
        // The first click sits in the chair view at z 3, and from there the second reaches the
        // screen view. The player is seated at 4.2 with a free cursor and no crosshair, and the
        // arrow keys move the computer's tab selection.
        Sit(player);
        Sit(player);
        Assert.True(player.transform.position == Seat(4.2f) && Cursor.visible && Cursor.lockState == CursorLockMode.None);
        Assert.False(player.crosshairObject.activeSelf);
        Tap(Key.RightArrow);
        Assert.Equal(pc.selectedColor, pc.tabImages[1].color);

        var paper = Add<PaperInspector>("Paper");
        paper.inspectionAnchor = paper.finalLocation = paper.transform;
        // While a paper is held for reading, Space does not leave the screen view.
        paper.Pickup();
        Sit(player, false);
        Assert.True(player.transform.position == Seat(4.2f));
        paper.Drop();

        // Leaving the screen returns to the chair it was entered from and relocks the cursor. A
        // second Space stands the player up.
        Sit(player, false);
        Assert.True(player.transform.position == Seat(3f) && !Cursor.visible && player.crosshairObject.activeSelf);
        Sit(player, false);
        Assert.True(player.transform.position == Vector3.zero);
    }

    [Fact]
    public void AViewEnteredFromAScreenHandsItsInputBackOnReturn()
    {
        var player = Player();
        var hint = Hints();
        var screen = View(3f, 3f, InteractionType.Screen_UI);
        var pc = screen.linkedComputer = Add<ComputerInterface>("PC");
        pc.interfaceLayer = Make("Interface");
        pc.tabImages = new[] { Add<Image>("Tab1"), Add<Image>("Tab2") };
        var button = Add<PhysicalButton>("Button", new Vector3(5f, 0f, 0f));
        int pressed = 0;
        button.shortcutKey = Key.Q; button.onPressed.AddListener(() => pressed++);
        screen.linkedButtons = new[] { button };
        View(5f, 4.2f, InteractionType.Chair_View);
        Run(0.5f);
        pc.interfaceLayer.SetActive(false);
        // Here the chair view is entered from the screen, and inside it the arrow key does not
        // move the tabs.
        Sit(player);
        Sit(player);
        Assert.True(player.transform.position == Seat(4.2f));
        Tap(Key.RightArrow);
        Assert.Equal(pc.selectedColor, pc.tabImages[0].color);

        // Returning to the screen restores the free cursor and hands the keys back. The arrow
        // moves to tab 2, Q presses the screen's linked button, the view stays active and the Use
        // hint shows.
        Sit(player, false);
        Assert.True(player.transform.position == Seat(3f) && Cursor.visible && Cursor.lockState == CursorLockMode.None);
        Assert.False(player.crosshairObject.activeSelf);
        Tap(Key.RightArrow); Tap(Key.Q);
        Assert.Equal(pc.selectedColor, pc.tabImages[1].color);
        Assert.True(pressed == 1 && OfficeView.IsActive);
        Assert.True(hint.hintPanel.activeSelf && hint.hintText.text.Contains("Use"));
    }

    [Fact]
    public void ClickingWorksEachDevice()
    {
        var player = Player();
        // Each device is placed ahead and given 0.6 s so the aim registers. Use clicks, waits,
        // then destroys the device so it cannot block the next one.
        T At<T>() where T : Component { var t = Thing<T>(Ahead); Run(0.6f); return t; }
        void Use(Component c, float wait = 0.2f) { Click(); Run(wait); Object.Destroy(c.gameObject); }
        float Angle(Component c) => Quaternion.Angle(c.transform.localRotation, Quaternion.identity);

        var door = At<MicrowaveDoor>(); Use(door);
        Assert.True(door.isOpen);
        var tube = At<TubeDoor>(); Use(tube);
        Assert.True(tube.IsOpen);
        // The lid needs a full second to swing to about 120 degrees, while the flap ends near 90.
        var lid = At<CapsuleLid>(); Use(lid, 1f);
        Assert.InRange(Angle(lid), 119f, 121f);
        var flap = At<QuickFlapDoor>(); Use(flap);
        Assert.InRange(Angle(flap), 89f, 91f);
        int pressed = 0;
        var button = At<PhysicalButton>(); button.onPressed.AddListener(() => pressed++); Use(button);
        var lever = At<SlotMachineLever>(); lever.onLeverPulled.AddListener(() => pressed++); Use(lever);
        Assert.Equal(2, pressed);
        var paper = At<PaperInspector>();
        paper.inspectionAnchor = paper.finalLocation = paper.transform;
        // One click starts reading, and a later click ends it.
        Click();
        Assert.True(PaperInspector.IsReading);
        Run(0.3f); Use(paper);
        Assert.False(PaperInspector.IsReading);
        // A Holder is placed at the same point, and a right-button press there starts dragging the
        // item.
        Make("Holder", Ahead).tag = "Holder";
        var capsule = At<DraggableItem>();
        PressMouse(1); Step();
        Assert.True(capsule.isDragging);
        ReleaseMouse(1); Object.Destroy(capsule.gameObject);

        var slider = At<DiagonalSlider>();
        // While the left button is held, a 20-unit upward move sets the slider to 0.2. After
        // release, the same move leaves the value unchanged.
        PressMouse(0); Step();
        MoveMouse(new Vector2(0f, 20f)); Step();
        Assert.Equal(0.2f, slider.currentValue, 4);
        ReleaseMouse(0); Step();
        MoveMouse(new Vector2(0f, 20f)); Step();
        Assert.Equal(0.2f, slider.currentValue, 4);
    }

    [Fact]
    public void ItemsComeToHandOrTrayAndSocketsTakeThemInAnArc()
    {
        var player = Player();
        player.holdPoint.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        var item = Thing<InspectableItem>(new Vector3(-1f, 1.6f, 2f), 0.2f, "Moveable");
        var socket = Socket(new Vector3(1f, 1.6f, 2f));
        var tray = Make("Tray", new Vector3(0f, 1f, 3f)).transform;
        var direct = Thing<InspectableItem>(Ahead, 0.2f, "Moveable");
        direct.flyDirectlyToTray = true; direct.specificTray = tray;
        Run(0.3f);

        // Clicking an item carries it to the hold point and parents it there within 0.4 s.
        Face(player, item.transform.position);
        Click();
        Run(0.4f);
        Assert.True(item.transform.parent == player.holdPoint && item.transform.position == player.holdPoint.position);
        Face(player, socket.position);
        // Clicking a socket while holding the item moves it along an arc. After 0.4 s it is above
        // the straight 1.6 line, and 0.5 s later it is parented on the socket.
        Click();
        Run(0.4f);
        Assert.True(item.transform.position.y > 1.65f);
        Run(0.5f);
        Assert.True(item.transform.parent == socket && item.transform.position == socket.position);

        Face(player, Ahead);
        // An item with flyDirectlyToTray goes to its specific tray on click instead of into the
        // hand.
        Click();
        Run(1.1f);
        Assert.True(direct.transform.parent == tray && direct.transform.position == tray.position);

        var box = Thing<FPSClickToMove>(new Vector3(3f, 1f, 0f));
        box.targetTray = tray; Step();
        // The box starts and ends at height 1 yet is above 1.2 halfway, so it travels in an arc
        // before being parented to the tray.
        box.StartMove();
        Run(box.duration / 2);
        Assert.True(box.transform.position.y > 1.2f);
        Run(box.duration / 2 + 0.04f);
        Assert.True(box.transform.parent == tray && box.transform.position == tray.position);
    }

    [Fact]
    public void CrosshairAndCursorReactToWhatIsAimedAt()
    {
        var player = Player();
        player.holdPoint.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        player.defaultCursor = new Texture2D(1, 1); player.hoverCursor = new Texture2D(1, 1);
        var cross = player.crosshairObject.transform;
        Thing<PhysicalButton>(Ahead);
        var slider = Thing<DiagonalSlider>(new Vector3(0f, 1.6f, -2f)).transform.position;
        var opener = Thing<BoxOpener>(new Vector3(-2f, 1.6f, 2f));
        var progress = opener.progressCircle = Add<Image>("Progress");
        var item = Thing<InspectableItem>(new Vector3(2f, 1.6f, -2f), 0.2f, "Moveable").transform.position;
        var socket = Socket(new Vector3(2f, 1.6f, 2f));
        var holo = Add<SocketHologram>("Hologram", default, socket);
        var glow = holo.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Holo"), "_HologramAlpha");
        var empty = new Vector3(-2f, 1.6f, -2f);

        // Aiming at the button grows the crosshair toward hoverScaleFactor, which it reaches from
        // below.
        Run(0.5f);
        Assert.InRange(cross.localScale.x, player.hoverScaleFactor - 0.01f, player.hoverScaleFactor);
        // With the cursor visible, the hover cursor shows while the pointer is over the button at
        // screen centre. Moving the pointer to the corner brings back the default cursor.
        Cursor.visible = true;
        Step();
        Assert.Same(player.hoverCursor, CursorTexture);
        SetMousePosition(new Vector2(Screen.width, Screen.height));
        Step();
        Assert.Same(player.defaultCursor, CursorTexture);
        Cursor.visible = false;

        Face(player, slider);
        // Holding the left button on the slider shrinks the crosshair to nearly zero.
        PressMouse(0);
        Run(0.5f);
        Assert.True(cross.localScale.x < 0.01f);
        ReleaseMouse(0);

        Face(player, opener.transform.position);
        // Holding E on the box opener shows and fills its progress circle. Looking away hides the
        // circle even with E still down.
        Press(Key.E);
        Run(0.5f);
        Assert.True(progress.gameObject.activeSelf && progress.fillAmount > 0.2f);
        Face(player, item);
        Step();
        Assert.False(progress.gameObject.activeSelf);
        Release(Key.E);
        // The click picks up the item now aimed at. Aiming at a socket then raises its hologram
        // alpha to activeOpacity, and aiming at empty space fades it to near 0.
        Click();
        Face(player, socket.position);
        Run(0.5f);
        Assert.InRange(glow.GetFloat("_HologramAlpha"), holo.activeOpacity - 0.05f, holo.activeOpacity);
        Face(player, empty);
        Run(0.5f);
        Assert.InRange(glow.GetFloat("_HologramAlpha"), 0f, 0.05f);
    }

    [Fact]
    public void GameStartPlaysTheIntroThenFreesThePlayer()
    {
        var player = Player();
        var subtitle = Subtitles();
        var root = Make("GameStart"); root.SetActive(false);
        var start = root.AddComponent<GameStartManager>();
        start.introTimeline = Add<PlayableDirector>("Timeline");
        start.startingChair = View(3f, 3f, InteractionType.Chair_View);
        start.introCamera = Make("IntroCamera");
        start.introAudioSource = Add<AudioSource>("Voice");
        start.introVoiceClip = Clip(3f);
        start.introSubtitleText = "Welcome";
        start.introDuration = 2f; start.tutorialDelay = 4f;
        int finished = 0;
        start.onIntroFinished.AddListener(() => finished++);
        root.SetActive(true);
        // On start, the intro places the player at the starting chair's seat, disables the
        // controller and plays the timeline.
        Step();
        Assert.True(player.transform.position == Seat(3f) && !player.enabled);
        Assert.Equal(PlayState.Playing, start.introTimeline.state);

        // After introDuration, the player is enabled, the intro camera is off, the voice clip has
        // played and the subtitle shows its text. onIntroFinished waits until tutorialDelay, 4 s
        // from start, and fires once.
        Run(start.introDuration);
        Assert.True(player.enabled && !start.introCamera.activeSelf);
        Assert.Equal(new[] { start.introVoiceClip }, start.introAudioSource.played);
        Assert.True(subtitle.subtitlePanel.activeSelf && subtitle.subtitleText.text == "Welcome");
        Assert.Equal(0, finished);
        Run(start.tutorialDelay - start.introDuration);
        Assert.Equal(1, finished);
    }
}
