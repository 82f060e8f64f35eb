/*
 * Slides two door transforms between their starting local positions and those positions plus a
 * per-door offset. Start records the closed poses and derives the open ones from them, so the
 * doors must stand closed when the scene starts. OpenDoors and CloseDoors play a one-shot clip,
 * cancel any running slide and start MoveDoors toward the other pose.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ElevatorDoors : MonoBehaviour
{
    [Header("Dveře")]
    public Transform door1;
    public Transform door2;

    [Header("Zvuky Dveří")]
    public AudioClip openSound;
    public AudioClip closeSound;
    private AudioSource audioSource;

    [Header("Směr a vzdálenost otevření (Offset)")]
    [Tooltip("Vyplň osu, po které to má reálně jet. Třeba Z = 1.5")]
    public Vector3 door1MoveOffset = new Vector3(0f, 0f, 1.5f);

    [Tooltip("Vyplň osu, po které to má reálně jet. Třeba Z = -1.5")]
    public Vector3 door2MoveOffset = new Vector3(0f, 0f, -1.5f);

    [Header("Rychlost")]
    public float speed = 2.0f;

    private Vector3 door1ClosedPos;
    private Vector3 door2ClosedPos;
    private Vector3 door1OpenPos;
    private Vector3 door2OpenPos;

    public bool isOpen = false;
    private Coroutine moveCoroutine;

    void Start()
    {
        if (door1 != null) door1ClosedPos = door1.localPosition;
        if (door2 != null) door2ClosedPos = door2.localPosition;

        if (door1 != null) door1OpenPos = door1ClosedPos + door1MoveOffset;
        if (door2 != null) door2OpenPos = door2ClosedPos + door2MoveOffset;

        audioSource = GetComponent<AudioSource>();
    }

    public void OpenDoors()
    {
        if (isOpen) return;
        if (audioSource != null && openSound != null) audioSource.PlayOneShot(openSound);
        // Stopping the old slide lets a close interrupt an opening halfway, and the new slide
        // starts from wherever the doors stand.
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(MoveDoors(door1OpenPos, door2OpenPos));
        // isOpen flips as soon as the slide starts, so a second OpenDoors call during the motion
        // returns early.
        isOpen = true;
    }

    public void CloseDoors()
    {
        if (!isOpen) return;
        if (audioSource != null && closeSound != null) audioSource.PlayOneShot(closeSound);
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(MoveDoors(door1ClosedPos, door2ClosedPos));
        isOpen = false;
    }

    IEnumerator MoveDoors(Vector3 target1, Vector3 target2)
    {
        float t = 0f;
        Vector3 start1 = door1 != null ? door1.localPosition : Vector3.zero;
        Vector3 start2 = door2 != null ? door2.localPosition : Vector3.zero;

        while (t < 1f)
        {
            // t reaches 1 after about 1/speed seconds, so speed 2 gives a half-second slide
            // whatever distance is left.
            t += Time.deltaTime * speed;
            if (door1 != null) door1.localPosition = Vector3.Lerp(start1, target1, t);
            if (door2 != null) door2.localPosition = Vector3.Lerp(start2, target2, t);
            yield return null;
        }

        if (door1 != null) door1.localPosition = target1;
        if (door2 != null) door2.localPosition = target2;
    }
}
