/*
 * Swings a door about its local Y axis between its starting rotation and that rotation turned by
 * openAngleY, playing a sound on each move. OpenDoor and CloseDoor flip isOpen at once and then
 * animate, so isOpen reports the commanded state, not whether the swing has finished.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AirlockDoor : MonoBehaviour
{
    [Header("Nastavení Rotace")]
    [Tooltip("O kolik stupňů se mají dveře otočit (např. 90 nebo -90 podle toho, kam se mají otevírat)")]
    public float openAngleY = 90f;
    public float speed = 3f;

    [Header("Zvuky (Volitelné)")]
    public AudioClip moveSound; 

    private AudioSource audioSource;
    private Quaternion closedRotation;
    private Quaternion openRotation;
    public bool isOpen = false;
    
    private Coroutine moveCoroutine;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 1f; 

        // Both end poses are captured once here, so the door must be placed closed in the scene
        // before Start runs.
        closedRotation = transform.localRotation;
        
        Vector3 openEuler = transform.localEulerAngles;
        openEuler.y += openAngleY;
        openRotation = Quaternion.Euler(openEuler);
    }

    public void OpenDoor()
    {
        if (isOpen) return;
        isOpen = true;
        
        if (audioSource != null && moveSound != null) audioSource.PlayOneShot(moveSound);
        
        // Stopping the running swing lets a reversal start from wherever the door currently is.
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(RotateDoor(openRotation));
    }

    public void CloseDoor()
    {
        if (!isOpen) return;
        isOpen = false;
        
        if (audioSource != null && moveSound != null) audioSource.PlayOneShot(moveSound);
        
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(RotateDoor(closedRotation));
    }

    IEnumerator RotateDoor(Quaternion targetRot)
    {
        float t = 0;
        Quaternion startRot = transform.localRotation;
        
        // t grows by deltaTime*speed, so with speed 3 every swing lasts about a third of a second
        // however far the door has to turn; the final assignment snaps to the exact target after
        // the last step.
        while (t < 1f)
        {
            t += Time.deltaTime * speed;
            transform.localRotation = Quaternion.Lerp(startRot, targetRot, t);
            yield return null;
        }
        
        transform.localRotation = targetRot; 
    }
}
