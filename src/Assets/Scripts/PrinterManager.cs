/*
 * Runs a printer that produces paper sheets one at a time. The first sheet spawns after
 * firstPaperDelay and prints immediately. When a sheet is first picked up, its inspector's
 * onFirstPickup calls OnPaperTaken, which spawns the next sheet. That sheet is held as
 * currentPaperWaiting until PrintNextPage prints it. Each sheet takes the next final location and
 * the next page's image and credit reward, both cycling through their arrays. onPaperPrinted fires
 * printAnimationDuration seconds after each print starts.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections; // Potřebné pro IEnumerator (Prodleva)
using UnityEngine.Events; // Potřebné pro Události

/// <summary>
/// Marked serializable so the pages array can be edited entry by entry in the Inspector.
/// </summary>
[System.Serializable]
public class PageData
{
    public string pageName;      
    public Texture2D image;      
    /// <summary>
    /// Copied into the sheet's inspector as creditsToGive when the sheet spawns.
    /// </summary>
    public int creditReward;     
}

public class PrinterManager : MonoBehaviour
{
    [Header("Finance")]
    public StoreManager storeManager; 

    [Header("Události pro Hinty (Nové)")]
    public UnityEvent onPaperPrinted;    // <-- Vyvolá se po uplynutí doby tisku
    public UnityEvent onPaperPickedUp;   // <-- Vyvolá se rovnou, když se papír sebere

    [Header("Co tisknout")]
    public GameObject paperPrefab; 
    public Transform spawnPoint;
    
    [Header("Kam mají papíry jít?")]
    public Transform[] sceneFinalLocations; 
    /// <summary>
    /// A round-robin cursor: with three locations, sheets get indices 0, 1, 2, 0, and so on.
    /// </summary>
    private int locationIndex = 0; 

    [Tooltip("Sem přetáhni ten Empty Object před kamerou (InspectionPoint)")]
    public Transform sceneInspectionAnchor; 

    [Header("Efekty")]
    public Volume sceneGlobalVolume;        

    [Header("Obrázky a Odměny")]
    public PageData[] pages; 
    /// <summary>
    /// Advances once per spawned sheet, even if no renderer matched planeObjectName.
    /// </summary>
    private int imageIndex = 0; 

    [Header("Zvuky")]
    public AudioClip pickupSound; 

    [Header("Časování")]
    [Tooltip("Za kolik vteřin od startu hry vyjede první papírek")]
    public float firstPaperDelay = 17f; // <-- Zpoždění prvního tisku
    [Tooltip("Za jak dlouho od začátku tisku se má ukázat hint? (Zadej délku animace tisku)")]
    public float printAnimationDuration = 2f; // <-- Zpoždění hintu

    [Header("Nastavení Materiálu")]
    public string planeObjectName = "PaperSheet"; 

    /// <summary>
    /// Set only for sheets spawned without immediate printing, and cleared by PrintNextPage.
    /// </summary>
    private GameObject currentPaperWaiting = null; 

    void Start()
    {
        if (storeManager == null)
        {
            Debug.LogError("PrinterManager: Chybí odkaz na StoreManager! Přetáhni ho v Inspektoru.");
        }

        StartCoroutine(DelayedFirstSpawn());
    }

    // Prodleva před prvním tiskem
    private IEnumerator DelayedFirstSpawn()
    {
        yield return new WaitForSeconds(firstPaperDelay);
        SpawnPaper(true);
    }

    public void OnPaperTaken()
    {
        if (pickupSound != null && spawnPoint != null)
        {
            AudioSource.PlayClipAtPoint(pickupSound, spawnPoint.position);
        }

        // Spustí první hint!
        if (onPaperPickedUp != null)
        {
            onPaperPickedUp.Invoke();
        }

        // Each pickup queues the following sheet, so at most one unprinted sheet waits at a time.
        SpawnPaper(false); 
    }

    public void PrintNextPage()
    {
        // With no waiting sheet this does nothing, so repeated calls print only once.
        if (currentPaperWaiting != null)
        {
            SimplePrinter printerScript = currentPaperWaiting.GetComponentInChildren<SimplePrinter>();
            if (printerScript != null)
            {
                printerScript.Print(); 
                
                // Spustí prodlevu před ukázáním druhého hintu!
                StartCoroutine(InvokePrintEventAfterDelay(printAnimationDuration));
            }
            // Cleared even when no SimplePrinter is found, so such a sheet is never printed.
            currentPaperWaiting = null; 
        }
    }

    private void SpawnPaper(bool printImmediately)
    {
        if (paperPrefab == null || spawnPoint == null) return;

        GameObject newPaper = Instantiate(paperPrefab, spawnPoint.position, spawnPoint.rotation);
        // The sheet is parented to the spawn point after being placed there, so it keeps its world
        // pose and follows the spawn point.
        newPaper.transform.SetParent(spawnPoint);

        PaperInspector inspector = newPaper.GetComponentInChildren<PaperInspector>();
        if (inspector != null)
        {
            if (sceneFinalLocations.Length > 0)
            {
                // The current slot is assigned before the index advances and wraps to 0 at the
                // end.
                inspector.finalLocation = sceneFinalLocations[locationIndex];
                
                locationIndex++;
                if (locationIndex >= sceneFinalLocations.Length)
                {
                    locationIndex = 0; 
                }
            }

            inspector.inspectionAnchor = sceneInspectionAnchor;
            inspector.postProcessVolume = sceneGlobalVolume;

            if (pages.Length > 0)
            {
                // This reads the same imageIndex as the texture below, before the increment, so a
                // sheet's reward and image come from the same page.
                inspector.creditsToGive = pages[imageIndex].creditReward;
            }

            // A new listener is added for each sheet, so a pickup of any sheet spawns the next
            // one.
            inspector.onFirstPickup.AddListener(OnPaperTaken);
        }

        if (pages.Length > 0)
        {
            Renderer[] renderers = newPaper.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                // Only the first renderer whose object name matches receives the image. Reading
                // .material gives this renderer its own material instance, so other sheets keep
                // their textures.
                if (r.name == planeObjectName) 
                {
                    r.material.mainTexture = pages[imageIndex].image;
                    break; 
                }
            }

            imageIndex++;
            if (imageIndex >= pages.Length)
            {
                imageIndex = 0;
            }
        }

        SimplePrinter printer = newPaper.GetComponentInChildren<SimplePrinter>();
        if (printer != null)
        {
            if (printImmediately)
            {
                printer.Print();
                StartCoroutine(InvokePrintEventAfterDelay(printAnimationDuration));
            }
            else 
            {
                // Only a sheet with a SimplePrinter is stored; without one, PrintNextPage has
                // nothing to print.
                currentPaperWaiting = newPaper; 
            }
        }
    }

    // Pomocná metoda, která počká zadanou dobu a pak pošle signál pro druhý hint
    private IEnumerator InvokePrintEventAfterDelay(float delay)
    {
        // Each print starts its own coroutine, so prints in quick succession give overlapping
        // timers and one event each.
        yield return new WaitForSeconds(delay);
        
        if (onPaperPrinted != null)
        {
            onPaperPrinted.Invoke();
        }
    }
}
