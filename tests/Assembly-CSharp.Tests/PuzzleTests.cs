/*
 * Exercises the puzzle stations through the shared builders. The stations are a tabbed PC with a
 * virus scanner, a trigger that reveals hidden plans once the scanner has marked the path, a
 * microwave whose closed door with a virus inside drives a three-question quiz, and an analyzer
 * whose three sliders decide whether the socketed virus becomes an antidote. Each builder fills in
 * fields while objects are inactive, then activates them and lets the host advance. Tests drive
 * keys and the mouse through the host, advance time with its step and run calls, and assert on
 * colors, pages, texts, played clips and destroyed objects.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests : Scene
{
    // The PC with three tabs; the second page holds the virus scanner (three entries, the last infected).
    static (ComputerInterface pc, VirusScanner scanner) Computer()
    {
        // The object stays inactive until every reference below is assigned, so Unity wakes the
        // components with their fields already set. Activating it at the end and stepping one
        // frame gives them their start-up pass.
        var go = Make("PC"); go.SetActive(false);
        var pc = go.AddComponent<ComputerInterface>();
        pc.interfaceLayer = Make("Interface");
        pc.tabImages = new[] { Add<Image>("Tab0"), Add<Image>("Tab1"), Add<Image>("Tab2") };
        pc.contentPages = new[] { Make("Page0"), Make("Page1"), Make("Page2") };
        pc.pcAudio = go.AddComponent<AudioSource>(); pc.navigationSound = Clip();
        // Parenting the scanner under the second page ties its active state to that page, which is
        // tab index 1.
        var scanner = Add<VirusScanner>("Scanner", default, pc.contentPages[1].transform);
        scanner.scanEntries = new[] { Add<Image>("Sample0"), Add<Image>("Sample1"), Add<Image>("Sample2") };
        // Index 2 makes the last of the three entries the infected one. The scan test relies on
        // this when it scans entry 0 first and expects CLEAN.
        scanner.infectedIndex = 2;
        scanner.statusText = Add<TextMeshProUGUI>("Status");
        go.SetActive(true); pc.SetInputActive(true);
        Host.Step();
        return (pc, scanner);
    }

    [Fact]
    public void ArrowsCycleTabsOrMoveTheScanCursor()
    {
        var (pc, scanner) = Computer();
        // From tab 0 a left press wraps to the last tab, index 2, which turns green while tab 0
        // goes gray. A second press lands on tab 1, the scanner page. Each tab change plays the
        // navigation clip, hence the count of two.
        Host.Tap(Key.LeftArrow);
        Assert.Equal(Color.green, pc.tabImages[2].color);
        Assert.Equal(Color.gray, pc.tabImages[0].color);
        Assert.True(pc.contentPages[2].activeSelf);
        Host.Tap(Key.LeftArrow);
        Assert.True(pc.contentPages[1].activeSelf);
        Assert.Equal(2, pc.pcAudio.played.Count);

        Host.Step();
        // With the scanner page showing, the right arrow moves the scan cursor from entry 0 to
        // entry 1 instead of changing tabs. No clip plays, so the count stays at 2.
        Host.Tap(Key.RightArrow);
        Assert.Equal(Color.green, scanner.scanEntries[1].color);
        Assert.Equal(Color.gray, scanner.scanEntries[0].color);
        Assert.Equal(2, pc.pcAudio.played.Count);
    }

    static PlanRevealTrigger Plans()
    {
        // The 2x2x2 trigger box is centred at (0,1,5), so a player moved to (0,0,5) ends up inside
        // it.
        var trigger = Add<PlanRevealTrigger>("PlanTrigger", new Vector3(0f, 1f, 5f));
        Box(trigger.gameObject, new Vector3(2f, 2f, 2f), true);
        trigger.hiddenPlans = new[] { Make("Plan0"), Make("Plan1") };
        return trigger;
    }

    [Fact]
    public void ScanningTheVirusMarksThePathAndThePlayerRevealsThePlans()
    {
        var player = Player();
        var (pc, scanner) = Computer();
        var trigger = Plans();
        var plans = trigger.hiddenPlans;
        // Starting on tab 0, one right press opens the scanner page. Space scans entry 0, which is
        // not the infected index, so after the scan time the status reads CLEAN and the path stays
        // unmarked.
        Host.Tap(Key.RightArrow); Host.Step();
        Host.Tap(Key.Space);
        Host.Run(scanner.scanTime);
        Assert.Equal("CLEAN", scanner.statusText.text);
        Assert.False(VirusScanner.isPathMarked);
        // Two right presses move the cursor from entry 0 to entry 2, the infected one. This time
        // the enter button starts the scan, and once it finishes the static flag is set.
        Host.Tap(Key.RightArrow); Host.Tap(Key.RightArrow);
        pc.OnButtonEnter();
        Host.Run(scanner.scanTime);
        Assert.True(VirusScanner.isPathMarked);
        // Marking the path alone reveals nothing; the plans wait for the player to enter the
        // trigger.
        Assert.False(plans[0].activeSelf);

        // Entering the trigger shows the first plan at once and the next plan one reveal delay
        // later. One further delay after the last plan, the trigger object is destroyed, which
        // Unity's overloaded == reports as null.
        player.transform.position = new Vector3(0f, 0f, 5f); Host.Step();
        Assert.True(plans[0].activeSelf);
        Assert.False(plans[1].activeSelf);
        Host.Run(trigger.revealDelay);
        Assert.True(plans[1].activeSelf);
        Host.Run(trigger.revealDelay);
        Assert.True(trigger == null);
    }

    [Fact]
    public void NoPlansWithoutAMarkedPath()
    {
        // The flag is static and may still be true from the scan test, so it is cleared here.
        VirusScanner.isPathMarked = false;
        var player = Player();
        var trigger = Plans();
        Host.Step();
        // A full second inside the trigger with the flag cleared leaves the first plan hidden and
        // the trigger alive.
        player.transform.position = new Vector3(0f, 0f, 5f); Host.Run(1f);
        Assert.False(trigger.hiddenPlans[0].activeSelf);
        Assert.True(trigger != null);
    }

    /// <summary>
    /// Each answer button gets its own object and a listener that calls the quiz with a fixed
    /// answer. The quiz test relies on list order, because moving the selection cursor picks the
    /// next button in the list.
    /// </summary>
    static Button Answer(UnityAction onClick) { var b = Add<Button>("Answer"); b.onClick.AddListener(onClick); return b; }

    // The microwave (door closed at -180) wired to the quiz PC, and a green, pulsating, spiky virus in its socket.
    static (MicrowaveLogic logic, MicrowaveDoor door, ComputerQuiz quiz, VirusData virus) Microwave()
    {
        var go = Make("QuizPC"); go.SetActive(false);
        var quiz = go.AddComponent<ComputerQuiz>();
        quiz.standbyScreen = Make("Standby"); quiz.gameUI = Make("UI_Overlay");
        quiz.scanImage = Add<Image>("Scan"); quiz.questionText = Add<TextMeshProUGUI>("Question");
        quiz.selectionBorder = (RectTransform)Add<Image>("Border").transform;
        quiz.pageColors = Make("Colors"); quiz.pagePulsating = Make("Pulse"); quiz.pageShape = Make("Shape"); quiz.pageFinal = Make("Final");
        quiz.buttonsColors = new List<Button> { Answer(() => quiz.ButtonClicked_Color("Red")), Answer(() => quiz.ButtonClicked_Color("Green")) };
        quiz.buttonsPulsating = new List<Button> { Answer(() => quiz.ButtonClicked_Pulsating(true)), Answer(() => quiz.ButtonClicked_Pulsating(false)) };
        quiz.buttonsShape = new List<Button> { Answer(() => quiz.ButtonClicked_Shape("Round")), Answer(() => quiz.ButtonClicked_Shape("Spiky")) };

        // The door starts at the closed angle, -180 around Y, and opens toward -90. Its box sits
        // straight ahead of a player camera at (0,1.6,0), so a click from there hits it.
        var door = Add<MicrowaveDoor>("Door", new Vector3(0f, 1.6f, 2f));
        door.closedAngle = new Vector3(0f, -180f, 0f); door.openAngle = new Vector3(0f, -90f, 0f);
        door.transform.localRotation = Quaternion.Euler(door.closedAngle);
        Box(door.gameObject, new Vector3(0.5f, 0.5f, 0.5f));
        var logic = Add<MicrowaveLogic>("Microwave");
        logic.doorTransform = door.transform;
        // The interior light starts off; the quiz test expects it on once the virus sits in the
        // closed microwave.
        logic.interiorLight = Add<Light>("Light"); logic.interiorLight.enabled = false;
        logic.microwaveSocket = Make("Socket").transform; logic.connectedComputer = quiz;
        go.SetActive(true);

        // The virus is parented to the socket after the quiz is active. Its attributes (green,
        // pulsating, spiky) are the answers the quiz accepts.
        var virus = Add<VirusData>("Virus", default, logic.microwaveSocket);
        virus.virusSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        virus.color = VirusData.VirusColor.Green; virus.isPulsating = true; virus.shape = VirusData.VirusShape.Spiky;
        return (logic, door, quiz, virus);
    }

    [Fact]
    public void AVirusInTheClosedMicrowaveStartsTheQuizToCompletion()
    {
        var (logic, _, quiz, virus) = Microwave();
        // One frame after the virus sits in the closed microwave, the light is on and the standby
        // screen shows. After the start delay, the game UI replaces standby, shows the virus
        // sprite and asks the color question.
        Host.Step();
        Assert.True(logic.interiorLight.enabled && quiz.standbyScreen.activeSelf);
        Host.Run(logic.startDelay);
        Assert.True(quiz.gameUI.activeSelf && !quiz.standbyScreen.activeSelf);
        Assert.Same(virus.virusSprite, quiz.scanImage.sprite);
        Assert.Equal("WHAT COLOR IS IT?", quiz.questionText.text);

        // Right selects the second color button (Green), and Down selects the second shape button
        // (Spiky). The pulsating answer keeps the first button (true). After each correct answer,
        // 0.3 seconds is enough for the next question to appear.
        Host.Tap(Key.RightArrow); Host.Tap(Key.Space); Host.Run(0.3f);
        Assert.Equal("IS IT PULSATING?", quiz.questionText.text);
        Host.Tap(Key.Space); Host.Run(0.3f);
        Assert.Equal("WHAT SHAPE IS IT?", quiz.questionText.text);
        Host.Tap(Key.DownArrow); Host.Tap(Key.Space); Host.Run(0.3f);
        Assert.StartsWith("ANALYSIS COMPLETE!", quiz.questionText.text);
        Assert.True(quiz.pageFinal.activeSelf);
    }

    [Fact]
    public void WrongAnswerFlashesRedAndOpeningResetsTheQuiz()
    {
        // The player supplies the camera whose click opens the door later in this test.
        Player();
        var (logic, door, quiz, _) = Microwave();
        Host.Run(logic.startDelay + 0.1f);
        var border = quiz.selectionBorder.GetComponent<Image>();
        // Space answers Red, the first button, which is wrong for a green virus. The border
        // flashes the wrong color and is back to normal within half a second, while the color page
        // and question stay.
        Host.Tap(Key.Space);
        Assert.Equal(quiz.colorWrong, border.color);
        Host.Run(0.5f);
        Assert.Equal(quiz.colorNormal, border.color);
        Assert.Equal("WHAT COLOR IS IT?", quiz.questionText.text);
        Assert.True(quiz.pageColors.activeSelf);

        // After two clicks 0.3 seconds apart the door counts as open. Within a second it is within
        // one degree of the open angle, the light is off and the quiz is back on standby.
        Host.Click(); Host.Run(0.3f); Host.Click();
        Assert.True(door.isOpen);
        Host.Run(1f);
        Assert.InRange(Quaternion.Angle(door.transform.localRotation, Quaternion.Euler(door.openAngle)), 0f, 1f);
        Assert.False(logic.interiorLight.enabled);
        Assert.True(quiz.standbyScreen.activeSelf && !quiz.gameUI.activeSelf);
    }

    static DiagonalSlider Slider(Vector3 position, float value)
    {
        var slider = Add<DiagonalSlider>("Slider", position); slider.currentValue = value;
        // Each slider has its own small collider so a click along the camera ray can grab it.
        Box(slider.gameObject, new Vector3(0.2f, 0.2f, 0.2f));
        return slider;
    }

    // The analyzer with a virus in its output socket; the sliders start at the given values.
    static AnalyzerManager Analyzer(float v1, float v2, float v3)
    {
        var analyzer = Add<AnalyzerManager>("Analyzer");
        analyzer.slider1 = Slider(new Vector3(0f, 1.6f, 2f), v1);
        analyzer.slider2 = Slider(new Vector3(1f, 1.6f, 2f), v2);
        analyzer.slider3 = Slider(new Vector3(2f, 1.6f, 2f), v3);
        analyzer.audioSource = analyzer.gameObject.AddComponent<AudioSource>();
        analyzer.soundSuccess = Clip(); analyzer.soundError = Clip();
        analyzer.light1 = Add<MeshRenderer>("Light1"); analyzer.light2 = Add<MeshRenderer>("Light2"); analyzer.light3 = Add<MeshRenderer>("Light3");
        analyzer.matRed = new Material(Shader.Find("Lit")); analyzer.matGreen = new Material(Shader.Find("Lit"));
        analyzer.outputSocket = Make("Output").transform;
        // The VirusData under the output socket is what a successful synthesis removes.
        Add<VirusData>("Virus", default, analyzer.outputSocket);
        var antidote = Make("Antidote"); Make("Liquid", default, antidote.transform);
        // The antidote template and its child start on the HeldItem layer; the success test
        // expects the spawned copy and its child on layer 0.
        antidote.layer = antidote.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HeldItem");
        analyzer.antidotePrefab = antidote;
        analyzer.successEffect = Make("Sparks");
        return analyzer;
    }

    [Fact]
    public void SlidersInRangeTurnTheVirusIntoTheAntidote()
    {
        Player();
        // With values 0, 0.8 and 0.4, slider 1 starts out of range and shows the red material,
        // while slider 2 is in range and shows green.
        var analyzer = Analyzer(0f, 0.8f, 0.4f);
        var slider = analyzer.slider1; float changed = -1f;
        slider.onValueChanged.AddListener(v => changed = v);
        Host.Run(0.3f);
        Assert.Same(analyzer.matRed, analyzer.light1.material);
        Assert.Same(analyzer.matGreen, analyzer.light2.material);

        // Slider 1 sits at camera height straight ahead, so the press grabs it. Moving the mouse
        // up 25 units raises its value from 0 to 0.25 and fires the change event with 0.25. The
        // slider then sits 0.125 (0.25 times 0.5) along the normalized (0,1,1) diagonal from its
        // start.
        Host.PressMouse(0); Host.Step();
        Host.MoveMouse(new Vector2(0f, 25f)); Host.Step();
        Host.ReleaseMouse(0); Host.Step();
        Assert.Equal(0.25f, slider.currentValue, 4);
        Assert.Equal(0.25f, changed, 4);
        Assert.True(slider.transform.localPosition == new Vector3(0f, 1.6f, 2f) + new Vector3(0f, 1f, 1f).normalized * 0.125f);
        Assert.Same(analyzer.matGreen, analyzer.light1.material);

        var virus = analyzer.outputSocket.GetComponentInChildren<VirusData>();
        // With all three values in range, synthesis destroys the virus by the next frame. It
        // parents an antidote copy to the output socket, spawns the sparks and plays only the
        // success clip.
        analyzer.CheckSynthesis();
        Host.Step();
        Assert.True(virus == null);
        var antidote = GameObject.Find("Antidote(Clone)");
        Assert.Same(analyzer.outputSocket, antidote.transform.parent);
        Assert.Equal(0, antidote.layer);
        Assert.Equal(0, antidote.transform.GetChild(0).gameObject.layer);
        Assert.NotNull(GameObject.Find("Sparks(Clone)"));
        Assert.Equal(new[] { analyzer.soundSuccess }, analyzer.audioSource.played);
    }

    [Fact]
    public void OutOfRangeOnlyPlaysTheErrorSound()
    {
        // 0.5 on slider 1 is out of range, so synthesis keeps the virus, spawns no antidote and
        // plays only the error clip.
        var analyzer = Analyzer(0.5f, 0.8f, 0.4f);
        Host.Step();
        analyzer.CheckSynthesis();
        Host.Step();
        Assert.NotNull(analyzer.outputSocket.GetComponentInChildren<VirusData>());
        Assert.Null(GameObject.Find("Antidote(Clone)"));
        Assert.Equal(new[] { analyzer.soundError }, analyzer.audioSource.played);
    }
}
