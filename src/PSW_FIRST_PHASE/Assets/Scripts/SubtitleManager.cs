using System.Collections;
using UnityEngine;
using TMPro; // Používáme TextMeshPro

public class SubtitleManager : MonoBehaviour
{
    public static SubtitleManager Instance;

    [Header("UI Propojení")]
    public GameObject subtitlePanel; // Sem přetáhni svůj Panel (ten pruh dole)
    public TextMeshProUGUI subtitleText; // Sem přetáhni textovou komponentu ze svého Canvasu
    public float fadeDuration = 0.3f; // Doba animace (plynulost)

    private CanvasGroup canvasGroup; // Pro řízení průhlednosti
    private Coroutine currentCoroutine;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        // Získáme nebo přidáme CanvasGroup pro animaci průhlednosti
        if (subtitlePanel != null)
        {
            canvasGroup = subtitlePanel.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
                canvasGroup = subtitlePanel.AddComponent<CanvasGroup>();

            canvasGroup.alpha = 0f; // Začínáme neviditelně
            subtitlePanel.SetActive(false); // Panel je na začátku celý vypnutý
        }
    }

    public void ShowSubtitle(string message, float duration)
    {
        if (currentCoroutine != null) StopCoroutine(currentCoroutine);
        currentCoroutine = StartCoroutine(SubtitleRoutine(message, duration));
    }

    IEnumerator SubtitleRoutine(string message, float duration)
    {
        subtitleText.text = message;
        subtitlePanel.SetActive(true);

        // 1. ANIMACE NAHORU (Fade In)
        float t = 0;
        while (t < fadeDuration)
        {
            t += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, t / fadeDuration);
            yield return null;
        }
        canvasGroup.alpha = 1f;

        // 2. ČEKÁNÍ (Zůstává vidět)
        yield return new WaitForSeconds(duration);

        // 3. ANIMACE DOLŮ (Fade Out)
        t = 0;
        while (t < fadeDuration)
        {
            t += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(1f, 0f, t / fadeDuration);
            yield return null;
        }
        canvasGroup.alpha = 0;

        subtitlePanel.SetActive(false);
    }
}
