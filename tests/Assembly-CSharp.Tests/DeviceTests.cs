using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class DeviceTests : Scene
{
    static void Walk(AdvancedPlayerController player, Vector3 to) { player.transform.position = to; Host.Step(); }

    static PhysicalButton Button()
    {
        var go = Make("Button", new Vector3(0f, 1f, 0f));
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Lit"), "_BaseColor", "_EmissionColor");
        var button = go.AddComponent<PhysicalButton>();
        button.pressSound = Clip(); button.releaseSound = Clip(); button.shortcutKey = Key.E;
        Host.Step();
        return button;
    }

    [Fact]
    public void APushMovesFadesSoundsAndFires()
    {
        var button = Button(); int pressed = 0;
        button.onPressed.AddListener(() => pressed++);
        Host.Tap(Key.E);
        Assert.Equal(0, pressed);
        button.SetKeyboardInput(true);
        Host.Tap(Key.E);
        Assert.Equal(1, pressed);
        var material = button.GetComponent<Renderer>().material;
        Assert.True(material.GetColor("_BaseColor").r > 0.95f);
        Host.Run(0.06f);
        Assert.True(button.transform.localPosition == new Vector3(0f, 1f - button.pressDepth, 0f));

        Host.Run(1f);
        Assert.True(button.transform.localPosition == new Vector3(0f, 1f, 0f));
        Assert.Equal(button.defaultColor, material.GetColor("_BaseColor"));
        Assert.Equal(new[] { button.pressSound, button.releaseSound }, button.GetComponent<AudioSource>().played);
    }

    [Fact]
    public void PushWhilePressedIgnoredAndDisableResets()
    {
        var button = Button(); int pressed = 0;
        button.onPressed.AddListener(() => pressed++);
        button.Push(); button.Push();
        Assert.Equal(1, pressed);
        Assert.Single(button.GetComponent<AudioSource>().played);

        Host.Step();
        button.enabled = false;
        Assert.True(button.transform.localPosition == new Vector3(0f, 1f, 0f));
        Assert.Equal(button.defaultColor, button.GetComponent<Renderer>().material.GetColor("_BaseColor"));
        button.enabled = true; button.Push();
        Assert.Equal(2, pressed);
    }

    // An airlock chamber at z 5 between door1 (z 3.9) and door2 (z 6.1).
    static AirlockManager Airlock()
    {
        var airlock = Add<AirlockManager>("Airlock", new Vector3(0f, 1f, 5f));
        var box = airlock.GetComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(2f, 2f, 2f);
        airlock.door1 = Add<AirlockDoor>("Door1", new Vector3(0f, 1f, 3.9f)); airlock.door2 = Add<AirlockDoor>("Door2", new Vector3(0f, 1f, 6.1f));
        airlock.pressurizeSound = Clip();
        Host.Step();
        return airlock;
    }

    [Fact]
    public void ThePlayerEnteringCyclesTheAirlock()
    {
        var player = Player(); var airlock = Airlock();
        airlock.OpenFromOutside_Door1();
        Host.Run(1f);
        Assert.True(airlock.door1.isOpen);
        Assert.InRange(airlock.door1.transform.localEulerAngles.y, 89.9f, 90.1f);

        Walk(player, new Vector3(0f, 0f, 5f));
        Host.Run(airlock.entryDelay);
        Assert.False(airlock.door1.isOpen);
        Host.Run(1f);
        Assert.Equal(new[] { airlock.pressurizeSound }, airlock.GetComponent<AudioSource>().played);
        Assert.False(airlock.door2.isOpen);
        Host.Run(airlock.pressurizeTime);
        Assert.True(airlock.door2.isOpen);

        Walk(player, new Vector3(0f, 0f, 9f));
        Assert.False(airlock.door2.isOpen);
    }

    [Fact]
    public void NoDoorOpensWhileTheOtherIsOpenOrCycling()
    {
        var player = Player(); var airlock = Airlock();
        airlock.OpenFromOutside_Door1(); airlock.OpenFromOutside_Door2();
        Assert.False(airlock.door2.isOpen);

        player.transform.position = new Vector3(0f, 0f, 5f);
        Host.Run(airlock.entryDelay + 0.1f);
        Assert.False(airlock.door1.isOpen);
        airlock.OpenFromOutside_Door1(); airlock.OpenFromOutside_Door2();
        Assert.False(airlock.door1.isOpen || airlock.door2.isOpen);
    }

    // The elevator car (built inactive) between the floors at z 5: bottom at y 0, top at y 6.
    static ElevatorMovement Elevator()
    {
        var car = Make("Elevator"); car.SetActive(false);
        var lift = car.AddComponent<ElevatorMovement>();
        lift.bottomPosition = Make("Bottom", new Vector3(0f, 0f, 5f)).transform;
        lift.topPosition = Make("Top", new Vector3(0f, 6f, 5f)).transform;
        lift.movingSound = Clip(); lift.arrivalSound = Clip();
        return lift;
    }

    [Fact]
    public void TheElevatorCarriesThePlayerUp()
    {
        var player = Player();
        var lift = Elevator();
        var car = lift.transform; Box(Make("CarFloor", new Vector3(0f, -0.05f, 0f), car), new Vector3(2f, 0.1f, 2f));
        var doors = lift.doors = Add<ElevatorDoors>("Doors", default, car);
        var zone = Add<ElevatorZone>("Zone", new Vector3(0f, 1f, 0f), car);
        Box(zone.gameObject, new Vector3(1.8f, 2f, 1.8f), true);
        zone.doors = doors; car.gameObject.SetActive(true);
        Host.Step();
        doors.OpenDoors(); Host.Run(1f);

        Walk(player, new Vector3(0f, 0f, 5f));
        Assert.Same(car, player.transform.parent);
        Host.Run(zone.closeDelay);
        Assert.False(doors.isOpen);

        var audio = lift.GetComponent<AudioSource>();
        lift.GoUp(); Host.Run(1f);
        Assert.True(audio.isPlaying && audio.clip == lift.movingSound && audio.loop);
        Host.Run(1.1f);
        Assert.True(car.position == lift.topPosition.position && player.transform.position == lift.topPosition.position);
        Assert.Equal(new[] { lift.movingSound, lift.arrivalSound }, audio.played);
        Assert.True(doors.isOpen);

        Walk(player, new Vector3(0f, 6f, 9f));
        Assert.Null(player.transform.parent);
    }

    [Fact]
    public void GoingUpWhenUpOrMovingDoesNothing()
    {
        var lift = Elevator();
        lift.startAtTop = true; lift.gameObject.SetActive(true);
        Host.Step();
        lift.GoUp(); Host.Run(0.5f);
        Assert.Empty(lift.GetComponent<AudioSource>().played);
        Assert.True(lift.transform.position == lift.topPosition.position);

        lift.GoDown(); Host.Run(0.5f);
        lift.GoUp(); Host.Run(2f);
        Assert.True(lift.transform.position == lift.bottomPosition.position);
    }

    [Fact]
    public void ClickingTheLeverPullsAndSpringsBack()
    {
        Player();
        var lever = Add<SlotMachineLever>("Lever", new Vector3(0f, 1.6f, 2f)); Box(lever.gameObject, Vector3.one * 0.2f);
        int pulled = 0; lever.onLeverPulled.AddListener(() => pulled++);
        Host.Run(0.3f); Host.Click();
        Host.Run(1f / lever.pullSpeed + 0.04f);
        Assert.Equal(1, pulled);
        Assert.True(lever.transform.localRotation == Quaternion.Euler(lever.pullAngle));
        Host.Run(lever.bottomDelay + 1f / lever.returnSpeed + 0.04f);
        Assert.True(lever.transform.localRotation == Quaternion.identity);
    }

    [Fact]
    public void PullWhileMovingIsIgnored()
    {
        var lever = Add<SlotMachineLever>("Lever");
        int pulled = 0; lever.onLeverPulled.AddListener(() => pulled++);
        Host.Step();
        lever.TriggerLever(); Host.Run(0.3f);
        lever.TriggerLever(); Host.Run(1f);
        Assert.Equal(1, pulled);
    }

    [Fact]
    public void TheRadioPlaysWrapsAndTheAdvisorReactsToOff()
    {
        var go = Make("Radio"); go.SetActive(false);
        var radio = go.AddComponent<RadioSystem>(); radio.radioSource = go.AddComponent<AudioSource>();
        radio.playlist = new[] { Clip(60f), Clip(60f), Clip(60f) };
        radio.songNames = new[] { "Alpha", "Beta", "Gamma" };
        var display = Make("Display").AddComponent<RectTransform>(); display.sizeDelta = new Vector2(300f, 50f);
        radio.displayText = Add<TextMeshProUGUI>("Text", default, display);
        radio.advisorVoiceSource = Add<AudioSource>("Advisor"); radio.quickReactionClip = Clip();
        var manager = Subtitles();
        go.SetActive(true);
        Host.Step();
        Host.Run(radio.radioStartDelay);
        Assert.True(radio.radioSource.isPlaying && radio.radioSource.clip == radio.playlist[0]);
        Assert.Equal("Alpha    *** ", radio.displayText.text);
        var rect = (RectTransform)radio.displayText.transform; float x = rect.anchoredPosition.x;
        Host.Step();
        Assert.True(rect.anchoredPosition.x < x);

        radio.PlayPreviousSong();
        Assert.Same(radio.playlist[2], radio.radioSource.clip);
        radio.PlayNextSong();
        Assert.Same(radio.playlist[0], radio.radioSource.clip);
        Host.Run(60.1f);
        Assert.True(radio.radioSource.isPlaying && radio.radioSource.clip == radio.playlist[1]);

        SectorIntroVoice.IntroFinished = true; SectorIntroVoice.TimeWhenIntroFinished = Time.time;
        radio.ToggleRadioOnOff();
        Assert.True(radio.displayText.text == "RADIO OFF" && !radio.radioSource.isPlaying);
        Host.Step();
        Assert.Equal(new[] { radio.quickReactionClip }, radio.advisorVoiceSource.played);
        Assert.StartsWith("Well, that was quick.", manager.subtitleText.text);
        radio.ToggleRadioOnOff(); radio.ToggleRadioOnOff();
        Assert.Single(radio.advisorVoiceSource.played);
    }

    [Fact]
    public void TheNatureZoneBlendsInAndOut()
    {
        var player = Player(); var zone = Add<NatureZone>("NatureZone", new Vector3(0f, 1f, 5f));
        Box(zone.gameObject, new Vector3(2f, 2f, 2f), true);
        zone.targetRenderer = Add<MeshRenderer>("Plants");
        zone.targetRenderer.sharedMaterial = new Material(Shader.Find("Nature"), "_TransitionValue");
        zone.sfxSource = Add<AudioSource>("Sfx"); zone.musicSource = Add<AudioSource>("Music");
        zone.enterSound = Clip(); zone.exitSound = Clip(); zone.natureMusic = Clip(30f);
        Host.Step();
        var material = zone.targetRenderer.material;

        Walk(player, new Vector3(0f, 0f, 5f));
        Host.Run(zone.blendInTime / 2f);
        Assert.InRange(material.GetFloat("_TransitionValue"), 0.4f, 0.6f);
        Assert.False(zone.musicSource.isPlaying);
        Host.Run(zone.blendInTime / 2f + 0.04f);
        Assert.Equal(1f, material.GetFloat("_TransitionValue"));
        Assert.True(zone.musicSource.isPlaying && zone.musicSource.clip == zone.natureMusic && zone.musicSource.loop);

        Walk(player, Vector3.zero);
        Assert.False(zone.musicSource.isPlaying);
        Host.Run(zone.blendOutTime + 0.04f);
        Assert.Equal(0f, material.GetFloat("_TransitionValue"));
        Assert.Equal(new[] { zone.enterSound, zone.exitSound }, zone.sfxSource.played);
    }

    [Fact]
    public void RoomLightsOnlyWhilePlayerInside()
    {
        var player = Player(); var room = Add<RoomLighting>("Room", new Vector3(0f, 1f, 5f));
        Box(room.gameObject, new Vector3(2f, 2f, 2f), true);
        room.roomLights = new[] { Make("Lamp1"), Make("Lamp2") };
        Host.Step();
        Assert.False(room.roomLights[0].activeSelf || room.roomLights[1].activeSelf);
        Walk(player, new Vector3(0f, 0f, 5f));
        Assert.True(room.roomLights[0].activeSelf && room.roomLights[1].activeSelf);
        Walk(player, Vector3.zero);
        Assert.False(room.roomLights[0].activeSelf || room.roomLights[1].activeSelf);
    }

    [Fact]
    public void TheSpinnerTurnsAtItsSpeed()
    {
        var spinner = Add<AutoSpinner>("Fan"); spinner.speed = 90f;
        Host.Run(0.5f);
        Assert.InRange(spinner.transform.localEulerAngles.z, 44.9f, 45.1f);
    }

    [Fact]
    public void TheLiquidLevelEasesToItsScale()
    {
        var scaler = Add<ObjectScaler>("Liquid"); var slider = Add<Slider>("Level");
        slider.onValueChanged.AddListener(scaler.SetScaleY);
        Host.Step();
        slider.value = 0.5f; Host.Step();
        Assert.InRange(scaler.transform.localScale.y, 1.1f, 2f);
        Host.Run(5f);
        Assert.InRange(scaler.transform.localScale.y, 12.98f, 13.01f);
        Assert.Equal(1f, scaler.transform.localScale.x);
    }
}
