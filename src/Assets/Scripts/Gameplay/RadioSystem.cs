/*
 * Plays a playlist on an AudioSource and shows the current track name as text that scrolls from
 * right to left across its parent panel. Start caches the text's RectTransform and the parent's
 * width, shows the off text, and starts a coroutine that begins playback after a delay. Update
 * moves on to the next clip when one ends and scrolls the text. The button handlers change the
 * index, cancel any pending delayed start and refresh the display. Switching the radio off soon
 * after the sector intro plays an advisor reaction with a subtitle.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class RadioSystem : MonoBehaviour
{
    [Header("Nastavení Rádia")]
    public AudioSource radioSource;
    public AudioClip[] playlist;
    /// <summary>
    /// Names are matched to playlist clips by index; a clip without a name is shown as a numbered
    /// "Track" label in UpdateDisplay.
    /// </summary>
    public string[] songNames;

    [Header("Displej (Běžící text)")]
    public TextMeshProUGUI displayText;
    private int currentSongIndex = 0;
    private RectTransform textRect;
    /// <summary>
    /// Read once in Start; the scrolling text restarts from this x position, and it stays 0 if the
    /// text has no parent.
    /// </summary>
    private float parentWidth;

    [Header("Časování")]
    [Tooltip("Za kolik vteřin od startu hry se rádio samo zapne")]
    public float radioStartDelay = 5f; 
    
    public float scrollSpeed = 100f;
    public string offText = "RADIO OFF";

    [Header("Automaticky hrát po startu?")]
    public bool isRadioOn = true; 

    [Header("Reakce Poradce")]
    public AudioSource advisorVoiceSource; 
    public AudioClip quickReactionClip; 

    void Start()
    {
        if (radioSource == null) radioSource = GetComponent<AudioSource>();

        if (displayText != null)
        {
            textRect = displayText.GetComponent<RectTransform>();
            if (displayText.transform.parent != null)
            {
                parentWidth = displayText.transform.parent.GetComponent<RectTransform>().rect.width;
            }
        }

        // A mismatch only logs a warning, because UpdateDisplay already handles indexes past the
        // end of songNames.
        if (songNames.Length != playlist.Length)
        {
            Debug.LogWarning("POZOR: Počet písniček a počet názvů nesedí!");
        }

        // Nothing is playing yet, so this shows offText centred.
        UpdateDisplay();

        // Pokud je `isRadioOn` true, rozhoupeme se na odložený start
        if (isRadioOn)
        {
            StartCoroutine(DelayedRadioStart());
        }
    }

    IEnumerator DelayedRadioStart()
    {
        // Stops anything already playing, so the first clip starts only after the delay.
        radioSource.Stop();
        yield return new WaitForSeconds(radioStartDelay);

        if (playlist.Length > 0)
        {
            radioSource.clip = playlist[currentSongIndex]; 
            radioSource.Play();
            UpdateDisplay();
            Debug.Log("<color=yellow>[Radio]</color> Odložený start proběhl!");
        }
    }

    void Update()
    {
        if (isRadioOn)
        {
            // A stopped source that has a clip and is back at time zero is treated as a finished
            // track, so the playlist moves on. This only runs while isRadioOn, so switching off
            // does not skip a track.
            if (!radioSource.isPlaying && radioSource.time == 0 && radioSource.clip != null)
            {
                PlayNextSong();
            }

            if (radioSource.isPlaying && displayText != null && textRect != null)
            {
                // Example: at scrollSpeed 100 and 50 frames per second, the text moves 2 units
                // left each frame.
                textRect.anchoredPosition -= new Vector2(scrollSpeed * Time.deltaTime, 0);
                
                // Once the whole text width has passed the left edge, the text jumps back to the
                // parent's width and scrolls in again.
                if (textRect.anchoredPosition.x < -textRect.rect.width)
                {
                    textRect.anchoredPosition = new Vector2(parentWidth, 0);
                }
            }
        }
    }

    // --- FUNKCE PRO NAPOJENÍ NA TLAČÍTKA ---
    public void PlayPreviousSong()
    {
        // Cancels a pending DelayedRadioStart, so it cannot restart the old track after the player
        // has chosen one.
        StopAllCoroutines(); 
        if (playlist.Length == 0) return;
        currentSongIndex--;
        // Wraps around: with 3 clips, going back from index 0 gives index 2.
        if (currentSongIndex < 0) currentSongIndex = playlist.Length - 1;
        
        isRadioOn = true;
        PlaySongNow();
    }

    public void PlayNextSong()
    {
        StopAllCoroutines(); 
        if (playlist.Length == 0) return;
        currentSongIndex++;
        if (currentSongIndex >= playlist.Length) currentSongIndex = 0;

        isRadioOn = true;
        PlaySongNow();
    }

    public void ToggleRadioOnOff()
    {
        StopAllCoroutines(); 
        // Keeps the state from before the flip, so the advisor can react only when the radio goes
        // from on to off.
        bool wasRadioOn = isRadioOn;
        isRadioOn = !isRadioOn;
        
        if (isRadioOn)
        {
            // Keeps the current clip and only assigns one if none is set yet, for example when the
            // radio is toggled on before the delayed start has run.
            if (radioSource.clip == null && playlist.Length > 0)
            {
                radioSource.clip = playlist[currentSongIndex];
            }
            radioSource.Play();
        }
        else
        {
            radioSource.Stop();

            // Reakce poradce, pokud hráč vypne rádio do 10 vteřin po konci intra
            if (wasRadioOn && SectorIntroVoice.IntroFinished && (Time.time - SectorIntroVoice.TimeWhenIntroFinished <= 10f))
            {
                // Example: if the intro finished at 30 s, switching off at 38 s triggers the
                // reaction, but switching off at 41 s does not.
                TriggerAdvisorReaction();
            }
        }
        UpdateDisplay();
    }

    private void TriggerAdvisorReaction()
    {
        // Clears the intro flag first, so switching off again does not repeat the reaction while
        // the flag stays false.
        SectorIntroVoice.IntroFinished = false;

        if (advisorVoiceSource != null && quickReactionClip != null)
        {
            advisorVoiceSource.PlayOneShot(quickReactionClip);
        }

        if (SubtitleManager.Instance != null)
        {
            SubtitleManager.Instance.ShowSubtitle(
                "Well, that was quick. I spent three hours curating that productivity playlist, but sure, let's go with deafening silence", 
                6.5f 
            );
        }
    }

    private void PlaySongNow()
    {
        radioSource.clip = playlist[currentSongIndex];
        radioSource.Play();
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        if (displayText == null) return; 

        // Also resets the text to the origin and centres it, so the off label does not scroll.
        if (!isRadioOn || !radioSource.isPlaying) 
        {
            displayText.text = offText;
            textRect.anchoredPosition = Vector2.zero;
            displayText.alignment = TextAlignmentOptions.Center; 
            return;
        }

        if (currentSongIndex < songNames.Length)
        {
            displayText.text = songNames[currentSongIndex] + "    *** ";
        }
        else
        {
            // Shown as 1-based, so index 0 reads "Track 1".
            displayText.text = "Track " + (currentSongIndex + 1);
        }

        displayText.alignment = TextAlignmentOptions.Left; 
        // Rebuilds the text mesh for the new string right away, before scrolling restarts from the
        // right edge.
        displayText.ForceMeshUpdate();
        textRect.anchoredPosition = new Vector2(parentWidth, 0);
    }
}
