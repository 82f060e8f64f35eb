/*
 * Drives a tabbed computer screen from UI buttons and the keyboard. The left/right arrows and the
 * Next/Prev buttons navigate, and Space/Enter and the Enter button run the action. If the current
 * page holds a VirusScanner in its children, navigating moves that scanner's cursor instead of
 * changing tabs, and the action starts its scan. Otherwise navigating cycles the tabs, and
 * UpdateVisuals recolours the tab icons and shows only the page at currentIndex.
 */
using UnityEngine;
using UnityEngine.InputSystem; // Nutné pro nový Input System
using UnityEngine.UI;

public class ComputerInterface : MonoBehaviour
{
    [Header("Obsah počítače")]
    public GameObject interfaceLayer; // Přetáhni sem Panel (Interface)
    public Image[] tabImages;         // Ikony záložek
    public GameObject[] contentPages; // Obsah

    [Header("Barvy")]
    public Color selectedColor = Color.green;
    public Color normalColor = Color.gray;

    [Header("Zvuk")]
    public AudioSource pcAudio;      // Přetáhni sem zvukový zdroj z Prefabu (AudioSource Sida1)
    public AudioClip navigationSound; // Přetáhni sem soubor Sida1pohyb

    private int currentIndex = 0;
    private bool allowKeyboard = false;

    void Start()
    {
        if (interfaceLayer != null)
        {
            interfaceLayer.SetActive(true);
        }
        
        UpdateVisuals();
    }

    // Volá GameManager
    public void SetInputActive(bool active)
    {
        // Only stores the flag; Update also reacts whenever interfaceLayer is active, and Start
        // switches it on.
        allowKeyboard = active;
    }

    public void OnButtonNext() 
    {
        var scanner = GetActiveScanner();
        if (scanner != null) scanner.MoveCursor(1);
        else ChangeSelection(1);
    }

    public void OnButtonPrev() 
    {
        var scanner = GetActiveScanner();
        if (scanner != null) scanner.MoveCursor(-1);
        else ChangeSelection(-1);
    }

    public void OnButtonEnter()
    {
        ExecuteAction();
    }

    void Update()
    {
        // Hlídáme jen když je klávesnice povolená NEBO interface je prostě viditelná
        if (allowKeyboard || interfaceLayer.activeSelf)
        {
            if (Keyboard.current.spaceKey.wasPressedThisFrame || Keyboard.current.enterKey.wasPressedThisFrame)
            {
                ExecuteAction();
            }

            if (Keyboard.current.rightArrowKey.wasPressedThisFrame)
            {
                OnButtonNext();
            }

            if (Keyboard.current.leftArrowKey.wasPressedThisFrame)
            {
                OnButtonPrev();
            }
        }
    }


    private void ExecuteAction()
    {
        var scanner = GetActiveScanner();
        // On a page without a VirusScanner the action does nothing.
        if (scanner != null)
        {
            scanner.StartScanSelected();
        }
    }

    private VirusScanner GetActiveScanner()
    {
        // contentPages is indexed with the same currentIndex as tabImages, so if the page array is
        // shorter than the tab list, the extra tabs yield no scanner.
        if (contentPages == null || currentIndex >= contentPages.Length) return null;
        
        var page = contentPages[currentIndex];
        if (page == null) return null;

        return page.GetComponentInChildren<VirusScanner>();
    }

    // --- LOGIKA ZÁLOŽEK ---
    private void ChangeSelection(int direction)
    {
        // Wraps around the tab count: with 3 tabs, Prev from 0 gives -1, which becomes 2, and Next
        // from 2 gives 3, which becomes 0.
        currentIndex += direction;
        
        // Cyklení
        if (currentIndex < 0) currentIndex = tabImages.Length - 1;
        if (currentIndex >= tabImages.Length) currentIndex = 0;

        // Zvuk navigace mezi záložkami
        if (pcAudio != null && navigationSound != null)
        {
            // PlayOneShot lets quick presses overlap instead of cutting each other off.
            pcAudio.PlayOneShot(navigationSound);
        }

        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        // 1. Aktualizace barev
        for (int i = 0; i < tabImages.Length; i++)
        {
            if (tabImages[i] != null) 
                tabImages[i].color = (i == currentIndex) ? selectedColor : normalColor;
        }

        // 2. Přepnutí obrazovek (Obsahu)
        if (contentPages != null)
        {
            for (int i = 0; i < contentPages.Length; i++)
            {
                if (contentPages[i] != null)
                    contentPages[i].SetActive(i == currentIndex);
            }
        }
    }
}
