/*
 * Controls a gecko that faces the camera while idle, runs along escapePath once the player comes
 * within runTriggerDistance, and can be clicked to fly in an arc into holdPoint and then into a
 * GeckoSocket's target. The flags isInHand, isMoving, isRunning, isOnSocket and hasEscaped gate
 * each behaviour. Update reasserts the wanted animation, then runs the escape step and the click
 * check; LateUpdate turns the head; MoveRoutine does every flight. Pickup goes through
 * InventoryManager and PickableItem, and placing resets the hand pose and removes the gecko from
 * the inventory.
 */
using UnityEngine;
using System.Collections;

public class GeckoGrab : MonoBehaviour
{
    [Header("Základní nastavení")]
    public Camera playerCamera;
    public Transform holdPoint;
    public Transform playerTransform;

    [Header("Animace")]
    public Animator geckoAnimator;
    public string animBase = "GekoBase";
    public string animWalk = "GekoWalk";
    public string animGrab = "GekoGrab";
    /// <summary>
    /// Remembered so Update can replay the state after the Animator was inactive or drifted to
    /// another state.
    /// </summary>
    private string targetAnim = ""; 

    [Header("Otáčení hlavy")]
    public Transform headBone;
    public float headLookSpeed = 5f;

    [Header("Útěk (Chování)")]
    public float runTriggerDistance = 4f;
    public float runSpeed = 3f;
    public Transform[] escapePath;

    [Header("Parametry letu (Chytání)")]
    public float interactionDistance = 5f;
    public float moveDuration = 0.4f;
    public float arcHeight = 0.5f;

    private bool isInHand = false;
    private bool isMoving = false;
    private bool isOnSocket = false;
    
    private bool isRunning = false;
    private int currentPathIndex = 0;
    private bool hasEscaped = false;

    
    private Collider[] allColliders;
    private Rigidbody rb;
    private Vector3 originalScale;

    void Start()
    {
        allColliders = GetComponentsInChildren<Collider>();
        rb = GetComponent<Rigidbody>();
        
        if (playerCamera == null) playerCamera = Camera.main;
        if (playerTransform == null) playerTransform = playerCamera.transform;
        
        originalScale = transform.localScale;

        if (geckoAnimator != null) geckoAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        SetAnim(animBase);
    }
    
    void OnEnable()
    {
        if (isInHand) SetAnim(animGrab);
        else SetAnim(animBase);
    }

    void SetAnim(string newAnim)
    {
        targetAnim = newAnim;
        // Play is skipped on an inactive Animator, but targetAnim still records the request, so
        // OnEnable or Update applies it later.
        if (geckoAnimator != null && geckoAnimator.gameObject.activeInHierarchy)
            geckoAnimator.Play(newAnim);
    }

    void Update()
    {
        if (geckoAnimator != null && targetAnim != "")
        {
            // Replays only when the Animator is neither already in the wanted state nor blending,
            // so a running transition is not cut off each frame.
            if (!geckoAnimator.GetCurrentAnimatorStateInfo(0).IsName(targetAnim) && !geckoAnimator.IsInTransition(0))
            {
                geckoAnimator.Play(targetAnim);
            }
        }
        
        HandleEscapeAI();
        HandleClick();
    }

    void LateUpdate()
    {
        if (!isRunning && !isMoving && !isInHand)
        {
            if (headBone != null && playerCamera != null)
            {
                Vector3 direction = playerCamera.transform.position - headBone.position;
                if (direction != Vector3.zero)
                {
                    headBone.rotation = Quaternion.LookRotation(direction);
                }
            }
        }
    }

    void HandleEscapeAI()
    {
        if (isInHand || isMoving || hasEscaped || isOnSocket) return;

        // Distance is checked only before running starts; once running, the gecko keeps going
        // wherever the player is, and with an empty escapePath it never runs.
        if (!isRunning && playerTransform != null && escapePath.Length > 0)
        {
            float dist = Vector3.Distance(transform.position, playerTransform.position);
            if (dist <= runTriggerDistance)
            {
                isRunning = true;
                SetAnim(animWalk); 
            }
        }

        if (isRunning && currentPathIndex < escapePath.Length)
        {
            Transform targetPoint = escapePath[currentPathIndex];
            
            transform.position = Vector3.MoveTowards(transform.position, targetPoint.position, runSpeed * Time.deltaTime);
            
            Vector3 direction = (targetPoint.position - transform.position).normalized;
            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * 10f);
            }

