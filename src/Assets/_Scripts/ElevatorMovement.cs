/*
 * Moves the elevator body between two marker transforms in world space and drives the linked doors
 * around each trip. GoUp and GoDown start MoveRoutine only when the elevator is idle and not
 * already at that floor. The routine closes open doors, loops a motor clip and slides at constant
 * speed, then stops the loop, chimes and reopens the doors.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ElevatorMovement : MonoBehaviour
{
    [Header("Patra")]
    public Transform topPosition;
    public Transform bottomPosition;

    [Header("Propojení s dveřmi")]
    public ElevatorDoors doors;

    [Header("Nastavení")]
    public float speed = 3.0f;

    [Header("Zvuky Výtahu")]
    [Tooltip("Zvuk motoru, který hraje ve smyčce během jízdy")]
    public AudioClip movingSound;

    [Tooltip("Cinknutí/pípnutí při příjezdu do patra (volitelné)")]
    public AudioClip arrivalSound;
    private AudioSource audioSource;

    public bool startAtTop = false;

    private bool isMoving = false;
    private bool isAtTop = false;

    void Start()
    {
        isAtTop = startAtTop;
        // Both markers need to be assigned, because the starting floor is read from one of them.
        transform.position = isAtTop ? topPosition.position : bottomPosition.position;

        audioSource = GetComponent<AudioSource>();
    }

    public void GoUp()
    {
        if (isMoving || isAtTop) return;
        StartCoroutine(MoveRoutine(topPosition.position, true));
    }

    public void GoDown()
    {
        if (isMoving || !isAtTop) return;
        StartCoroutine(MoveRoutine(bottomPosition.position, false));
    }

    IEnumerator MoveRoutine(Vector3 targetPos, bool goingUp)
    {
        // Set before the first yield, so any GoUp or GoDown call made during the door wait returns
        // early.
        isMoving = true;

        if (doors != null && doors.isOpen)
        {
            doors.CloseDoors();
            // A fixed pause that does not follow the doors' own speed; at door speed 2 the slide
            // ends after about 0.5 s.
            yield return new WaitForSeconds(1.5f);
        }

        if (audioSource != null && movingSound != null)
        {
            audioSource.clip = movingSound;
            audioSource.loop = true;
            audioSource.Play();
        }

        while (Vector3.Distance(transform.position, targetPos) > 0.01f)
        {
            // Moves at most speed units per second, so a 3-unit shaft at speed 3 takes about one
            // second.
            transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
            yield return null;
        }

        transform.position = targetPos;
        isAtTop = goingUp;
        isMoving = false;

        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.loop = false;

            if (arrivalSound != null)
            {
                audioSource.PlayOneShot(arrivalSound);
            }
        }

        if (doors != null) doors.OpenDoors();
    }
}
