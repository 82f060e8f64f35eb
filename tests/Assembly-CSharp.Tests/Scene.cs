using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the few objects a test needs, as a scene would hold them, on a fresh stand-in scene.
public abstract class Scene : IDisposable
{
    /// <summary>
    /// Clearing on both construction and Dispose starts every test on an empty scene and leaves
    /// nothing to the next.
    /// </summary>
    protected Scene() => Host.Clear();
    public void Dispose() => Host.Clear();

    protected static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the position set below is relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    protected static T Add<T>(string name, Vector3 position = default, Transform parent = null) where T : Component
        => Make(name, position, parent).AddComponent<T>();

    protected static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// One channel at 1000 Hz, so the sample count is seconds × 1000 (2 s gives 2000); fractions of
    /// a millisecond are dropped.
    /// </summary>
    protected static AudioClip Clip(float seconds = 1f) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);

    // A camera tagged MainCamera looking along +Z from the given point.
    protected static Camera MainCamera(Vector3 position = default)
    {
        var cam = Add<Camera>("Main Camera", position);
        // The MainCamera tag is what makes Camera.main return this camera.
        cam.tag = "MainCamera";
        return cam;
    }

    // The subtitle bar and the hint panel as the sector's canvas holds them.
    protected static SubtitleManager Subtitles()
    {
        // Inactive while wired so the manager's Awake sees its panel and text.
        var go = Make("Subtitles"); go.SetActive(false);
        var subs = go.AddComponent<SubtitleManager>();
        subs.subtitlePanel = Make("Panel", default, go.transform);
        subs.subtitleText = Add<TMPro.TextMeshProUGUI>("Text", default, subs.subtitlePanel.transform);
        go.SetActive(true);
        return subs;
    }

    protected static HintManager Hints()
    {
        var go = Make("Hints"); go.SetActive(false);
        var hints = go.AddComponent<HintManager>();
        hints.hintPanel = Make("HintPanel", default, go.transform);
        hints.hintText = Add<TMPro.TextMeshProUGUI>("HintText", default, hints.hintPanel.transform);
        go.SetActive(true);
        return hints;
    }

    // The player as the sector holds it: a CharacterController body tagged Player, standing on a
    // floor, with the main camera at eye height (1.6) and a hold point in front of the camera.
    protected static AdvancedPlayerController Player(Vector3 position = default)
    {
        // The floor's top face is at y 0 (centre -0.5, height 1), where the player stands.
        Box(Make("Floor", new Vector3(0f, -0.5f, 0f)), new Vector3(100f, 1f, 100f));
        var body = Make("Player", position);
        // Inactive while the controller's fields are set; activation below runs Awake with them in
        // place.
        body.SetActive(false);
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("Player");
        var controller = body.AddComponent<CharacterController>();
        // With the default height of 2, the capsule spans y 0 to 2 above the body's origin.
        controller.center = new Vector3(0f, 1f, 0f);
        var player = body.AddComponent<AdvancedPlayerController>();
        var cam = MainCamera(new Vector3(0f, 1.6f, 0f));
        cam.transform.SetParent(body.transform, false);
        player.playerCamera = cam.transform;
        // The hold point is 0.5 ahead of the camera, in camera space.
        player.holdPoint = Make("HoldPoint", new Vector3(0f, 0f, 0.5f), cam.transform).transform;
        player.crosshairObject = Make("Crosshair");
        body.SetActive(true);
        Host.Step();
        return player;
    }

    // Turns the player's body so that the camera's ray (level, at eye height) passes through the point.
    protected static void Face(AdvancedPlayerController player, Vector3 point)
    {
        Vector3 d = point - player.playerCamera.position;
        // Dropping y keeps the turn a pure yaw, so the camera stays level; the point must not lie
        // straight above or below the eye, or the direction is zero.
        d.y = 0f;
        player.transform.rotation = Quaternion.LookRotation(d);
    }
}
