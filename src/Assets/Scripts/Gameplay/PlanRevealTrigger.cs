using UnityEngine;
using System.Collections;

public class PlanRevealTrigger : MonoBehaviour
{
    [Header("Co se má ukázat?")]
    [Tooltip("Sem přetáhni VŠECHNY plány/ukazatele, které se mají zjevit, v tom pořadí, jak se mají objevit.")]
    public GameObject[] hiddenPlans;

    [Header("Časování")]
    [Tooltip("Jak dlouho (ve vteřinách) se čeká mezi zobrazením dalšího plánu?")]
    public float revealDelay = 0.3f;

    private bool isTriggered = false;

    private void Start()
    {
        // Hned na začátku vše v poli schováme
        foreach (GameObject plan in hiddenPlans)
        {
            if (plan != null) plan.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isTriggered) return;

        // 1. Zkontrolujeme, že vstoupil hráč
        // 2. Zkontrolujeme, že je cesta označená (true)
        if (other.CompareTag("Player") && VirusScanner.isPathMarked)
        {
            isTriggered = true;
            StartCoroutine(RevealSequence());
        }
    }

    private IEnumerator RevealSequence()
    {
        // Postupně procházíme každý plán v našem seznamu
        foreach (GameObject plan in hiddenPlans)
        {
            if (plan != null)
            {
                plan.SetActive(true); // Zapneme plán
                yield return new WaitForSeconds(revealDelay); // Počkáme určený čas
            }
        }

        // Když doběhne celý cyklus, trigger už je k ničemu.
        // Vymažeme celý GameObject, na kterém tento skript visel.
        Destroy(this.gameObject);
    }
}
