/*
 * Lets the player click a cut leaf to fly it to a hold point, then click a socket to fly it there
 * and leave it fixed. Update casts a ray from the camera on each left click and chooses the move;
 * MoveRoutine animates the flight along an arc, parents the leaf to the target, then updates the
 * hand state, the shared static flag and the inventory. isMoving blocks clicks during a flight,
 * and isPlaced stops all input for good once the leaf sits in a socket.
 */
using UnityEngine;
using System.Collections;

public class LeafGrab : MonoBehaviour
{
    [Header("Nastavení (Vyplň v Inspectoru)")]
    public Camera playerCamera;
    public Transform holdPoint;
    
    [Header("Parametry letu")]
    public float interactionDistance = 5f;
    public float moveDuration = 0.4f;
    public float arcHeight = 0.3f;

    [Header("Stav ustřihnutí")]
    public bool isCut = false;

    private bool isInHand = false;
    private bool isPlaced = false;
    private bool isMoving = false;

    // Statická proměnná pro ostatní skripty
    public static bool isHoldingLeaf = false;   

    private Collider col;
    private Rigidbody rb;

    void Start()
    {
        col = GetComponent<Collider>();
        rb = GetComponent<Rigidbody>();
        
        if (playerCamera == null) playerCamera = Camera.main;
    }

    void Update()
    {
        if (isPlaced || isMoving) return;

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            // Hits every layer except Ignore Raycast, and with Collide below, trigger colliders
            // such as sockets are hit too.
            LayerMask mask = ~LayerMask.GetMask("Ignore Raycast"); 

            if (Physics.Raycast(ray, out RaycastHit hit, interactionDistance, mask, QueryTriggerInteraction.Collide))
            {
                // While the leaf is held its collider is off, so the ray passes through it and can
                // reach a socket behind it.
                if (!isInHand && hit.collider.gameObject == gameObject)
                {
                    if (!isCut)
                    {
                        Debug.Log("<color=red><b>[ZÁMEK LISTU]</b></color> Klikl jsi na list rukama, ale drží na stromě! LeafGrab se správně zastavil.");
                        return;
                    }

                    // Without an inventory manager the pickup is not gated; with one, slot 1 must
                    // be active and nothing else may be held.
                    if (InventoryManager.instance != null)
                    {
                        if (InventoryManager.instance.activeSlot != 1) return;
                        if (InventoryManager.instance.IsHoldingAnything()) return;
                    }

                    StartCoroutine(MoveRoutine(holdPoint, true));
                }
                else if (isInHand && hit.collider.CompareTag("Socket"))
                {
                    StartCoroutine(MoveRoutine(hit.collider.transform, false));
                }
            }
        }
    }

    /// <summary>
    /// Puts the leaf into the held state without moving or parenting it, turning off physics and
    /// its collider as a pickup would.
    /// </summary>
    public void ForceInHand()
    {
        isCut = true;
        isInHand = true;
        isHoldingLeaf = true;
        
        if (rb != null) rb.isKinematic = true;
        if (col != null) col.enabled = false;
    }

    IEnumerator MoveRoutine(Transform target, bool pickingUp)
    {
        isMoving = true;
        if (rb != null) rb.isKinematic = true;
        if (col != null) col.enabled = false;
        
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0;

        while (time < 1f)
        {
            // t grows by frame time over moveDuration, so with 0.4 the flight takes about 0.4 s;
            // the last step may pass 1, and the snap after the loop sets the exact end pose.
            time += Time.deltaTime / moveDuration;
            // The end point is read again each frame, so the leaf follows a target that moves
            // during the flight.
            Vector3 endPos = target.position;
            Vector3 midPoint = (startPos + endPos) / 2 + Vector3.up * arcHeight;
            
            Vector3 m1 = Vector3.Lerp(startPos, midPoint, time);
            Vector3 m2 = Vector3.Lerp(midPoint, endPos, time);

            // The nested lerps form a quadratic Bezier curve; at t = 0.5 the leaf is at the
            // straight-line midpoint raised by half of arcHeight, so 0.3 gives a 0.15 rise.
            transform.position = Vector3.Lerp(m1, m2, time);
            transform.rotation = Quaternion.Slerp(startRot, target.rotation, time);
            yield return null;
        }

        transform.position = target.position;
        transform.rotation = target.rotation;
        // Parenting makes the leaf move with the hold point or socket afterwards.
        transform.SetParent(target);
        
        isMoving = false;

        if (pickingUp)
        {
            isInHand = true;
            isHoldingLeaf = true; 
            
            // Přidání do inventáře
            PickableItem pickable = GetComponent<PickableItem>();
            if (pickable != null)
            {
                pickable.InteractAndPickUp(); 
            }
        }
        else
        {
            isInHand = false;
            isPlaced = true;
            isHoldingLeaf = false; 
            
            // Only a placed leaf gets its collider back; the body stays kinematic.
            if (col != null) col.enabled = true;
            
            if (InventoryManager.instance != null)
            {
                // Vyčištění inventáře po položení do zásuvky
                InventoryManager.instance.RemoveItem(gameObject);
            }
        }
    }
}
