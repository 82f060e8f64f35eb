/*
 * Drives a hint icon that bobs and stays turned to match the camera while it is active, and pops
 * in and out by scaling. Awake records the authored scale and local position, then hides the
 * object at zero scale. ShowHint activates it and grows it along bounceCurve. HideHint shrinks it
 * linearly and deactivates it at the end. One stored coroutine handle lets each call cancel the
 * animation already running.
 */
using UnityEngine;

public class HintIcon : MonoBehaviour
{
    [Header("Otáčení za hráčem (Billboarding)")]
    public Transform playerCamera;

    [Tooltip("Pokud ikonka leží nebo je křivě, zkus sem napsat např. X = 90 nebo -90")]
    public Vector3 rotationOffset = Vector3.zero; 

    [Header("Levitace (Poskakování)")]
    public float bobSpeed = 4f;     
    public float bobHeight = 0.15f;   


    [Header("Nastavení Vynoření (Scale)")]
    public float popDuration = 0.5f; 
    public AnimationCurve bounceCurve; 

    private Vector3 originalScale;
    private Vector3 originalLocalPos;
    private Coroutine currentAnimation;

    void Awake()
    {
        // Falls back to the camera tagged MainCamera only when none is assigned. Otherwise the
        // icon is not rotated.
        if (playerCamera == null && Camera.main != null)
        {
            playerCamera = Camera.main.transform;
        }

        originalScale = transform.localScale;         
        originalLocalPos = transform.localPosition;   

        // The hint starts hidden. ShowHint must turn the object back on before it can run a
        // coroutine.
        transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    void Update()
    {
        
        // Bobbing stays centred on the Awake position. With speed 4 and height 0.15, the icon
        // moves ±0.15 units once about every 1.57 s.
        float newY = originalLocalPos.y + Mathf.Sin(Time.time * bobSpeed) * bobHeight;
        transform.localPosition = new Vector3(originalLocalPos.x, newY, originalLocalPos.z);

        if (playerCamera != null)
        {
            // Copies the camera's rotation rather than aiming at its position. rotationOffset
            // corrects how the icon was modelled.
            transform.rotation = playerCamera.rotation * Quaternion.Euler(rotationOffset);
        }
    }

    public void ShowHint()
    {
        gameObject.SetActive(true);
        if (currentAnimation != null) StopCoroutine(currentAnimation);
        // Always grows from zero, even if a hide was in progress.
        currentAnimation = StartCoroutine(AnimateScale(Vector3.zero, originalScale, popDuration));
    }

    public void HideHint()
    {
        if (currentAnimation != null) StopCoroutine(currentAnimation);
        // Shrinks from the current scale, so a pop that is cut off mid-way fades from its current
        // size. Shrinking takes half of popDuration.
        currentAnimation = StartCoroutine(AnimateScaleLinear(transform.localScale, Vector3.zero, popDuration / 2));
    }

    private System.Collections.IEnumerator AnimateScale(Vector3 start, Vector3 end, float duration)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            float t = time / duration;
            float curveValue = bounceCurve.Evaluate(t);

            // The unclamped lerp lets curve values above 1 overshoot the full scale for a bounce.
            transform.localScale = Vector3.LerpUnclamped(start, end, curveValue);

            yield return null;
        }
        transform.localScale = end;
    }

    private System.Collections.IEnumerator AnimateScaleLinear(Vector3 start, Vector3 end, float duration)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, end, time / duration);
            yield return null;
        }
        transform.localScale = end;
        // Deactivating stops Update, so a hidden icon neither bobs nor turns.
        gameObject.SetActive(false);
    }
}
