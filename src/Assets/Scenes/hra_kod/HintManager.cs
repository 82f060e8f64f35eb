/*
 * Fades one hint panel in and out through a CanvasGroup, reached through the static Instance.
 * Start hides the panel at alpha 0. ShowHint sets the text, activates the panel and fades it
 * toward 1. HideHint fades toward 0, and the panel is then deactivated. Both share fadeCoroutine,
 * so a new fade stops the running one and continues from the current alpha.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class HintManager : MonoBehaviour
{
    public static HintManager Instance; // Singleton pro snadný přístup odkudkoliv

    [Header("UI Propojení")]
    public GameObject hintPanel; 
    public TextMeshProUGUI hintText; 

    [Header("Nastavení Animace")]
    [Tooltip("Za jak dlouho se text objeví/zmizí (ve vteřinách)")]
    public float fadeDuration = 0.5f; 
    
    private CanvasGroup canvasGroup;
    private Coroutine fadeCoroutine;

    void Awake()
    {
        // A second HintManager destroys its whole GameObject, not just this component, so the
        // first one stays in Instance.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        if (hintPanel != null)
        {
            canvasGroup = hintPanel.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = hintPanel.AddComponent<CanvasGroup>();
            }
            
            canvasGroup.alpha = 0f; 
            hintPanel.SetActive(false); 
        }
    }

    public void ShowHint(string message)
    {
        if (hintText != null) hintText.text = message;
        
        if (hintPanel != null)
        {
            hintPanel.SetActive(true);
            
            // Stopping the running fade keeps two coroutines from writing alpha at once, and the
            // new fade starts from wherever alpha is now.
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
            fadeCoroutine = StartCoroutine(FadeRoutine(1f)); // 1f = viditelnost 100%
        }
    }

    public void HideHint()
    {
        if (hintPanel != null && hintPanel.activeSelf)
        {
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
            fadeCoroutine = StartCoroutine(FadeRoutine(0f)); // 0f = viditelnost 0%
        }
    }

    IEnumerator FadeRoutine(float targetAlpha)
    {
        float startAlpha = canvasGroup.alpha;
        float time = 0f;

        // With fadeDuration 0.5 and a frame at 0.25 s, alpha is halfway to the target. If
        // fadeDuration is 0, the loop is skipped and alpha jumps straight to the target.
        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            // Plynulý přechod z aktuální hodnoty do cíle
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeDuration);
            yield return null; // Čeká jeden snímek
        }

        // Pro jistotu nastavíme úplně přesnou cílovou hodnotu na konci
        canvasGroup.alpha = targetAlpha;

        // Pokud jsme skončili s průhledností 0, rovnou panel vypneme, ať zbytečně nepočítá
        if (targetAlpha == 0f)
        {
            hintPanel.SetActive(false);
        }
    }
}
