/*
 * Moves the object onto a target Transform over a given duration, either straight or along an
 * upward arc, then snaps it there and parents it. MoveToTarget ignores calls while a move is
 * running, and isMoving is cleared only when the coroutine ends. The Rigidbody is made kinematic
 * so physics does not pull the object off its path.
 */
using System.Collections;
using UnityEngine;

public class InspectableItem : MonoBehaviour
{
    [Header("Nastavení automatiky")]
    public bool flyDirectlyToTray = false;
    public Transform specificTray = null;

    private bool isMoving = false;
    private Rigidbody rb;
    private Collider col;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }

    public void MoveToTarget(Transform target, bool useArc, float duration = 0.5f)
    {
        if (!isMoving)
        {
            StartCoroutine(MoveRoutine(target, useArc, duration));
        }
    }

    IEnumerator MoveRoutine(Transform target, bool useArc, float duration)
    {
        isMoving = true;

        if (rb != null) rb.isKinematic = true;

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0f;

        while (time < 1f)
        {
            // Time runs from 0 to 1. With duration 0.5 and a 0.02 s frame it grows by 0.04, so the
            // move takes about 25 frames. Lerp and Slerp clamp the last overshoot past 1.
            time += Time.deltaTime / duration;
            
            // Získáme aktuální cílovou pozici a rotaci v každém snímku!
            Vector3 currentTargetPos = target.position;
            Quaternion currentTargetRot = target.rotation;

            if (useArc)
            {
                // This traces a quadratic Bezier through a control point 0.5 above the midpoint,
                // recomputed each frame. At time 0.5 the object sits 0.25 above the midpoint.
                Vector3 dynamicMidPoint = (startPos + currentTargetPos) / 2f;
                Vector3 dynamicControlPoint = dynamicMidPoint + (Vector3.up * 0.5f); 
                
                Vector3 q0 = Vector3.Lerp(startPos, dynamicControlPoint, time);
                Vector3 q1 = Vector3.Lerp(dynamicControlPoint, currentTargetPos, time);
                transform.position = Vector3.Lerp(q0, q1, time);
            }
            else
            {
                transform.position = Vector3.Lerp(startPos, currentTargetPos, time); 
            }
            
            transform.rotation = Quaternion.Slerp(startRot, currentTargetRot, time);
            yield return null;
        }
        
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.SetParent(target);
        
        isMoving = false;
    }
}
