/*
 * Switches one scene between main menu, gameplay, pause and settings by toggling the assigned
 * panels, player, menu camera and blur object, and by setting time scale and cursor state. Start
 * opens the main menu, and Escape toggles pause only after StartGame has set isPlaying. isPaused
 * decides both whether Escape pauses or resumes and which panel CloseSettings returns to. Each
 * assigned object is null-checked, so any may be left empty.
 */
using UnityEngine;
using TMPro;

public class MainMenuManager : MonoBehaviour
{
    [Header("Kurzor")]
    public Texture2D defaultCursor;
    public Vector2 hotSpot = Vector2.zero;

    [Header("Kamery a Hráč")]
    public Camera menuCamera;
    public GameObject playerObject;
    
    [Header("UI Panely")]
    public GameObject mainMenuCanvas;
    public GameObject inGameHUD;
    public GameObject pauseMenuCanvas;
    public GameObject settingsMenuCanvas;

    [Header("Efekty (Přetáhni sem svůj DoF objekt)")]
    public GameObject depthOfFieldEffect; 

    private bool isPlaying = false;
    private bool isPaused = false; 

    /// <summary>
    /// Awake runs before Start, so the menu shows this cursor from its first frame; with no texture
    /// assigned, the system cursor stays.
    /// </summary>
    private void Awake()
    {
        if (defaultCursor != null)
        {
            Cursor.SetCursor(defaultCursor, hotSpot, CursorMode.Auto);
        }
        
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void Start()
    {
        ShowMainMenu();
    }

    private void Update()
    {
        // Pauza jen ve hře
        if (Input.GetKeyDown(KeyCode.Escape) && isPlaying)
        {
            // Time.timeScale is 0 while paused, but Update still runs, so Escape can still resume.
            if (!isPaused) PauseGame();
            else ResumeGame();
        }
    }

    public void ShowMainMenu()
    {
        isPlaying = false;
        isPaused = false;
        // Returning to the menu from pause would otherwise leave time frozen at 0.
        Time.timeScale = 1f; 

        if (playerObject != null) playerObject.SetActive(false);
        if (inGameHUD != null) inGameHUD.SetActive(false);
        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(false);

        // Vypnutí efektu v menu
        if (depthOfFieldEffect != null) depthOfFieldEffect.SetActive(false); 

        // Kamera zapnutá
        if (menuCamera != null) 
        {
            menuCamera.gameObject.SetActive(true);
        }

        if (mainMenuCanvas != null) mainMenuCanvas.SetActive(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void StartGame()
    {
        isPlaying = true;
        isPaused = false;
        Time.timeScale = 1f;

        // Kamera vypnutá
        if (menuCamera != null) 
        {
            menuCamera.gameObject.SetActive(false);
        }

        if (mainMenuCanvas != null) mainMenuCanvas.SetActive(false);
        
        if (playerObject != null) playerObject.SetActive(true);
        if (inGameHUD != null) inGameHUD.SetActive(true);

        // Vypnutí efektu ve hře
        if (depthOfFieldEffect != null) depthOfFieldEffect.SetActive(false);

        // Searches the scene on every start; if no SceneTransition exists, the game starts without
        // the wake-up effect.
        SceneTransition transition = FindObjectOfType<SceneTransition>();
        if (transition != null)
        {
            transition.StartWakeUp();
        }

        // The cursor stays centred and hidden during play; PauseGame and ShowMainMenu free it
        // again.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void PauseGame()
    {
        isPaused = true;
        // Time.deltaTime becomes 0, which halts scaled motion and timers while the pause panel is
        // shown.
        Time.timeScale = 0f; 
        
        if (inGameHUD != null) inGameHUD.SetActive(false);
        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(true);

        // Zapnutí rozmazání se spuštěním pauzy
        if (depthOfFieldEffect != null) depthOfFieldEffect.SetActive(true); 

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ResumeGame()
    {
        isPaused = false;
        Time.timeScale = 1f; 
        
        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(false);
        // Escape can resume while settings is open from pause, so settings must be hidden here or
        // it would stay on screen.
        if (settingsMenuCanvas != null) settingsMenuCanvas.SetActive(false);
        if (inGameHUD != null) inGameHUD.SetActive(true);
        
        // Ostrost zpět při odpauzování
        if (depthOfFieldEffect != null) depthOfFieldEffect.SetActive(false);
        
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void QuitGame()
    {
        // Has no effect when running in the Editor.
        Application.Quit();
    }

    public void OpenSettings()
    {
        if (mainMenuCanvas != null) mainMenuCanvas.SetActive(false);
        if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(false);
        
        if (settingsMenuCanvas != null) settingsMenuCanvas.SetActive(true);
    }

    public void CloseSettings()
    {
        if (settingsMenuCanvas != null) settingsMenuCanvas.SetActive(false);

        // isPaused shows whether settings was opened from the pause menu or the main menu, so
        // closing returns to that panel.
        if (isPaused)
        {
            if (pauseMenuCanvas != null) pauseMenuCanvas.SetActive(true);
        }
        else
        {
            if (mainMenuCanvas != null) mainMenuCanvas.SetActive(true);
        }
    }
}
