/*
 * Moves a picked-up item between three places, tracked in currentLocation: the cabinet it came
 * from, the player's hand point and an ItemSlot. A QuickFlapDoor calls StartFlying to send the
 * item to the hand. While the item is in hand, a right click or a left click on the item sends it
 * back to the cabinet, and a left click on a free slot places it there. A left click on the item
 * while it sits on a slot sends it back to the hand. Each move runs an arced flight coroutine that
 * sets isMoving, and Update ignores clicks until the item lands.
 */
using UnityEngine;

public class FlyToPlayer : MonoBehaviour
{
    public enum ItemLocation { InCabinet, InHand, OnSlot }
    public ItemLocation currentLocation = ItemLocation.InCabinet;

    /// <summary>
    /// Pose and parent from the cabinet, captured when the item leaves it, so every return flies
    /// back to that world position.
    /// </summary>
    private Vector3 origPos;
    private Quaternion origRot;
    private Transform origParent;
    private QuickFlapDoor sourceDoor;
    private bool isMoving = false;
    
    private Camera mainCam;
    /// <summary>
    /// Hand point remembered from StartFlying and reused when the item is taken back off a slot.
    /// </summary>
    private Transform playerHoldPoint;
    private ItemSlot currentSlot; // Uložíme si slot, ke kterému se vážeme

    void Start()
    {
        mainCam = Camera.main;
    }

    public bool IsWithPlayer() => currentLocation == ItemLocation.InHand;

    public void StartFlying(Transform target, float duration, QuickFlapDoor door)
    {
        // Only a flight that starts in the cabinet records the pose; a call from another location
        // keeps the stored cabinet pose.
        if (currentLocation == ItemLocation.InCabinet)
        {
            origPos = transform.position;
            origRot = transform.rotation;
            origParent = transform.parent;
            sourceDoor = door;
        }
        
        playerHoldPoint = target; // Pokud ho vezmeme, je to ruka
        StartCoroutine(FlyRoutine(target, duration, ItemLocation.InHand));
    }

    public void ReturnToDoor()
    {
        // Ignored during a flight or unless the item is in the hand. Unlike ReturnToDoorCommand,
        // this does not ask the door to open, because the door animates itself when it calls this.
        if (!isMoving && currentLocation == ItemLocation.InHand) 
            StartCoroutine(FlyRoutine(null, 0.4f, ItemLocation.InCabinet));
    }

    void Update()
    {
        if (isMoving) return;

        // --- LOGIKA PRO RUKU ---
        if (currentLocation == ItemLocation.InHand)
        {
            // Kliknutí PRAVÉ – Definitivní návrat do dvířek (zahození)
            if (Input.GetMouseButtonDown(1))
            {
                ReturnToDoorCommand();
                return;
            }

            // Kliknutí LEVÉ – Detekce akce
            if (Input.GetMouseButtonDown(0))
            {
                // Casts from the camera center straight ahead and reaches objects within 4 units.
                if (Physics.Raycast(new Ray(mainCam.transform.position, mainCam.transform.forward), out RaycastHit hit, 4f))
                {
                    // 1. Pokud DÍVÁM SE NA PŘEDMĚT V RUCE -> Odložím ho
                    if (hit.collider.gameObject == gameObject || hit.transform.IsChildOf(transform))
                    {
                        ReturnToDoorCommand();
                        return;
                    }

                    // 2. Pokud DÍVÁM SE NA SLOT -> Umisťuji
                    ItemSlot slot = hit.collider.GetComponent<ItemSlot>();
                    // Also finds a slot whose component sits on a parent of the hit collider.
                    if (slot == null) slot = hit.collider.GetComponentInParent<ItemSlot>();

                    if (slot != null && !slot.hasItem)
                    {
                        StartCoroutine(FlyToSlotRoutine(slot, 0.4f));
                    }
                }
            }
        }
        // --- LOGIKA PRO SLOT ---
        else if (currentLocation == ItemLocation.OnSlot)
        {
            // Kliknutí LEVÉ – Sundání ze slotu
            if (Input.GetMouseButtonDown(0))
            {
                if (Physics.Raycast(new Ray(mainCam.transform.position, mainCam.transform.forward), out RaycastHit hit, 4f))
                {
                    // Pokud DÍVÁM SE NA TENTO PŘEDMĚT (ležící na slotu) -> Sundám ho do ruky
                    if (hit.collider.gameObject == gameObject || hit.transform.IsChildOf(transform))
                    {
                        // The slot is marked empty at once, as soon as the flight back to the hand
                        // begins.
                        StartCoroutine(FlyRoutine(playerHoldPoint, 0.4f, ItemLocation.InHand));
                        if (currentSlot != null) 
                        {
                            currentSlot.ItemRemoved();
                            currentSlot = null;
                        }
                    }
                }
            }
        }
    }

