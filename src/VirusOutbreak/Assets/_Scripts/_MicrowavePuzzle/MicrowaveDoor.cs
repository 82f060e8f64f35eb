/*
 * Swings the object between two local Euler angles. ToggleDoor flips isOpen, and each frame Update
 * slerps the local rotation part of the way toward the matching angle, so the door eases in and
 * slows as it nears it.
 */
using UnityEngine;

public class MicrowaveDoor : MonoBehaviour
{
    [Header("Nastavení")]
    public Vector3 closedAngle = Vector3.zero;
    public Vector3 openAngle = new Vector3(0, 90, 0);

    public float speed = 5f;

    [Header("STAV (Sleduj tohle)")]
    public bool isOpen = false;

    private float lastInteractTime;

    void Update()
    {
        Vector3 targetAngle = isOpen ? openAngle : closedAngle;

        transform.localRotation = Quaternion.Slerp(transform.localRotation, 
                                                   Quaternion.Euler(targetAngle), 
                                                   Time.deltaTime * speed);
    }

    public void ToggleDoor()
    {
        // Toggles within half a second of the last accepted one are ignored, so a repeated
        // interaction can't flip the door straight back.
        if (Time.time - lastInteractTime < 0.5f) return;
        lastInteractTime = Time.time;

        isOpen = !isOpen;

        Debug.Log("!!! ZMĚNA !!! Nový stav je: " + isOpen);
    }
}
