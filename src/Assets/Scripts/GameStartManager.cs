/*
 * Runs the game's opening. At Start, the player is seated in the starting chair with its
 * controller disabled. If an intro timeline exists, it plays for a fixed introDuration. The intro
 * camera is then switched off and control returns to the player, followed by a voice line with a
 * subtitle. In parallel, a second timer started at the same moment fires onIntroFinished after
 * tutorialDelay, whether or not a timeline ran.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Playables;
using UnityEngine.Events;

public class GameStartManager : MonoBehaviour
{
    [Header("Cutscéna a Židle")]
    public PlayableDirector introTimeline; 
    public OfficeView startingChair;       
    
    [Header("Časování intra")]
    public float introDuration = 7f;       

    [Header("Kamera")]
    public GameObject introCamera;         

    [Header("Úvodní slovo (Dabing po filmu)")]
    public AudioSource introAudioSource;   
    public AudioClip introVoiceClip;       
    
    [TextArea]
    public string introSubtitleText;       

    [Header("Tutoriál (Nové)")]
    [Tooltip("Za kolik vteřin od startu hry vyskočí tutoriál?")]
    public float tutorialDelay = 15f;
    public UnityEvent onIntroFinished;

    void Start()
    {
        AdvancedPlayerController player = FindFirstObjectByType<AdvancedPlayerController>();
        
        if (player != null && startingChair != null)
        {
            player.StartInChair(startingChair);
            // The player is frozen only when a chair is assigned; without one, the controller
            // stays enabled.
            player.enabled = false; 
        }

        if (introTimeline != null)
        {
            StartCoroutine(RunTimelineRoutine());
        }
        else if (player != null)
        {
            // With no timeline, nothing would ever re-enable the player, so control is restored at
            // once.
            player.enabled = true;
        }

        // Časovač pro spuštění tutoriálů
        StartCoroutine(TutorialTimerRoutine());
    }

    private IEnumerator RunTimelineRoutine()
    {
        introTimeline.Play();
        
        yield return new WaitForSeconds(introDuration);
        
        if (introCamera != null) introCamera.SetActive(false);

        AdvancedPlayerController player = FindFirstObjectByType<AdvancedPlayerController>();
        if (player != null)
        {
            player.enabled = true;
        }

        if (introAudioSource != null && introVoiceClip != null)
        {
            introAudioSource.PlayOneShot(introVoiceClip);
            
            if (SubtitleManager.Instance != null && !string.IsNullOrEmpty(introSubtitleText))
            {
                // The subtitle stays up exactly as long as the voice clip plays.
                SubtitleManager.Instance.ShowSubtitle(introSubtitleText, introVoiceClip.length);
            }
        }
    }

    private IEnumerator TutorialTimerRoutine()
    {
        // 1. Čeká nastavenou dobu
        yield return new WaitForSeconds(tutorialDelay);
        
        // 2. Pustí úvodní tutoriál
        if (onIntroFinished != null)
        {
            onIntroFinished.Invoke();
        }
    }
}
