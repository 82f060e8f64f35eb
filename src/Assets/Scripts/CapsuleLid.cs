/*
 * Swings a lid about a local axis between the pose it had at Start (closed) and that pose turned
 * by openAngle (open). ToggleLid and ForceClose set a target rotation and restart one AnimateLid
 * coroutine, which eases the lid toward that target.
 */
using UnityEngine;
using System.Collections;

public class CapsuleLid : MonoBehaviour
{
    [Header("Nastavení")]
    public Vector3 rotationAxis = Vector3.right; 
    public float openAngle = 120f;
    public float animationSpeed = 5f;

    [Header("Debug")]
    public bool testToggle = false;

    private bool isOpen = false;
    private Quaternion initialRotation;
    private Quaternion targetRotation;
    private Coroutine runningCoroutine;
    
    // Zámek proti blikání
    private float lastToggleTime = -1f; 
    private float toggleCooldown = 0.2f; 

    void Start()
    {
        initialRotation = transform.localRotation;
        targetRotation = initialRotation;
    }

    void Update()
    {
        if (testToggle)
        {
            testToggle = false;
            ToggleLid();
        }
    }

    public void ToggleLid()
    {
        // With a 0.2 s cooldown, a second call at 1.10 s after one at 1.00 s is ignored. The
        // starting value of -1 lets the first call at time 0 through.
        if (Time.time - lastToggleTime < toggleCooldown) return;
        lastToggleTime = Time.time;

        isOpen = !isOpen;

        float angle = isOpen ? openAngle : 0f;
        Quaternion rotationOffset = Quaternion.AngleAxis(angle, rotationAxis);
        // Multiplying on the right turns the lid about rotationAxis in its own starting frame, not
        // in world or parent space.
        targetRotation = initialRotation * rotationOffset;

        // Only one animation runs at a time, and a new one starts from the lid's current pose.
        if (runningCoroutine != null) StopCoroutine(runningCoroutine);
        runningCoroutine = StartCoroutine(AnimateLid());
    }

    public void ForceClose()
    {
        // ForceClose neither checks nor resets the cooldown.
        if (isOpen) 
        {
            isOpen = false;
            targetRotation = initialRotation;
            if (runningCoroutine != null) StopCoroutine(runningCoroutine);
            runningCoroutine = StartCoroutine(AnimateLid());
        }
    }

    private IEnumerator AnimateLid()
    {
        float timeLimit = 2f; // Pojistka proti zaseknutí
        float timer = 0;

        while (Quaternion.Angle(transform.localRotation, targetRotation) > 0.1f && timer < timeLimit)
        {
            timer += Time.deltaTime;

            // Each frame covers a fixed share of the remaining angle. At 60 fps with speed 5, that
            // is about 8%, so the motion eases out.
            transform.localRotation = Quaternion.Slerp(
                transform.localRotation, 
                targetRotation, 
                Time.deltaTime * animationSpeed
            );
            yield return null;
        }
        // Snaps to the exact target once within 0.1 degrees or after the 2 s limit.
        transform.localRotation = targetRotation;
    }
}
