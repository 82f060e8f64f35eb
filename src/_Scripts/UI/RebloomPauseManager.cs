/*
 * Toggles an in-game pause with Escape and handles the fade back to the main menu. Pausing freezes
 * time and lowers the mixer's MusicVolume to -15. It also frees the cursor, shows the menu and
 * fades a post-processing Volume in. Resuming hides the panels, waits for the left mouse button to
 * be released, then restores time, music and cursor lock and fades the Volume out.
 * ConfirmReturnToMenu locks the confirmation panel and fades to black while lowering the music to
 * -80, then loads the MainMenu scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using System.Collections;

public class RebloomPauseManager : MonoBehaviour
{
    [Header("UI Panely")]
    public GameObject pauseMenuCanvas;
    public GameObject returnConfirmationPanel;
    public CanvasGroup faderPanelGroup;
    public GameObject crosshairUI;

    [Header("Efekty a Zvuk")]
    public AudioMixer mainMixer;
    public Volume pauseVolume;
    public AudioClip toggleSound; 

    [Header("Nastavení Rychlosti Přechodu")]
    public float fadeOutDuration = 0.5f;
    public float delayBeforeLoad = 0.1f;
    public float effectTransitionSpeed = 5f;

    /// <summary>
    /// Static, so every instance and any other script read the same flag; Start resets it because a
    /// static value survives scene loads.
    /// </summary>
    public static bool isGamePaused = false;
    private AudioSource audioSource;

    private Coroutine volumeCoroutine;

    void Start()
    {
        isGamePaused = false;
        Time.timeScale = 1f;
        
        if (mainMixer != null) mainMixer.SetFloat("MusicVolume", 0f);

        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        
        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(false);
        if (returnConfirmationPanel != null) returnConfirmationPanel.SetActive(false);
        
        if (crosshairUI != null) crosshairUI.SetActive(true);

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0f; 

        // The toggle click stays audible even when AudioListener.volume has been lowered.
        audioSource.ignoreListenerVolume = true;

        if (pauseVolume != null) pauseVolume.weight = 0f;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The sound plays before the state flips, so it is heard on both pause and resume.
            if (toggleSound != null) audioSource.PlayOneShot(toggleSound);
            
            if (isGamePaused) ResumeGame();
            else PauseGame();
        }
    }

    public void PauseGame()
    {
        isGamePaused = true;
        Time.timeScale = 0f;

        if (crosshairUI != null) crosshairUI.SetActive(false);
        if (mainMixer != null) mainMixer.SetFloat("MusicVolume", -15f);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(true);

        // Stopping the previous fade keeps two coroutines from pushing the weight in opposite
        // directions.
        if (volumeCoroutine != null) StopCoroutine(volumeCoroutine);
        volumeCoroutine = StartCoroutine(FadeVolume(1f));
    }

    public void ResumeGame()
    {

        StartCoroutine(ResumeRoutine());
    }

    IEnumerator ResumeRoutine()
    {
        if (pauseMenuCanvas != null) 
        {
            pauseMenuCanvas.SetActive(false);
        }
        
        if (returnConfirmationPanel != null) returnConfirmationPanel.SetActive(false);
        
        // The game stays at timeScale 0 until the left button is released, so a press begun on the
        // menu ends before gameplay resumes.
        while (Input.GetMouseButton(0))
        {
            yield return null;
        }

        isGamePaused = false;
        Time.timeScale = 1f;

        if (crosshairUI != null) crosshairUI.SetActive(true);
        if (mainMixer != null) mainMixer.SetFloat("MusicVolume", 0f);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (volumeCoroutine != null) StopCoroutine(volumeCoroutine);
        volumeCoroutine = StartCoroutine(FadeVolume(0f));
    }

    IEnumerator FadeVolume(float targetWeight)
    {
        if (pauseVolume == null) yield break;

        while (Mathf.Abs(pauseVolume.weight - targetWeight) > 0.01f)
        {
            // Uses unscaled time because timeScale is 0 while paused; scaled deltaTime would be 0
            // and the fade would never move. At speed 5 and 60 fps, each frame covers about 8% of
            // the remaining gap.
            pauseVolume.weight = Mathf.Lerp(pauseVolume.weight, targetWeight, Time.unscaledDeltaTime * effectTransitionSpeed);
            yield return null;
        }
        // The loop stops within 0.01 of the target, so the weight is snapped to the exact value.
        pauseVolume.weight = targetWeight;
    }

    public void OpenReturnWindow()
    {
        if (returnConfirmationPanel != null) returnConfirmationPanel.SetActive(true);
    }

    public void CloseReturnWindow()
    {
        if (returnConfirmationPanel != null) returnConfirmationPanel.SetActive(false);
    }

    public void ConfirmReturnToMenu()
    {
        if (returnConfirmationPanel != null)
        {
            CanvasGroup panelCanvasGroup = returnConfirmationPanel.GetComponent<CanvasGroup>();
            // A CanvasGroup is added if missing so the panel's buttons can be disabled, which
            // keeps a second click from starting another fade.
            if (panelCanvasGroup == null) panelCanvasGroup = returnConfirmationPanel.AddComponent<CanvasGroup>();
            panelCanvasGroup.interactable = false;
        }

        StartCoroutine(FadeToMenuRoutine());
    }

    IEnumerator FadeToMenuRoutine()
    {
        // The fade relies on Time.deltaTime and WaitForSeconds, both scaled; entered from pause at
        // timeScale 0, the loop would never end without this line.
        Time.timeScale = 1f; 

        if (faderPanelGroup != null) faderPanelGroup.blocksRaycasts = true;

        float timer = 0f;
        
        while (timer < fadeOutDuration)
        {
            timer += Time.deltaTime; 

            // With fadeOutDuration 0.5 and timer 0.25, alpha is 0.5 and music is -47.5; the last
            // frame may exceed 1, which Mathf.Lerp clamps.
            float lerpValue = timer / fadeOutDuration;

            if (faderPanelGroup != null) faderPanelGroup.alpha = Mathf.Lerp(0f, 1f, lerpValue);
            
            if (mainMixer != null) mainMixer.SetFloat("MusicVolume", Mathf.Lerp(-15f, -80f, lerpValue));

            yield return null;
        }

        yield return new WaitForSeconds(delayBeforeLoad);

        SceneManager.LoadScene("MainMenu");
    }
}