            // Within 0.1 units of a waypoint the next one becomes the target; passing the last one
            // ends the run and sets hasEscaped.
            if (Vector3.Distance(transform.position, targetPoint.position) < 0.1f)
            {
                currentPathIndex++;
                if (currentPathIndex >= escapePath.Length)
                {
                    isRunning = false;
                    hasEscaped = true;
                    SetAnim(animBase); 
                }
            }
        }
    }

    void HandleClick()
    {
        if (isMoving) return;

        // The ray goes straight out of the camera's centre, not through the mouse cursor, and
        // QueryTriggerInteraction.Collide makes trigger colliders count as hits too.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            RaycastHit[] hits = Physics.RaycastAll(ray, interactionDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide);

            // RaycastAll returns hits in no guaranteed order, and the first hit that matches
            // either case wins.
            foreach (RaycastHit hit in hits)
            {
                // GetComponentInParent lets a click on any child collider count as this gecko;
                // each gecko instance runs this check for itself.
                GeckoGrab clickedGekon = hit.collider.GetComponentInParent<GeckoGrab>();
                GeckoSocket socket = hit.collider.GetComponent<GeckoSocket>();

                if (!isInHand && clickedGekon == this)
                {
                    if (InventoryManager.instance != null)
                    {
                        if (InventoryManager.instance.IsHoldingAnything()) return; 
                        InventoryManager.instance.SwitchToSlot(1); 
                    }
                    isRunning = false; 
                    StartCoroutine(MoveRoutine(holdPoint, true));
                    return;
                }
                else if (isInHand && socket != null && socket.targetEmpty != null)
                {
                    StartCoroutine(MoveRoutine(socket.targetEmpty, false));
                    return;
                }
            }
        }
    }

    IEnumerator MoveRoutine(Transform target, bool pickingUp)
    {
        isMoving = true;
        
        if (rb != null) rb.isKinematic = true;
        // Physics is frozen and the colliders are turned off for the flight; they come back only
        // on landing in a socket, so a held gecko has none.
        foreach (Collider c in allColliders) { if (c != null) c.enabled = false; }

        if (pickingUp) SetAnim(animGrab); 
        else SetAnim(animBase);

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0;

        while (time < 1f)
        {
            // time runs from 0 to 1 over moveDuration seconds, so 0.4 s is about 24 frames at 60
            // fps; Lerp clamps the last overshoot, and the snap after the loop lands exactly on
            // target.
            time += Time.deltaTime / moveDuration;
            // The midpoint is recomputed each frame from the target's current position, so a
            // moving holdPoint is followed. The nested Lerps form a quadratic Bezier curve whose
            // top, at time 0.5, sits half of arcHeight above the straight line, e.g. 0.25 for 0.5.
            Vector3 midPoint = (startPos + target.position) / 2 + Vector3.up * arcHeight;
            transform.position = Vector3.Lerp(Vector3.Lerp(startPos, midPoint, time), Vector3.Lerp(midPoint, target.position, time), time);
            transform.rotation = Quaternion.Slerp(startRot, target.rotation, time);
            yield return null;
        }

        transform.SetParent(target);
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.localScale = originalScale;

        isMoving = false;

        if (pickingUp)
        {
            isInHand = true;
            isOnSocket = false;
            
            PickableItem item = GetComponent<PickableItem>();
            if (item != null) item.InteractAndPickUp();
        }
        else
        {
            if (HandManager.Instance != null) HandManager.Instance.SetPose(0);
            
            isInHand = false;
            isOnSocket = true; 

            foreach (Collider c in allColliders) { if (c != null) c.enabled = true; }
            SetAnim(animBase); 

            if (InventoryManager.instance != null) InventoryManager.instance.RemoveItem(gameObject);
        }
    }
}
