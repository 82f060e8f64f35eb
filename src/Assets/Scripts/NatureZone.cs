using UnityEngine;
using System.Collections; // Přidáno knihovna pro Coroutines (plynulé animace)

public class NatureZone : MonoBehaviour
{
    [Header("Shader Nastavení")]
    public Renderer targetRenderer;
    public string shaderPropertyName = "_TransitionValue"; // Přesný název tvé proměnné ve Shaderu

    [Header("Časy (ve vteřinách)")]
    public float blendInTime = 2.0f;  // Jak rychle se naspawnuje příroda
    public float blendOutTime = 1.0f; // Jak rychle se vrátí zpět do robota

    [Header("Audio Zdroje")]
    public AudioSource sfxSource;     // Pro efekty (Enter, Exit)
    public AudioSource musicSource;   // Pro hudbu (Loop v pozadí)

    [Header("Audio Klipy")]
    public AudioClip enterSound;
    public AudioClip natureMusic;
    public AudioClip exitSound;

    private Material mat;
    private Coroutine currentRoutine; // Ukládá právě běžící animaci
    private float currentFloatValue = 0f; // Pamatuje si, kde shader je (pokud hráč ještě nedoběhne)

    void Start()
    {
        if (targetRenderer == null)
        {
            Debug.LogError("<color=red>CHYBA:</color> Nemáš ve skriptu přiřazený Target Renderer! Přetáhni tam ten rodičovský objekt.");
            return;
        }

        mat = targetRenderer.material;
        mat.SetFloat(shaderPropertyName, currentFloatValue);

        // Volitelné: Ujistit se, že hudební zdroj je v loopu
        if (musicSource != null)
        {
            musicSource.loop = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("<color=yellow>Něco vešlo do zóny: </color>" + other.name + " | Jeho Tag je: " + other.tag);
        
        if (other.CompareTag("Player"))
        {
            Debug.Log("<color=green>Hráč detekován! Zapínám přírodu.</color>");
            
            // Pokud něco běží, zastav to
            if (currentRoutine != null)
            {
                StopCoroutine(currentRoutine);
            }

            // Startujeme plynulý přechod směrem k 1 (Příroda viditelná naplno)
            currentRoutine = StartCoroutine(TransitionRoutine(1f, blendInTime, true));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Debug.Log("<color=orange>Hráč odešel! Vypínám přírodu.</color>");
            
            // Pokud něco běží, zastav to a začni odcházet
            if (currentRoutine != null)
            {
                StopCoroutine(currentRoutine);
            }

            // Startujeme plynulý přechod směrem k 0 (macro šrot, robot)
            currentRoutine = StartCoroutine(TransitionRoutine(0f, blendOutTime, false));
        }
    }

    private IEnumerator TransitionRoutine(float targetValue, float duration, bool isEntering)
    {
        // Zvuky spustíme ihned na začátku přechodu
        if (isEntering)
        {
            if (sfxSource != null && enterSound != null) sfxSource.PlayOneShot(enterSound);
        }
        else
        {
            if (sfxSource != null && exitSound != null) sfxSource.PlayOneShot(exitSound);
            if (musicSource != null) musicSource.Stop(); // Vypne hudbu přírody při odchodu
        }

        // Začneme plynule posouvat Shader
        float startValue = currentFloatValue; // Vezme aktuální hodnotu v případě cross-fade
        float time = 0;

        while (time < 1)
        {
            // Posun o time/duration převádí rozdíl sekund na normální 0 až 1
            time += Time.deltaTime / duration;
            
            // Použije matematickou funkci na interpolaci (plynulý mix mezi dvěmi čísly)
            currentFloatValue = Mathf.Lerp(startValue, targetValue, time);
            
            // Pošle do materiálu
            if (mat != null)
            {
                mat.SetFloat(shaderPropertyName, currentFloatValue);
            }

            yield return null; // Chvílu počká (jeden další snímek) a výpočet zopakuje
        }

        // Ujišťujeme se, že Shader dorazil přesně na zadanou pevnou hranici (1 nebo 0)
        currentFloatValue = targetValue;
        if (mat != null)
        {
            mat.SetFloat(shaderPropertyName, currentFloatValue);
        }

        // Hudbu pustíme až po dokončení animace
        if (isEntering && musicSource != null && natureMusic != null)
        {
            musicSource.clip = natureMusic;
            musicSource.Play();
        }
    }
}
