using UnityEngine;
using System.Collections;

public class RebloomSectorInit : MonoBehaviour
{
    [Header("Zatmívání (Fade-In)")]
    public CanvasGroup faderPanelGroup; // Panel přes celou obrazovku
    public float fadeDuration = 1.5f;   // Jak dlouho se panel rozplývá (sekundy)
    public float initialDelay = 0.25f;  // Jak dlouho počkat na rozkoukání (sekundy)

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked; // Uzamkne kurzor ke středu ihned
        Cursor.visible = false;                   // Skryje ho
        Screen.fullScreen = true;                 // Okamžitý celoobrazovkový režim

        AudioListener.volume = 0f;                // Okamžité ztlumení zvuku pro bezstresový start

        // Inicializace černého panelu při startu (příprava na Fade-In)
        if (faderPanelGroup != null)
        {
            faderPanelGroup.alpha = 1f;            // Obrazovka je kompletně zatemněná
            faderPanelGroup.blocksRaycasts = true; // Brání kliknutí
        }

        StartCoroutine(WakeUpSequence());
    }

    private IEnumerator WakeUpSequence()
    {
        // 1. Krátké čekání, aby se uživatel nepolekal prudkého rozblikání zvuku nebo obrazu
        yield return new WaitForSeconds(initialDelay);

        // 2. Plynulé rozsvěcení a navracení zvuku
        float time = 0f;
        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            float t = time / fadeDuration;

            // Průhlednost černého panelu plynule klesá z 1 na 0
            if (faderPanelGroup != null)
            {
                faderPanelGroup.alpha = Mathf.Lerp(1f, 0f, t);
            }

            // Plynulé navracení hlasitosti do stoprocentní podoby
            AudioListener.volume = Mathf.Lerp(0f, 1f, t);

            yield return null;
        }

        // 3. Finální dojistění bezpečného stavu po dokončení
        if (faderPanelGroup != null)
        {
            faderPanelGroup.alpha = 0f;
            faderPanelGroup.blocksRaycasts = false; // Odblokování kliknutí
        }
        AudioListener.volume = 1f;

        Debug.Log("REBLOOM SYSTEM: Subjekt plně probuzen po krátké synchronizaci.");
    }
}
