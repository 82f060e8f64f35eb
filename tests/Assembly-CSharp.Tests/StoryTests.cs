/*
 * Checks the narrative pieces: subtitle timing, the sector intro voice, the radio message, the
 * robot guide's scripted sequence, the hint panel and icon, and the game-state flag. Subtitles and
 * hints come from the shared builders. The intro, radio and robot are never given a reference to
 * the subtitle manager, yet their lines appear in it. The static flags on SectorIntroVoice and
 * GameState are reset before use because they persist between tests. Timing is checked by
 * advancing the host clock in fixed amounts and sampling texts, alphas, positions and played
 * clips.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class StoryTests : Scene
{
    /// <summary>
    /// The builder adds no CanvasGroup to the panel, so this reads one the manager attaches itself.
    /// </summary>
    static float Alpha(SubtitleManager s) => s.subtitlePanel.GetComponent<CanvasGroup>().alpha;

    [Fact]
    public void SubtitleFadesInHoldsFadesOutAndIsReplaced()
    {
        var subs = Subtitles();
        Host.Step();
        Assert.False(subs.subtitlePanel.activeSelf);

        // With a 1 second duration, alpha is partway at 0.14 s, full by 0.44 s and still full at
        // 1.24 s. By 1.74 s the panel is hidden.
        subs.ShowSubtitle("Hello", 1f);
        Assert.True(subs.subtitlePanel.activeSelf);
        Assert.Equal("Hello", subs.subtitleText.text);
        Host.Run(0.14f);
        Assert.InRange(Alpha(subs), 0.2f, 0.8f);
        Host.Run(0.3f);
        Assert.Equal(1f, Alpha(subs));
        Host.Run(0.8f);
        Assert.Equal(1f, Alpha(subs));
        Host.Run(0.5f);
        Assert.False(subs.subtitlePanel.activeSelf);

        // A new subtitle replaces a running one at once, and its own 0.5 second duration applies.
        // The panel is gone 1.3 seconds later, long before the 10 second line would have ended.
        subs.ShowSubtitle("Long one", 10f);
        Host.Run(1f);
        subs.ShowSubtitle("Short one", 0.5f);
        Assert.Equal("Short one", subs.subtitleText.text);
        Host.Run(1.3f);
        Assert.False(subs.subtitlePanel.activeSelf);
    }

    [Fact]
    public void SectorIntroSpeaksTenLinesInOrder()
    {
        // The static finished flag is cleared so the loop below waits for this intro rather than
        // an earlier one.
        SectorIntroVoice.IntroFinished = false;
        var subs = Subtitles();
        var go = Make("Intro"); go.SetActive(false);
        var intro = go.AddComponent<SectorIntroVoice>();
        intro.voiceAudioSource = go.AddComponent<AudioSource>();
        intro.voiceAudioSource.clip = Clip(30f);
        go.SetActive(true);

        // Nothing plays in the first 1.9 seconds. The loop then steps up to 1700 frames until the
        // intro reports finished, recording each new non-empty subtitle once.
        Host.Run(1.9f);
        Assert.Empty(intro.voiceAudioSource.played);
        var lines = new List<string>();
        for (int i = 0; i < 1700 && !SectorIntroVoice.IntroFinished; i++)
        {
            Host.Step();
            string text = subs.subtitleText.text;
            if (text != "" && (lines.Count == 0 || lines[^1] != text)) lines.Add(text);
        }
        // One 30 second clip carries all ten lines, and the recorded finish time falls between
        // 32.8 and 33 seconds.
        Assert.Single(intro.voiceAudioSource.played);
        Assert.Equal(10, lines.Count);
        Assert.StartsWith("Hello there", lines[0]);
        Assert.StartsWith("Good luck", lines[9]);
        Assert.InRange(SectorIntroVoice.TimeWhenIntroFinished, 32.8f, 33f);
    }

    [Fact]
    public void RadioPlaysTheMessageWithItsSubtitle()
    {
        var subs = Subtitles();
        var radio = Add<RadioCommunicator>("Radio");
        radio.messageClip = Clip(2f);
        radio.messageSubtitle = "Good work.";
        Host.Step();
        // The radio plays its clip through an AudioSource on its own object and shows its subtitle
        // in the shared manager.
        radio.PlayPuzzleCompleteMessage();
        Assert.Equal(new[] { radio.messageClip }, radio.GetComponent<AudioSource>().played);
        Assert.True(subs.subtitlePanel.activeSelf && subs.subtitleText.text == "Good work.");
    }

    [Fact]
    public void RadioWithoutAClipWarnsAndPlaysNothing()
    {
        var radio = Add<RadioCommunicator>("Radio");
        Host.Step();
        var warnings = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
        Application.logMessageReceived += log;
        // Without a clip the call logs exactly one warning and plays nothing. The finally block
        // detaches the temporary log handler even if the call throws.
        try { radio.PlayPuzzleCompleteMessage(); }
        finally { Application.logMessageReceived -= log; }
        Assert.Single(warnings);
        Assert.Empty(radio.GetComponent<AudioSource>().played);
    }

    // The robot and its story trigger as the sector holds them; the player stands at the origin.
    static RobotGuide Robot(out GameObject player, out GameObject item)
    {
        // This player is only a tagged body with a CharacterController and no player script, which
        // is enough to fire the story trigger.
        player = Make("Player"); player.tag = "Player";
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        var go = Make("Robot", new Vector3(0f, 0f, 10f)); go.SetActive(false);
        var robot = go.AddComponent<RobotGuide>();
        robot.voiceAudioSource = go.AddComponent<AudioSource>();
        robot.player = player.transform;
        robot.mouthTransform = Make("Mouth", new Vector3(0f, 1f, 0.3f), go.transform).transform;
        // The intro and give-item clips last 1 second, and the follow and final clips last 2.
        // Those two clips each carry two subtitle parts.
        robot.line1_Intro = Clip(1f); robot.line2_GiveItem = Clip(1f);
        robot.line3_FollowMe = Clip(2f); robot.line4_Final = Clip(2f);
        robot.subtitle1_Intro = "one"; robot.subtitle2_GiveItem = "two";
        robot.subtitle3_Part1 = "three a"; robot.subtitle3_Part2 = "three b";
        robot.subtitle4_Part1 = "four a"; robot.subtitle4_Part2 = "four b";
        robot.questItemToGive = item = Make("Scissors", new Vector3(3f, 1f, 10f));
        robot.itemDestination = Make("ItemSpot", new Vector3(3.5f, 0f, 10f)).transform;
        robot.finalDestinationRoom = Make("FinalRoom", new Vector3(3.5f, 0f, 30f)).transform;
        go.SetActive(true);
        // The 2x2x2 story trigger is centred at (0,1,5), on the path from the origin to the robot
        // at z 10.
        var trigger = Make("StoryTrigger", new Vector3(0f, 1f, 5f));
        Box(trigger, new Vector3(2f, 2f, 2f), true);
        trigger.AddComponent<StoryTrigger>().robotNPC = robot;
        Host.Step();
        return robot;
    }

    [Fact]
    public void RobotGuideTellsTheStory()
    {
        var subs = Subtitles();
        var robot = Robot(out var player, out var item);
        var voice = robot.voiceAudioSource;
        int hints = 0;
        robot.onShowScissorsHint.AddListener(() => hints++);
        Assert.False(item.activeSelf);

        // Stepping into the trigger starts the story. Two frames later the trigger is gone, the
        // intro clip plays with subtitle "one", and the mouth scale rises above 1.1 while the line
        // plays.
        player.transform.position = new Vector3(0f, 0f, 5f);
        Host.Step(); Host.Step();
        Assert.True(GameObject.Find("StoryTrigger") == null);
        Assert.True(voice.played.Single() == robot.line1_Intro && subs.subtitleText.text == "one");
        float mouthMax = 0f;
        for (int i = 0; i < 20; i++) { Host.Step(); mouthMax = Mathf.Max(mouthMax, robot.mouthTransform.localScale.y); }
        Assert.True(mouthMax > 1.1f);

        // After the intro the robot walks at more than 1 unit per second and its mouth is back at
        // scale 1. It reaches the item spot at (3.5,0,10), and within 0.9 s it plays line two,
        // shows the scissors and raises the hint event once.
        Host.Run(1f);
        Assert.True(robot.GetComponent<UnityEngine.AI.NavMeshAgent>().velocity.magnitude > 1f);
        Assert.Equal(1f, robot.mouthTransform.localScale.y);
        Host.Run(1f);
        Assert.Equal(new Vector3(3.5f, 0f, 10f), robot.transform.position);
        Host.Run(0.9f);
        Assert.True(voice.played.Count == 2 && item.activeSelf && hints == 1 && subs.subtitleText.text == "two");

        // The robot then waits, facing the player, until the scissors are moved; lifting them one
        // unit counts. Within 1.1 s the follow line plays, and its second subtitle part follows a
        // second later.
        Host.Run(3f);
        Assert.Equal(2, voice.played.Count);
        Vector3 toPlayer = player.transform.position - robot.transform.position;
        Assert.True(Vector3.Dot(robot.transform.forward, toPlayer.normalized) > 0.99f);
        item.transform.position += Vector3.up;
        Host.Run(1.1f);
        Assert.True(voice.played.Count == 3 && subs.subtitleText.text == "three a");
        Host.Run(1f);
        Assert.Equal("three b", subs.subtitleText.text);

        // After walking to the final room, the robot stays silent until the player steps 3 units
        // in front of it. The final line then plays with its two parts a second apart.
        Host.Run(8f);
        Assert.True(robot.transform.position == new Vector3(3.5f, 0f, 30f) && voice.played.Count == 3);
        player.transform.position = new Vector3(3.5f, 0f, 27f);
        Host.Step(); Host.Step();
        Assert.True(voice.played.Count == 4 && subs.subtitleText.text == "four a");
        Host.Run(1f);
        Assert.Equal("four b", subs.subtitleText.text);
    }

    [Fact]
    public void RobotStoryStartsOnlyOnce()
    {
        var robot = Robot(out _, out _);
        // A second call while the story is running is ignored, so only one clip has played.
        robot.StartStorySequence();
        Host.Run(0.5f);
        robot.StartStorySequence();
        Host.Run(0.5f);
        Assert.Single(robot.voiceAudioSource.played);
    }

    [Fact]
    public void HintsFadeAndTheIconPopsBobsAndHides()
    {
        var hints = Hints();
        var cam = MainCamera();
        // Turning the camera 30 degrees makes the icon's matching rotation a real check rather
        // than the default.
        cam.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        var iconGo = Make("Icon", new Vector3(0f, 1f, 3f)); iconGo.SetActive(false);
        var icon = iconGo.AddComponent<HintIcon>();
        // The curve overshoots to 1.3 at 0.6 and settles at 1, giving the pop-in its bounce.
        icon.bounceCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.6f, 1.3f), new Keyframe(1f, 1f));
        iconGo.SetActive(true);
        Host.Step();
        Assert.False(hints.hintPanel.activeSelf || iconGo.activeSelf);

        // The hint text is set at once, the panel reaches full alpha within 0.6 s, and after
        // hiding it is inactive within another 0.6 s.
        hints.ShowHint("Press E");
        Assert.Equal("Press E", hints.hintText.text);
        Host.Run(0.6f);
        Assert.Equal(1f, hints.hintPanel.GetComponent<CanvasGroup>().alpha);
        hints.HideHint();
        Host.Run(0.6f);
        Assert.False(hints.hintPanel.activeSelf);

        // At 0.3 s the icon is mid-bounce, with scale between 1.2 and 1.4. By 0.8 s it is at scale
        // 1, has bobbed more than 0.1 vertically and matches the camera's rotation. Hiding shrinks
        // it to zero and deactivates it.
        icon.ShowHint();
        Host.Run(0.3f);
        Assert.InRange(iconGo.transform.localScale.x, 1.2f, 1.4f);
        float y = iconGo.transform.position.y;
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, iconGo.transform.localScale);
        Assert.True(Mathf.Abs(iconGo.transform.position.y - y) > 0.1f);
        Assert.True(Quaternion.Angle(cam.transform.rotation, iconGo.transform.rotation) < 0.1f);
        icon.HideHint();
        Host.Run(0.3f);
        Assert.True(!iconGo.activeSelf && iconGo.transform.localScale == Vector3.zero);

        // The static flag is cleared first so StartGame is seen to set it.
        GameState.isGameActive = false;
        Make("GameState").AddComponent<GameState>().StartGame();
        Assert.True(GameState.isGameActive);
    }
}
