/*
 * Moves a document between rest, a close-up reading pose and a final drop-off spot, and credits
 * the store balance once when it arrives there. ToggleInspection picks it up and then puts it
 * down; after that the toggle does nothing, though a direct Pickup call starts reading again.
 * Update eases the transform each frame toward the anchor the current state selects, and IsReading
 * is static, so it is shared by every instance and any Drop clears it.
 */
using UnityEngine;
using UnityEngine.Events; // Potřebné pro UnityEvent
using UnityEngine.Rendering;

public class PaperInspector : MonoBehaviour
{
    public float moveSpeed = 5f;

    [Header("Události")]
    public UnityEvent onFirstPickup; // Tohle se spustí jen jednou!
    private bool firstPickupDone = false;

    [Header("Nastavení pohybu")]
    public Transform inspectionAnchor; // Anchor vedle hlavy
    public Transform finalLocation;    // Třetí anchor (odložení)

    [Header("Finance")]
    public int creditsToGive = 0; 
    private bool creditsGiven = false; 

    private StoreManager storeManager;

    public static bool IsReading { get; private set; }

    private bool isInspecting = false;
    private bool isFinished = false;
    
    public Volume postProcessVolume;

    public void ToggleInspection()
    {
        if (!isInspecting && !isFinished) {
            Pickup();
        } else if (isInspecting) {
            Drop();
        }
    }

    void Start()
    {
        storeManager = FindFirstObjectByType<StoreManager>();
    }

    void Update()
    {
        if (isInspecting) {
            // Lerping from the current position with factor deltaTime*moveSpeed gives an ease-out:
            // at 60 fps and speed 5 about 8 percent of the remaining gap closes each frame, so the
            // paper approaches the anchor without landing on it exactly.
            transform.position = Vector3.Lerp(transform.position, inspectionAnchor.position, Time.deltaTime * moveSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, inspectionAnchor.rotation, Time.deltaTime * moveSpeed);
        } 
        else if (isFinished) {
            transform.position = Vector3.Lerp(transform.position, finalLocation.position, Time.deltaTime * moveSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, finalLocation.rotation, Time.deltaTime * moveSpeed);

            // Hence a 0.05 distance threshold instead of equality to trigger payment.
            if (!creditsGiven && Vector3.Distance(transform.position, finalLocation.position) < 0.05f) {
                AddCredits();
            }
        }
    }

    private void AddCredits() {
        // Both branches set creditsGiven, so payment is tried only once, even with no StoreManager
        // or a zero amount.
        if (storeManager != null && creditsToGive != 0) {
            storeManager.currentBalance += creditsToGive;
            storeManager.UpdateUI();
            creditsGiven = true; 
            Debug.Log($"[Peníze] Připsáno {creditsToGive} CR.");
        } else {
            creditsGiven = true;
        }
    }

    public void Pickup() {
        // Spuštění události jen jednou
        if (!firstPickupDone) {
            onFirstPickup.Invoke(); // Spustí se to, co jsi do Inspectoru nastavil
            firstPickupDone = true;
        }

        isInspecting = true;
        IsReading = true;
        isFinished = false;
        
        // Zapne se efekt na obrazovce
        if (postProcessVolume != null) postProcessVolume.weight = 1;
    }

    public void Drop() {
        isInspecting = false;
        IsReading = false;
        isFinished = true; 
        
        // Vypne se efekt
        if (postProcessVolume != null) postProcessVolume.weight = 0;
    }
}
