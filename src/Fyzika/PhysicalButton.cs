/*
 * Animates a pressable button: Push, called directly or by the shortcut key once
 * SetKeyboardInput(true) enables it, fires onPressed, slides the object along pressDirection and
 * back, and fades the material from the pressed colours to the default ones. isPressed blocks new
 * pushes until the slide coroutine returns to startPos, while the colour fade runs in its own
 * coroutine. Start records the rest position, caches the material and sets up a 3D AudioSource
 * before any push. Both animations use unscaled time, so they still play when Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using System.Collections;

public class PhysicalButton : MonoBehaviour
{
    [Header("Klávesová zkratka")]
    public Key shortcutKey; 
    
    [Header("Nastavení Směru")]
    public Vector3 pressDirection = Vector3.down; // Standard: Jede dolů (-Y)

    [Header("Animace pohybu")]
    public float pressDepth = 0.02f;
    /// <summary>
    /// Each leg of the slide lasts about 1/pressSpeed seconds: at 15, roughly 0.067 s down and
    /// 0.067 s back up, with a 0.05 s hold between them.
    /// </summary>
    public float pressSpeed = 15f;

    [Header("Materiál a Barvy")]
    public Renderer buttonRenderer;
    public Color defaultColor = new Color(0.8f, 0.8f, 0.8f, 1f);
    public Color pressedColor = Color.white;
    [ColorUsage(true, true)] public Color defaultEmission = Color.black;
    [ColorUsage(true, true)] public Color pressedEmission = new Color(0f, 0.8f, 0.6f, 1f);
    /// <summary>
    /// The pressed-to-default fade lasts 1/colorFadeSpeed seconds, 0.5 s at 2.
    /// </summary>
    public float colorFadeSpeed = 2f;

    [Header("Zvuk")]
    public AudioClip pressSound;
    public AudioClip releaseSound;

    [Header("Akce")]
    public UnityEvent onPressed = new UnityEvent();

    private bool isPressed = false;
    private bool isKeyboardActive = false; 
    private Vector3 startPos;
    private AudioSource audioSource;
    private Coroutine colorCoroutine;
    private Coroutine moveCoroutine;
    private Material cachedMaterial;

    void Start()
    {
        startPos = transform.localPosition;
        audioSource = GetComponent<AudioSource>();

        if (buttonRenderer == null) buttonRenderer = GetComponent<Renderer>();
        
        if (buttonRenderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so colour changes
            // affect only this button, and enabling the emission keyword lets _EmissionColor show.
            cachedMaterial = buttonRenderer.material;
            cachedMaterial.EnableKeyword("_EMISSION");
            SetColors(defaultColor, defaultEmission);
        }

        if (audioSource == null && (pressSound != null || releaseSound != null))
            audioSource = gameObject.AddComponent<AudioSource>();

        if (audioSource != null)
        {
            audioSource.playOnAwake = false;
            // Fully 3D sound that fades linearly to silence between 0.5 and 5 units.
            audioSource.spatialBlend = 1f;
            audioSource.minDistance = 0.5f;
            audioSource.maxDistance = 5f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }
    }

    void OnDisable()
    {
        // The stopped coroutines never reach their own reset lines, so the flag, pose and colours
        // are restored here; otherwise the button could stay pressed and ignore every later Push.
        isPressed = false;
        transform.localPosition = startPos;
        SetColors(defaultColor, defaultEmission); 
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        if (colorCoroutine != null) StopCoroutine(colorCoroutine);
    }

    void Update()
    {
        if (isKeyboardActive && shortcutKey != Key.None && Keyboard.current[shortcutKey].wasPressedThisFrame)
        {
            Push();
        }
    }

    public void SetKeyboardInput(bool active) { isKeyboardActive = active; }

    public void Push()
    {
        if (isPressed) return;

        PlaySound(pressSound);

        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(PressAnimation());

        if (colorCoroutine != null) StopCoroutine(colorCoroutine);
        colorCoroutine = StartCoroutine(ColorFadeAnimation());
    }

    void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null && gameObject.activeInHierarchy)
        {
            // Pitch varies by up to ±5% per play, so repeated presses do not sound identical.
            audioSource.pitch = Random.Range(0.95f, 1.05f);
            audioSource.PlayOneShot(clip);
        }
    }

    IEnumerator ColorFadeAnimation()
    {
        SetColors(pressedColor, pressedEmission);
        float t = 0;
        while (t < 1f)
        {
            // On the last step t can pass 1; Color.Lerp clamps it, and the SetColors after the
            // loop sets the exact defaults.
            t += Time.unscaledDeltaTime * colorFadeSpeed;
            Color curMain = Color.Lerp(pressedColor, defaultColor, t);
            Color curEmit = Color.Lerp(pressedEmission, defaultEmission, t);
            SetColors(curMain, curEmit);
            yield return null;
        }
        SetColors(defaultColor, defaultEmission);
    }

    void SetColors(Color mainColor, Color emitColor)
    {
        if (cachedMaterial == null) return;
        // Writes _BaseColor if the shader has it, otherwise _Color; emission is set only when the
        // shader has that property.
        if (cachedMaterial.HasProperty("_BaseColor")) cachedMaterial.SetColor("_BaseColor", mainColor);
        else if (cachedMaterial.HasProperty("_Color")) cachedMaterial.SetColor("_Color", mainColor);
        if (cachedMaterial.HasProperty("_EmissionColor")) cachedMaterial.SetColor("_EmissionColor", emitColor);
    }

    IEnumerator PressAnimation()
    {
        // These run before the first yield, so inside the StartCoroutine call in Push; onPressed
        // listeners are therefore invoked synchronously within Push.
        isPressed = true;
        onPressed?.Invoke(); 

        // Výpočet pohybu podle nastaveného směru
        Vector3 pressOffset = pressDirection.normalized * pressDepth;
        Vector3 targetPos = startPos + pressOffset; // Přidáme offset k pozici

        float t = 0f;
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime * pressSpeed;
            transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.05f);
        PlaySound(releaseSound);

        t = 0f;
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime * pressSpeed;
            transform.localPosition = Vector3.Lerp(targetPos, startPos, t);
            yield return null;
        }

        transform.localPosition = startPos;
        isPressed = false;
    }
}