    private void ReturnToDoorCommand()
    {
        // Asks the source door to open, which also lets that door fire the item again later.
        if (sourceDoor != null) sourceDoor.OpenForReturn();
        StartCoroutine(FlyRoutine(null, 0.4f, ItemLocation.InCabinet));
    }

    private System.Collections.IEnumerator FlyToSlotRoutine(ItemSlot slot, float duration)
    {
        isMoving = true;
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float time = 0;
        float arcHeight = 0.2f;

        while (time < 1f)
        {
            time += Time.deltaTime / duration;
            // The target is read every frame, so the arc follows the slot if it moves.
            Vector3 currentEnd = slot.targetPoint.position;
            // Forms a quadratic arc by lerping between two lerps through a peak 0.2 above the
            // midpoint. At time 0.5 the item is at (start + 2·peak + end)/4, which is 0.1 above
            // the straight-line midpoint.
            Vector3 arcPeak = (startPos + currentEnd) / 2f + Vector3.up * arcHeight;
            Vector3 curve1 = Vector3.Lerp(startPos, arcPeak, time);
            Vector3 curve2 = Vector3.Lerp(arcPeak, currentEnd, time);
            
            transform.position = Vector3.Lerp(curve1, curve2, time);
            transform.rotation = Quaternion.Slerp(startRot, slot.targetPoint.rotation, time);
            yield return null;
        }

        // time usually ends slightly above 1, so the pose is snapped exactly. The item is then
        // parented to the slot point so it moves with it.
        transform.position = slot.targetPoint.position;
        transform.rotation = slot.targetPoint.rotation;
        transform.SetParent(slot.targetPoint);
        currentLocation = ItemLocation.OnSlot;
        currentSlot = slot;
        slot.ItemPlaced();
        isMoving = false;
    }

    private System.Collections.IEnumerator FlyRoutine(Transform target, float duration, ItemLocation newLocation)
    {
        isMoving = true;
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        // endRot is fixed at the start, while the end position is re-read every frame, so a moving
        // hand is followed in position but not in rotation.
        Vector3 endPos = (newLocation == ItemLocation.InHand) ? target.position : origPos;
        Quaternion endRot = (newLocation == ItemLocation.InHand) ? target.rotation : origRot;

        float time = 0;
        float arcHeight = 0.2f;

        while (time < 1f)
        {
            time += Time.deltaTime / duration;
            Vector3 currentEnd = (newLocation == ItemLocation.InHand) ? target.position : origPos;
            Vector3 arcPeak = (startPos + currentEnd) / 2f + Vector3.up * arcHeight;
            Vector3 curve1 = Vector3.Lerp(startPos, arcPeak, time);
            Vector3 curve2 = Vector3.Lerp(arcPeak, currentEnd, time);
            transform.position = Vector3.Lerp(curve1, curve2, time);
            transform.rotation = Quaternion.Slerp(startRot, endRot, time);
            yield return null;
        }

        if (newLocation == ItemLocation.InHand)
        {
            transform.position = target.position;
            transform.rotation = target.rotation;
            transform.SetParent(target);
        }
        else if (newLocation == ItemLocation.InCabinet)
        {
            transform.position = origPos;
            transform.rotation = origRot;
            transform.SetParent(origParent);
            // Back in the cabinet, the item is hidden until the door fires it again.
            gameObject.SetActive(false);
        }
        currentLocation = newLocation;
        isMoving = false;
    }
}
