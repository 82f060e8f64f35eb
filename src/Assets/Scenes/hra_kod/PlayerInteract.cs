/*
 * On each left mouse press, casts a ray from the centre of the player camera up to interactRange
 * and picks up the PickableItem on whatever collider it hits, logging each outcome.
 */
using UnityEngine;

public class PlayerInteract : MonoBehaviour
{
    public Camera playerCamera;
    public float interactRange = 3f; 

    void Start()
    {
        // Falls back to the camera tagged MainCamera when none is assigned in the Inspector.
        if (playerCamera == null) playerCamera = Camera.main;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) 
        {
            TryInteract();
        }
    }

    void TryInteract()
    {
        // Vyšleme paprsek rovnou ze středu obrazovky (0.5, 0.5) ve hře vpřed
        Ray ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, interactRange))
        {
            Debug.Log("Paprsek trefil objekt jménem: " + hit.collider.name);

            // The component must be on the same GameObject as the hit collider; one on a parent is
            // not found.
            PickableItem item = hit.collider.GetComponent<PickableItem>();
            if (item != null)
            {
                Debug.Log("Tento objekt MÁ skript PickableItem. Volám sebrání!");
                item.InteractAndPickUp();
            }
            else
            {
                Debug.LogWarning("Tento objekt sice paprsek trefil, ale CHYBÍ mu skript PickableItem!");
            }
        }
        else
        {
            Debug.LogWarning("Klikl jsi, ale paprsek letěl do prázdna (nebo je objekt moc daleko / nemá Collider).");
        }
    }
}
