using UnityEngine;

[RequireComponent(typeof(BoxCollider))] // Potřebuje Trigger Collider k detekci kapsle
public class PneumaticTube : MonoBehaviour
{
    [Header("Odkazy")]
    public TubeDoor doorScript;

    [Header("Síla výstřelu")]
    public float ejectForce = 5f; // Jak rychle kapsle vystřelí
    public Vector3 ejectDirection = Vector3.up; // Jakým směrem (standardně nahoru)

    private DraggableItem currentCapsule = null;

    // Když kapsle vleze dovnitř
    void OnTriggerEnter(Collider other)
    {
        DraggableItem capsule = other.GetComponentInParent<DraggableItem>();
        if (capsule != null)
        {
            currentCapsule = capsule;
            // Pro jistotu zrušíme odpor vzduchu, aby lítala daleko
            Rigidbody rb = capsule.GetComponent<Rigidbody>();
            if (rb != null) rb.linearDamping = 0f;
        }
    }

    // Když kapsle vyleze ven
    void OnTriggerExit(Collider other)
    {
        DraggableItem capsule = other.GetComponentInParent<DraggableItem>();
        if (capsule != null && capsule == currentCapsule)
        {
            currentCapsule = null;
        }
    }

    // VOLÁ SE Z TLAČÍTKA "FETCH"
    public void TryEjectCapsule()
    {
        if (currentCapsule == null)
        {
            Debug.Log("Tuba je prázdná.");
            return;
        }

        if (doorScript.IsOpen)
        {
            Debug.Log("Nelze vystřelit, dvířka jsou otevřená! (Bezpečnostní pojistka)");
            return; // Zastavíme funkci, kapsle se nevystřelí
        }

        // Výstřel kapsle
        currentCapsule.Eject(ejectDirection * ejectForce);
    }
}
