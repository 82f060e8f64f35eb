/*
 * Lets the player drag a rigidbody with the mouse, pulls it toward the nearest object tagged with
 * holderTag, and on release either snaps it into that holder along a curved path or lets it fall.
 * Update picks the holder and computes a target pose from the cursor each frame, and FixedUpdate
 * moves the body toward that pose through its velocity and MoveRotation. StartDrag must be called
 * from outside to begin a drag, while a right mouse button release ends it. Eject and ForceRelease
 * return the body to free physics, and Eject also blocks holder detection for one second.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class DraggableItem : MonoBehaviour
{
    [Header("Odkazy")]
    public CapsuleLid lidScript;

    [Header("Nastavení")]
    public string holderTag = "Holder";
    public float snapDistance = 0.5f;

    [Header("Magnetismus")]
    public float magnetThreshold = 2.0f;
    [Range(0f, 1f)]
    public float magnetStrength = 0.5f;

    [Header("Animace")]
    public float snapDuration = 0.3f;
    public float arcHeight = 0.1f;

    [Header("Rotace v ruce")]
    public Vector3 holdRotationOffset = new Vector3(0, 75f, 0);

    [Header("Fyzika")]
    public float positionSmoothTime = 0.05f;
    public float rotationSpeed = 20f;         

    public bool isDragging = false;
    public bool isSnapped = false;

    private Rigidbody rb;
    private Camera playerCamera;
    private float objectDistanceZ;
    private Vector3 currentVelocityRef;

    private Transform activeHolder;
    private Vector3 calculatedTargetPosition;
    private Quaternion calculatedTargetRotation;

    /// <summary>
    /// FindClosestHolder reports no holder until one second after this time, so an ejected item is
    /// neither magnetised nor snapped back at once.
    /// </summary>
    private float lastEjectTime = 0f;

    void Start()
    {
        playerCamera = Camera.main;
        if (playerCamera == null) playerCamera = FindAnyObjectByType<Camera>();

        rb = GetComponent<Rigidbody>();
        rb.interpolation = RigidbodyInterpolation.Interpolate; 

        FindClosestHolder();

        // An item placed within snapDistance of a holder at startup counts as snapped and is
        // frozen in place with no animation.
        if (activeHolder != null && Vector3.Distance(transform.position, activeHolder.position) <= snapDistance)
        {
            isSnapped = true;
            rb.isKinematic = true;
        }
    }

    void Update()
    {
        if (isDragging)
        {
            FindClosestHolder();
            CalculateTargetTransforms(); 

            if (Mouse.current.rightButton.wasReleasedThisFrame)
            {
                EndDrag();
            }
        }
    }

    void FixedUpdate()
    {
        if (isDragging)
        {
            ApplyPhysicsMovement();
        }
    }

    /// <summary>
    /// Scans every tagged object and keeps the nearest, with ties going to the first found because
    /// the comparison is strict. With no tagged objects the holder becomes null.
    /// </summary>
    void FindClosestHolder()
    {
        if (Time.time - lastEjectTime < 1.0f)
        {
            activeHolder = null;
            return;
        }

        GameObject[] holders = GameObject.FindGameObjectsWithTag(holderTag);
        float closestDist = float.PositiveInfinity;
        Transform bestHolder = null;

        foreach (GameObject h in holders)
        {
            float dist = Vector3.Distance(transform.position, h.transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                bestHolder = h.transform;
            }
        }
        activeHolder = bestHolder;
    }

 
    public void StartDrag()
    {
        Debug.Log("Pokus o chycení kapsle...");

        // Stops a running snap coroutine so it no longer writes the transform while the player
        // drags.
        StopAllCoroutines();
        isSnapped = false;
        isDragging = true;

        if (lidScript != null)
        {
            lidScript.ForceClose();
        }

        rb.isKinematic = false;
        rb.useGravity = false;
        rb.freezeRotation = true; 

        rb.linearDamping = 0f;
        rb.angularDamping = 0f;

        // Keeps the item's depth from the camera so the cursor maps onto a plane at that same
        // distance for the whole drag.
        objectDistanceZ = playerCamera.WorldToScreenPoint(transform.position).z;
        calculatedTargetPosition = transform.position;
        calculatedTargetRotation = transform.rotation;
        currentVelocityRef = Vector3.zero;
    }

    public void ForceRelease()
    {
        activeHolder = null;
        isSnapped = false;
        isDragging = false;
        rb.isKinematic = false;
        rb.useGravity = true; 
        rb.constraints = RigidbodyConstraints.None;
        rb.WakeUp();
    }

    void CalculateTargetTransforms()
    {
        Vector2 mouseScreenPos = Mouse.current.position.ReadValue();
        Vector3 screenPos = new Vector3(mouseScreenPos.x, mouseScreenPos.y, objectDistanceZ);
        Vector3 targetPointWorld = playerCamera.ScreenToWorldPoint(screenPos);

        Vector3 rawTargetPos = targetPointWorld;
        Quaternion baseRotation = playerCamera.transform.rotation;

        if (activeHolder != null)
        {
            float dist = Vector3.Distance(transform.position, activeHolder.position);
            if (dist < magnetThreshold)
            {
                // The pull eases in quadratically. With threshold 2 and strength 0.5, a distance
                // of 1 gives (1-0.5)^2*0.5 = 0.125, and a distance of 0 gives 0.5. Only the z
                // coordinate is pulled.
                float t = Mathf.Pow(1f - (dist / magnetThreshold), 2) * magnetStrength;
                rawTargetPos.z = Mathf.Lerp(targetPointWorld.z, activeHolder.position.z, t);
                baseRotation = Quaternion.Slerp(playerCamera.transform.rotation, activeHolder.rotation, t);
            }
        }

        calculatedTargetPosition = rawTargetPos;

        Quaternion finalRot = baseRotation * Quaternion.Euler(holdRotationOffset);

        Vector2 mouseDelta = Mouse.current.delta.ReadValue();
        // Tilts the item by 4 degrees per pixel of mouse movement this frame, so a 5 pixel upward
        // move adds -20 degrees about x.
        Quaternion bobRotation = Quaternion.Euler(-mouseDelta.y * 4.0f, 0, -mouseDelta.x * 4.0f);

        calculatedTargetRotation = finalRot * bobRotation;
    }

    void ApplyPhysicsMovement()
    {
        // SmoothDamp gives where the body should be after this step, and the velocity is set so
        // physics covers that gap in exactly one fixed step.
        Vector3 newPosition = Vector3.SmoothDamp(rb.position, calculatedTargetPosition, ref currentVelocityRef, positionSmoothTime);

        rb.linearVelocity = (newPosition - rb.position) / Time.fixedDeltaTime;

        // With rotationSpeed 20 and a 0.02 s step, each step closes 40 percent of the remaining
        // angle.
        Quaternion nextRotation = Quaternion.Slerp(rb.rotation, calculatedTargetRotation, Time.fixedDeltaTime * rotationSpeed);
        rb.MoveRotation(nextRotation);
    }

    void EndDrag()
    {
        isDragging = false;
        rb.freezeRotation = false;

        // Keeps only a tenth of the drag velocity so the item doesn't fly off on release. Gravity
        // stays off if it snaps.
        rb.linearVelocity = rb.linearVelocity * 0.1f;

        if (activeHolder != null && Vector3.Distance(transform.position, activeHolder.position) <= snapDistance)
        {
            StartCoroutine(SnapToTargetBezier(activeHolder));
        }
        else
        {
            rb.useGravity = true;
        }
    }

    public void Eject(Vector3 forceVector)
    {
        Debug.Log("Kapsle vystřelena!");
        isSnapped = false;
        isDragging = false;
        activeHolder = null;
        lastEjectTime = Time.time;

        rb.isKinematic = false;
        rb.useGravity = true;
        rb.freezeRotation = false;

        
        rb.interpolation = RigidbodyInterpolation.Interpolate;

        rb.linearDamping = 0f;
        rb.angularDamping = 0.05f;

        // The force is an impulse, so it changes velocity at once, scaled by the body's mass.
        rb.AddForce(forceVector, ForceMode.Impulse);
    }

    IEnumerator SnapToTargetBezier(Transform holder)
    {
        isSnapped = true;
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        Quaternion endRot = holder.rotation;

        // A quadratic Bezier whose control point sits arcHeight above the midpoint makes the path
        // rise before it lands. The holder's position is read again each frame, so a moving holder
        // is followed.
        Vector3 midPoint = (startPos + holder.position) / 2f;
        Vector3 controlPoint = midPoint + Vector3.up * arcHeight;

        float elapsedTime = 0f;
        while (elapsedTime < snapDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / snapDuration;
            // Position runs linearly in t while rotation eases with SmoothStep.
            float rotT = Mathf.SmoothStep(0f, 1f, t);

            Vector3 m1 = Vector3.Lerp(startPos, controlPoint, t);
            Vector3 m2 = Vector3.Lerp(controlPoint, holder.position, t);
            transform.position = Vector3.Lerp(m1, m2, t);

            transform.rotation = Quaternion.Slerp(startRot, endRot, rotT);
            yield return null;
        }

        // On the last frame t can pass 1, so the exact pose is set here before the body is made
        // kinematic to hold it.
        transform.position = holder.position;
        transform.rotation = endRot;
        rb.isKinematic = true;
    }
}
