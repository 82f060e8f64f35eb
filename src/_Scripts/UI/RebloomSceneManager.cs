/*
 * Drives the main menu's start and quit confirmation windows. Start resets global audio, the
 * cursor and the fader so the menu is usable whatever state the last scene left. Confirming a
 * start disables the panel's buttons and fades the screen to black while turning
 * AudioListener.volume down to 0. After a 0.5 second hold it loads the named scene. Confirming
 * quit disables the quit panel and exits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;
using System.Collections;

public class RebloomSceneManager : MonoBehaviour
{
    [Header("UI Elementy")]
    public GameObject confirmationPanel;       
    public GameObject quitConfirmationPanel;   
    public CanvasGroup faderPanelGroup;        

    [Header("Nastavení Zatmívání")]
    public float fadeDuration = 1.5f;          

    [Header("Zvuk")]
    public AudioMixer mainMixer;

    void Start()
    {
        // AudioListener.volume is global and persists across scene loads; the start fade leaves it
        // at 0, so it is restored here.
        AudioListener.volume = 1f;

        if (mainMixer != null)
        {
            mainMixer.SetFloat("MusicVolume", 0f);
        }

        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (confirmationPanel != null)
        {
            confirmationPanel.SetActive(false);
        }

        if (quitConfirmationPanel != null)
        {
            quitConfirmationPanel.SetActive(false);
        }

        if (faderPanelGroup != null)
        {
            faderPanelGroup.alpha = 0f;
            // A transparent fader that still blocked raycasts would swallow clicks meant for the
            // menu buttons.
            faderPanelGroup.blocksRaycasts = false;
        }
    }

    public void OpenConfirmationWindow()
    {
        if (confirmationPanel != null) confirmationPanel.SetActive(true);
    }

    public void CloseConfirmationWindow()
    {
        if (confirmationPanel != null) confirmationPanel.SetActive(false);
    }

    public void ConfirmAndStartGame(string sceneName)
    {
        Debug.Log("REBLOOM SYSTEM: Potvrzeno. Mažu data... Spouštím zatmívací sekvenci...");

        if (confirmationPanel != null)
        {
            CanvasGroup panelCanvasGroup = confirmationPanel.GetComponent<CanvasGroup>();
            if (panelCanvasGroup == null) panelCanvasGroup = confirmationPanel.AddComponent<CanvasGroup>();
            // Making the panel non-interactable prevents a second click from starting another fade
            // coroutine.
            panelCanvasGroup.interactable = false;
        }
        StartCoroutine(FadeToBlackAndStartGameRoutine(sceneName));
    }

    public void OpenQuitWindow()
    {
        if (quitConfirmationPanel != null) quitConfirmationPanel.SetActive(true);
    }

    public void CloseQuitWindow()
    {
        if (quitConfirmationPanel != null) quitConfirmationPanel.SetActive(false);
    }

    public void ConfirmQuit()
    {
        Debug.Log("REBLOOM SYSTEM: Odpojuji subjekt... Vypínám aplikaci.");

        if (quitConfirmationPanel != null)
        {
            CanvasGroup panelCanvasGroup = quitConfirmationPanel.GetComponent<CanvasGroup>();
            if (panelCanvasGroup == null) panelCanvasGroup = quitConfirmationPanel.AddComponent<CanvasGroup>();
            panelCanvasGroup.interactable = false;
        }

        // Application.Quit is ignored when running inside the Unity Editor.
        Application.Quit();
    }

    IEnumerator FadeToBlackAndStartGameRoutine(string sceneName)
    {
        // From here on the fader absorbs clicks, so no menu button reacts during the fade.
        if (faderPanelGroup != null) faderPanelGroup.blocksRaycasts = true;
        
        // Captured so the fade runs down from the current level rather than assuming 1.
        float startVolume = AudioListener.volume;
        float timer = 0f;

        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // With fadeDuration 1.5 and timer 0.75, lerpValue is 0.5: alpha 0.5 and volume at half
            // of startVolume.
            float lerpValue = timer / fadeDuration;

            if (faderPanelGroup != null) faderPanelGroup.alpha = Mathf.Lerp(0f, 1f, lerpValue);
            
            AudioListener.volume = Mathf.Lerp(startVolume, 0f, lerpValue);

            yield return null;
        }

        // When fadeDuration is zero or less the loop never runs, and these lines still leave the
        // screen black and the audio silent.
        if (faderPanelGroup != null) faderPanelGroup.alpha = 1f;
        AudioListener.volume = 0f;
        
        yield return new WaitForSeconds(0.5f);

        // The next scene starts with normal time flow even if timeScale had been changed before
        // this point.
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneName);
    }
}
