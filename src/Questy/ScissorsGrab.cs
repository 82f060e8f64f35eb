/*
 * Handles left clicks for a pair of scissors. When they are not held, a ray from the camera that
 * hits them, subject to inventory checks, flies them along an arc to holdPoint. When held, a hit
 * on a ScissorsSocket flies them to that socket and releases them; a hit on an allowed
 * PickableItem plays a snip, flies that item to a hold point and hands it to the inventory; any
 * other click plays an empty snip. isMoving blocks input during flights and isSnipping prevents
 * overlapping snips.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class ScissorsGrab : MonoBehaviour
{
    [Header("Nastavení (Vyplň v Inspectoru)")]
    public Camera playerCamera;
    public Transform holdPoint;

    [Header("Animace Stříhání (DÍLY NŮŽEK)")]
    public Transform blade1;      
    public Transform blade2;      
    public Vector3 blade1SnipRotation = new Vector3(0, 0, 20f); 
    public Vector3 blade2SnipRotation = new Vector3(0, 0, -20f); 
    public float snipDuration = 0.1f;

    [Header("Parametry letu")]
    public float interactionDistance = 5f;
    public float moveDuration = 0.4f; 
    public float arcHeight = 0.5f;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip grabSound;
    public AudioClip snipSound;

    /// <summary>
    /// Static, so it is shared by all instances; MoveRoutine sets and clears it together with
    /// isInHand.
    /// </summary>
    public static bool isHoldingScissors = false;

    [HideInInspector]
    public bool isInHand = false;
    private bool isMoving = false;
    private bool isSnipping = false;
    private Collider col;
    private Rigidbody rb;

    void Start()
    {
        col = GetComponent<Collider>();
        rb = GetComponent<Rigidbody>();
        if (playerCamera == null) playerCamera = Camera.main;
        if (audioSource == null) audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Clicks are ignored while the scissors are in flight.
        if (isMoving) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (!isInHand)
            {
                // The ray follows the camera's forward axis, so it aims at the screen centre, and
                // QueryTriggerInteraction.Collide lets it hit trigger colliders too.
                Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);

                if (Physics.Raycast(ray, out RaycastHit hit, interactionDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                {
                    if (hit.collider.gameObject == gameObject)
                    {
                        // Without an InventoryManager the grab goes ahead unchecked; with one, it
                        // needs activeSlot 2 and nothing already held.
                        if (InventoryManager.instance != null)
                        {
                            if (InventoryManager.instance.activeSlot != 2) return;
                            if (InventoryManager.instance.IsHoldingAnything()) return;
                        }

                        if(audioSource != null && grabSound != null) audioSource.PlayOneShot(grabSound);
                        StartCoroutine(MoveRoutine(holdPoint, true));
                    }
                }
            }
            else
            {
                // While held, the scissors' own collider is off, so this ray passes through them
                // to whatever lies ahead.
                if (InventoryManager.instance != null && InventoryManager.instance.activeSlot != 2) return;

                Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);

                if (Physics.Raycast(ray, out RaycastHit hit, interactionDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                {
                    ScissorsSocket socket = hit.collider.GetComponent<ScissorsSocket>();
                    if (socket != null && socket.targetEmpty != null)
                    {
                        StartCoroutine(MoveRoutine(socket.targetEmpty, false));
                        // A socket hit takes priority: the scissors are put down and no snip
                        // happens.
                        return; 
                    }

                    PickableItem friend = hit.collider.GetComponent<PickableItem>();
                    // A PickableItem hit during a snip does nothing at all, while other hits or a
                    // miss play an empty snip.
                    if (friend != null && !isSnipping)
                    {
                        PickableItem scissorsInfo = GetComponent<PickableItem>();
                        bool canSnip = false;
                        if (scissorsInfo != null && scissorsInfo.allowedFriends != null)
                        {
                            // Matching is by itemName, so any object whose name equals an allowed
                            // entry qualifies, not only the referenced instance.
                            foreach (var allowed in scissorsInfo.allowedFriends)
                            {
                                if (allowed != null && allowed.itemName == friend.itemName)
                                {
                                    canSnip = true;
                                    break;
                                }
                            }
                        }

                        if (canSnip)
                        {
                            StartCoroutine(SnipRoutine());
                            // MoveFriendRoutine disables the item's collider before its first
                            // yield, so the next click cannot hit the same object again.
                            StartCoroutine(MoveFriendRoutine(friend.gameObject));
                            if (InventoryManager.instance != null) InventoryManager.instance.PickUpFriendItem(friend.itemIcon, friend.gameObject);
                        }
                    }
                    else if (!isSnipping) StartCoroutine(SnipRoutine());
                }
                else if (!isSnipping) StartCoroutine(SnipRoutine());
            }
        }
    }

    IEnumerator MoveFriendRoutine(GameObject friendObj)
    {
        Transform fTransform = friendObj.transform;
        LeafGrab lg = friendObj.GetComponent<LeafGrab>();
        // The item flies to its LeafGrab's own holdPoint when it has one, otherwise to the
        // scissors' holdPoint.
        Transform targetHold = (lg != null && lg.holdPoint != null) ? lg.holdPoint : holdPoint;

        Collider fCol = friendObj.GetComponent<Collider>();
        Rigidbody fRb = friendObj.GetComponent<Rigidbody>();
        if (fCol != null) fCol.enabled = false;
        if (fRb != null) fRb.isKinematic = true;

        Vector3 startPos = fTransform.position;
        float time = 0f;

        while (time < 1f)
        {
            // Advances with scaled time: at moveDuration 0.4, the flight takes about 24 frames at
            // 60 fps.
            time += Time.deltaTime / moveDuration;
            // The nested Lerps form a quadratic Bézier curve, with the control point recomputed
            // each frame so it follows a moving target. For example, start (0,0,0), target (2,0,0)
            // and arcHeight 0.5 give a control point of (1,0.5,0), and at time 0.5 the position is
            // (1,0.25,0), so the peak rises half of arcHeight.
            Vector3 controlPoint = (startPos + targetHold.position) / 2f + Vector3.up * arcHeight;
            Vector3 firstLeg = Vector3.Lerp(startPos, controlPoint, time);
            Vector3 secondLeg = Vector3.Lerp(controlPoint, targetHold.position, time);
            fTransform.position = Vector3.Lerp(firstLeg, secondLeg, time);
            yield return null;
        }

        fTransform.position = targetHold.position;
        fTransform.rotation = targetHold.rotation;
        fTransform.SetParent(targetHold);

        if (lg != null) lg.ForceInHand();
        // The item ends up parented to the hold point but deactivated.
        friendObj.SetActive(false);
    }

    IEnumerator SnipRoutine()
    {
        isSnipping = true;
        PlaySnipSound();

        Quaternion b1Start = (blade1 != null) ? blade1.localRotation : Quaternion.identity;
        Quaternion b2Start = (blade2 != null) ? blade2.localRotation : Quaternion.identity;
        // Offsets are multiplied on the right, so they turn each blade about its own local axes;
        // closing and opening each take snipDuration, 0.2 s in total at 0.1.
        Quaternion b1Target = b1Start * Quaternion.Euler(blade1SnipRotation);
        Quaternion b2Target = b2Start * Quaternion.Euler(blade2SnipRotation);

        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / snipDuration;
            // Unity's bool conversion skips blades that are unassigned or destroyed.
            if (blade1) blade1.localRotation = Quaternion.Lerp(b1Start, b1Target, t);
            if (blade2) blade2.localRotation = Quaternion.Lerp(b2Start, b2Target, t);
            yield return null;
        }

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / snipDuration;
            if (blade1) blade1.localRotation = Quaternion.Lerp(b1Target, b1Start, t);
            if (blade2) blade2.localRotation = Quaternion.Lerp(b2Target, b2Start, t);
            yield return null;
        }

        if (blade1) blade1.localRotation = b1Start;
        if (blade2) blade2.localRotation = b2Start;
        isSnipping = false;
    }

    IEnumerator MoveRoutine(Transform target, bool pickingUp)
    {
        isMoving = true;
        // Physics is off during the flight so gravity and collisions do not fight the scripted
        // motion, and the collider stays off while the scissors are held.
        if (rb != null) rb.isKinematic = true;
        if (col != null) col.enabled = false;

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0f;

        while (time < 1f)
        {
            time += Time.deltaTime / moveDuration;
            Vector3 controlPoint = (startPos + target.position) / 2f + Vector3.up * arcHeight;
            transform.position = Vector3.Lerp(Vector3.Lerp(startPos, controlPoint, time), Vector3.Lerp(controlPoint, target.position, time), time);
            transform.rotation = Quaternion.Slerp(startRot, target.rotation, time);
            yield return null;
        }

        // The pose is set exactly on arrival, then parenting makes the scissors follow the target
        // from here on.
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.SetParent(target);
        isMoving = false;

        if (pickingUp)
        {
            isInHand = true;
            isHoldingScissors = true;
            PickableItem pickable = GetComponent<PickableItem>();
            if (pickable != null) pickable.InteractAndPickUp(); 
        }
        else
        {
            if (HandManager.Instance != null)
            {
                HandManager.Instance.SetPose(0);
            }

            isInHand = false;
            isHoldingScissors = false;
            // On placement only the collider comes back, so the scissors can be clicked and picked
            // up again; the Rigidbody stays kinematic and parented, so they stay on the socket.
            if (col != null) col.enabled = true;
            if (InventoryManager.instance != null) InventoryManager.instance.RemoveItem(this.gameObject);
        }
    }

    public void PlaySnipSound() { if (audioSource != null && snipSound != null) audioSource.PlayOneShot(snipSound); }
}
