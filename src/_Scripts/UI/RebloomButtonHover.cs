/*
 * Drives a UI button's image and text colours and plays sounds from pointer events. Enter and exit
 * fade toward the hover or default colours, while a click flashes the pulse colours and then fades
 * to the hover colours. Before starting a fade, each handler stops the running ones so two fades
 * never write the colours at once. Disabling resets the button to its defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;

public class RebloomButtonHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Header("Komponenty")]
    public Image buttonImage;
    public TextMeshProUGUI buttonText;

    [Header("Barvy v klidu (Default)")]
    public Color defaultImageColor = new Color(0.1f, 0.1f, 0.1f, 0.8f);
    public Color defaultTextColor = Color.white;

    [Header("Barvy při najetí (Hover)")]
    public Color hoverImageColor = new Color(0f, 0.8f, 0.6f, 1f);
    public Color hoverTextColor = Color.black;

    [Header("Barvy při kliknutí (Click)")]
    public Color clickImagePulseColor = Color.white;
    public Color clickTextPulseColor = new Color(0f, 0.8f, 0.6f, 1f);
    public float clickFadeBackDuration = 1.0f;

    [Header("Zvuky (Audio)")]
    public AudioClip hoverSound;
    public AudioClip clickSound;
    private AudioSource audioSource;

    [Header("Nastavení animace")]
    public float transitionDuration = 0.15f;

    /// <summary>
    /// Handle to the running enter or exit fade, kept so the next event or OnDisable can stop it.
    /// </summary>
    private Coroutine colorCoroutine;
    private Coroutine clickPulseCoroutine;

    void Start()
    {
        if (buttonImage != null) buttonImage.color = defaultImageColor;
        if (buttonText != null) buttonText.color = defaultTextColor;

        // Added at runtime with spatialBlend 0, so hover sounds are 2D; playOnAwake is off so it
        // stays silent until a hover.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0f;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An unfinished click pulse is cancelled, and the new fade starts from whatever colour the
        // pulse had reached.
        if (clickPulseCoroutine != null) StopCoroutine(clickPulseCoroutine);

        if (hoverSound != null && audioSource != null)
        {
            audioSource.PlayOneShot(hoverSound);
        }

        if (colorCoroutine != null) StopCoroutine(colorCoroutine);
        colorCoroutine = StartCoroutine(SmoothColorTransition(hoverImageColor, hoverTextColor));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (clickPulseCoroutine != null) StopCoroutine(clickPulseCoroutine);

        if (colorCoroutine != null) StopCoroutine(colorCoroutine);
        colorCoroutine = StartCoroutine(SmoothColorTransition(defaultImageColor, defaultTextColor));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickSound != null)
        {
            // Plays on its own object kept across scene loads, so the sound isn't cut off if the
            // button or scene goes away. The object is destroyed after the clip's length.
            GameObject tempAudioObject = new GameObject("TempClickAudio");
            DontDestroyOnLoad(tempAudioObject);
            AudioSource tempAudioSource = tempAudioObject.AddComponent<AudioSource>();

            tempAudioSource.clip = clickSound;
            tempAudioSource.spatialBlend = 0f;
            tempAudioSource.Play();

            Destroy(tempAudioObject, clickSound.length);
        }

        // Coroutines can't be started on an inactive object, so the pulse is skipped if the button
        // is no longer active.
        if (gameObject.activeInHierarchy)
        {
            if (clickPulseCoroutine != null) StopCoroutine(clickPulseCoroutine);
            if (colorCoroutine != null) StopCoroutine(colorCoroutine);
            clickPulseCoroutine = StartCoroutine(ClickColorPulseRoutine());
        }
    }

    IEnumerator ClickColorPulseRoutine()
    {
        if (buttonImage != null) buttonImage.color = clickImagePulseColor;
        if (buttonText != null) buttonText.color = clickTextPulseColor;

        // Realtime waits and unscaledDeltaTime let the pulse run even when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.1f);

        Color startImageColor = buttonImage != null ? buttonImage.color : clickImagePulseColor;
        Color startTextColor = buttonText != null ? buttonText.color : clickTextPulseColor;

        float timeElapsed = 0f;

        while (timeElapsed < clickFadeBackDuration)
        {
            timeElapsed += Time.unscaledDeltaTime;
            // t can pass 1 on the last frame, and Color.Lerp clamps it. For example, a duration of
            // 1.0 with frames of 0.4, 0.4 and 0.3 gives t of 0.4, 0.8 and 1.1, which clamps to 1.
            // A zero duration skips the loop, and the colours are set after it.
            float t = timeElapsed / clickFadeBackDuration;

            if (buttonImage != null)
                buttonImage.color = Color.Lerp(startImageColor, hoverImageColor, t);

            if (buttonText != null)
                buttonText.color = Color.Lerp(startTextColor, hoverTextColor, t);

            yield return null;
        }

        if (buttonImage != null) buttonImage.color = hoverImageColor;
        if (buttonText != null) buttonText.color = hoverTextColor;
    }

    IEnumerator SmoothColorTransition(Color targetImageColor, Color targetTextColor)
    {
        // Starting from the current colours lets an interrupted fade carry on without a jump.
        Color startImageColor = buttonImage != null ? buttonImage.color : defaultImageColor;
        Color startTextColor = buttonText != null ? buttonText.color : defaultTextColor;

        float timeElapsed = 0f;

        // If transitionDuration is zero or less, the loop is skipped and the colours snap to the
        // target.
        while (timeElapsed < transitionDuration)
        {
            timeElapsed += Time.unscaledDeltaTime;
            float t = timeElapsed / transitionDuration;

            if (buttonImage != null)
                buttonImage.color = Color.Lerp(startImageColor, targetImageColor, t);

            if (buttonText != null)
                buttonText.color = Color.Lerp(startTextColor, targetTextColor, t);

            yield return null;
        }

        if (buttonImage != null) buttonImage.color = targetImageColor;
        if (buttonText != null) buttonText.color = targetTextColor;
    }

    /// <summary>
    /// A re-enabled button then starts in the default colours instead of stopping partway through a
    /// fade.
    /// </summary>
    void OnDisable()
    {
        if (colorCoroutine != null)
        {
            StopCoroutine(colorCoroutine);
            colorCoroutine = null;
        }

        if (clickPulseCoroutine != null)
        {
            StopCoroutine(clickPulseCoroutine);
            clickPulseCoroutine = null;
        }

        if (buttonImage != null) buttonImage.color = defaultImageColor;
        if (buttonText != null) buttonText.color = defaultTextColor;
    }
}
