/*
 * Lets the player click a box within reach to fly it along an arc to a hold point, then click a
 * matching socket to fly it there and leave it. Update raycasts from the camera on each left click
 * and starts MoveRoutine, which blocks further clicks, animates the box, parents it to the target
 * and only then updates the held state. The static isHoldingBox is shared by every box, while each
 * box's own flags decide whether a click means pick up or place.
 */
using UnityEngine;
using System.Collections;

public class BoxGrab : MonoBehaviour
{
    public enum BoxType { Machine, Decoration }

    [Header("Typ krabice")]
    [Tooltip("Nastav, zda jde o stroj nebo dekoraci")]
    public BoxType thisBoxType; 

    [Header("Nastavení (Vyplň v Inspectoru)")]
    public Camera playerCamera; 
    public Transform holdPoint; 
    [Header("Parametry letu")]
    public float interactionDistance = 5f; 
    public float moveDuration = 0.4f;      
    public float arcHeight = 0.5f;         

    [Header("Obsah krabice")]
    public GameObject hiddenItem; 

    [Header("Audio")]
    public AudioSource audioSource; 
    public AudioClip grabSound;     

    /// <summary>
    /// Static, so one value serves all boxes; it becomes true when a box arrives in the hand and
    /// false when one arrives in a socket.
    /// </summary>
    public static bool isHoldingBox = false;

    private bool isInHand = false;
    private bool isMoving = false;
    private bool isOpened = false; 
    private bool isOnPlane = false;
    
    private Collider col;
    private Rigidbody rb;

    void Start()
    {
        col = GetComponent<Collider>();
        rb = GetComponent<Rigidbody>();

        if (playerCamera == null) playerCamera = Camera.main;
        if (audioSource == null) audioSource = GetComponent<AudioSource>();

        if (hiddenItem != null)
        {
            hiddenItem.SetActive(false);
        }
    }

    void Update()
    {
        // Clicks are ignored during a flight, so a second coroutine cannot start on the same box.
        if (isMoving || isOpened) return;

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            RaycastHit hit;

            // Trigger colliders are ignored, and the held box's collider is disabled, so the ray
            // reaches whatever lies behind the box.
            if (Physics.Raycast(ray, out hit, interactionDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                if (!isInHand && hit.collider.gameObject == this.gameObject)
                {
                    if (audioSource != null && grabSound != null)
                    {
                        audioSource.PlayOneShot(grabSound);
                    }

                    StartCoroutine(MoveRoutine(holdPoint, true));
                }
                else if (isInHand)
                {
                    BoxSocket targetSocket = hit.collider.GetComponent<BoxSocket>();

                    if (targetSocket != null && targetSocket.targetEmpty != null) 
                    {
                        // The enums are compared by underlying integer, so a socket's allowedType
                        // matches only if its value equals Machine's or Decoration's value here.
                        if ((int)targetSocket.allowedType == (int)this.thisBoxType)
                        {
                            BoxOpener opener = GetComponent<BoxOpener>();
                            if (opener != null)
                            {
                                opener.currentSlotID = targetSocket.slotID;
                                Debug.Log("<color=cyan>BoxGrab: Předávám krabici lokaci: </color>" + targetSocket.slotID);
                            }

                            StartCoroutine(MoveRoutine(targetSocket.targetEmpty, false));
                        }
                        else
                        {
                            Debug.Log("<color=orange>BoxGrab:</color> Tato krabice sem nepatří! (" + thisBoxType + " vs " + targetSocket.allowedType + ")");
                        }
                    }
                }
            }
        }
    }

    IEnumerator MoveRoutine(Transform target, bool pickingUp)
    {
        isMoving = true;
        
        // During flight the body is kinematic and has no collider, so physics cannot pull the box
        // off its path; the collider comes back only on placing, so it stays off while held.
        if (rb != null) rb.isKinematic = true;

        if (col != null) col.enabled = false;

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0;

        while (time < 1)
        {
            // Normalised progress: with moveDuration 0.4 at 60 frames per second, each frame adds
            // about 0.042, and the flight ends after about 24 frames.
            time += Time.deltaTime / moveDuration;

            Vector3 endPos = target.position;
            
            // This is the control point of a quadratic Bezier built from nested lerps, recomputed
            // each frame so a moving target is followed. From (0,0,0) to (2,0,0) with arcHeight
            // 0.5, time 0.5 gives m1 (0.5,0.25,0), m2 (1.5,0.25,0) and position (1,0.25,0), so the
            // peak reaches half of arcHeight.
            Vector3 midPos = (startPos + endPos) / 2 + Vector3.up * arcHeight;

            Vector3 m1 = Vector3.Lerp(startPos, midPos, time);
            Vector3 m2 = Vector3.Lerp(midPos, endPos, time);
            
            transform.position = Vector3.Lerp(m1, m2, time);
            
            transform.rotation = Quaternion.Slerp(startRot, target.rotation, time);
            
            yield return null;
        }

        // The last step can push time past 1, so the box is snapped to the exact pose; parenting
        // then makes it follow the target.
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.SetParent(target);
        
        isMoving = false;

        if (pickingUp)
        {
            isInHand = true;
            isHoldingBox = true;
            isOnPlane = false;

            PickableItem itemScript = GetComponent<PickableItem>();
            if (itemScript != null)
            {
                itemScript.InteractAndPickUp();
            }
        }
        else
        {
            isInHand = false;
            isHoldingBox = false;

            if (col != null) col.enabled = true;
            
            isOnPlane = true;

            if (InventoryManager.instance != null)
            {
                InventoryManager.instance.ClearInventory();
            }
        }
    }
}
