using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the few objects a test needs, as a scene would hold them, on a fresh stand-in scene.
public abstract class Scene : IDisposable
{
    protected Scene() => Host.Clear();
    public void Dispose() => Host.Clear();

    protected static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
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

    protected static AudioClip Clip(float seconds = 1f) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);

    // A camera tagged MainCamera looking along +Z from the given point.
    protected static Camera MainCamera(Vector3 position = default)
    {
        var cam = Add<Camera>("Main Camera", position);
        cam.tag = "MainCamera";
        return cam;
    }
}
