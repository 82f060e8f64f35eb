/*
 * Catches a draggable capsule that enters this trigger, pins it at the holder's pose, and drops it
 * on the C key with extra damping so it sinks slowly. Only one capsule is held at a time. After a
 * release, a cooldown keeps the falling capsule from being caught again on its way out.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(BoxCollider))]
public class TopTubeHolder : MonoBehaviour
{
    private DraggableItem heldCapsule;
    private float nextCatchTime; 
    
    [Header("Nastavení")]
    public float catchCooldown = 1.0f; 
    
    [Header("Rychlost Pádu")]
    [Tooltip("Čím vyšší číslo, tím pomaleji kapsle padá (simulace tlaku vzduchu). Zkuste 5 až 10.")]
    public float fallDrag = 5.0f; // Klíčový parametr pro plynulý pád

    void OnTriggerEnter(Collider other)
    {
        if (Time.time < nextCatchTime) return;
        if (heldCapsule != null) return;

        // Searches parents, so a hit on any child collider of the capsule still counts.
        DraggableItem capsule = other.GetComponentInParent<DraggableItem>();
        if (capsule != null)
        {
            CatchCapsule(capsule);
        }
    }

    void Update()
    {
        if (Keyboard.current.cKey.wasPressedThisFrame)
        {
            ReleaseCapsule();
        }
    }

    void CatchCapsule(DraggableItem item)
    {
        heldCapsule = item;
        Rigidbody itemRb = item.GetComponent<Rigidbody>();
        
        if (itemRb != null)
        {
            // The body is made kinematic and its velocities are zeroed, so the snapped capsule
            // stays exactly at the holder.
            itemRb.isKinematic = true;
            itemRb.linearVelocity = Vector3.zero;
            itemRb.angularVelocity = Vector3.zero;
        }

        item.transform.position = transform.position;
        item.transform.rotation = transform.rotation;
        item.isSnapped = true;
        item.isDragging = false;

        Debug.Log("Kapsle zachycena nahoře!");
    }

    public void ReleaseCapsule()
    {
        if (heldCapsule == null) return;

        Debug.Log("Pouštím kapsli dolů...");
        Rigidbody itemRb = heldCapsule.GetComponent<Rigidbody>();
        
        heldCapsule.ForceRelease(); 
        
        if (itemRb != null)
        {
            itemRb.linearDamping = fallDrag; 
            
            // Jemný impuls, aby začala plynulá kapka padat
            itemRb.AddForce(Vector3.down * 2f, ForceMode.Impulse);
        }

        // For example, if the capsule is released at time 10 with catchCooldown 1, any trigger
        // entry before time 11 is ignored.
        nextCatchTime = Time.time + catchCooldown;
        heldCapsule = null;
    }
}
