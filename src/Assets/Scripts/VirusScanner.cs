/*
 * Moves a highlight cursor over a list of scan entries and scans the selected one in a coroutine
 * that waits scanTime seconds. The path is marked only when the scanned entry is the infected one.
 * The static isPathMarked flag holds the shared result, and Start clears it. The busy flag makes
 * cursor moves and new scans wait until the running scan ends, and both public calls do nothing on
 * an empty list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class VirusScanner : MonoBehaviour
{
    // Čte PlanRevealTrigger: plány se ukážou, až je cesta k viru označená
    public static bool isPathMarked = false;

    [Header("Položky ke skenování")]
    public Image[] scanEntries;      // Řádky seznamu (vzorky / místnosti)
    public int infectedIndex = 0;    // Která položka skrývá virus

    [Header("Barvy")]
    public Color selectedColor = Color.green;
    public Color normalColor = Color.gray;

    [Header("Stav skenu")]
    public TextMeshProUGUI statusText;
    public float scanTime = 1.5f;

    private int currentIndex = 0;
    private bool isScanning = false;

    void Start()
    {
        // The flag is static, so it keeps its value across scene loads until a scanner's Start
        // clears it.
        isPathMarked = false;
        UpdateVisuals();
    }

    // Volá ComputerInterface (šipky / tlačítka Next a Prev)
    public void MoveCursor(int direction)
    {
        if (isScanning || scanEntries.Length == 0) return;

        currentIndex += direction;

        // Cyklení
        if (currentIndex < 0) currentIndex = scanEntries.Length - 1;
        // With four entries, +1 from index 3 wraps to 0 and −1 from 0 wraps to 3.
        if (currentIndex >= scanEntries.Length) currentIndex = 0;

        UpdateVisuals();
    }

    // Volá ComputerInterface (Space / Enter / OnButtonEnter)
    public void StartScanSelected()
    {
        if (isScanning || scanEntries.Length == 0) return;
        StartCoroutine(ScanRoutine(currentIndex));
    }

    private IEnumerator ScanRoutine(int index)
    {
        isScanning = true;
        if (statusText != null) statusText.text = "SCANNING...";

        // WaitForSeconds runs on scaled time, so the scan stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(scanTime);

        if (index == infectedIndex)
        {
            isPathMarked = true;
            if (statusText != null) statusText.text = "VIRUS FOUND! PATH MARKED";
        }
        else if (statusText != null)
        {
            statusText.text = "CLEAN";
        }

        isScanning = false;
    }

    private void UpdateVisuals()
    {
        for (int i = 0; i < scanEntries.Length; i++)
        {
            if (scanEntries[i] != null)
                scanEntries[i].color = (i == currentIndex) ? selectedColor : normalColor;
        }
    }
}
