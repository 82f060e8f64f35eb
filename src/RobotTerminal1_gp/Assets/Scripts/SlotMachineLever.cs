/*
 * Animates a lever being pulled down and springing back by rotating it away from its starting
 * local rotation, and fires onLeverPulled at the bottom of the pull. TriggerLever starts one
 * PullRoutine at a time, and calls made while it runs are ignored.
 */
using UnityEngine;
using UnityEngine.Events; // Pro možnost spustit další věci

public class SlotMachineLever : MonoBehaviour
{
    [Header("Nastavení pohybu")]
    [Tooltip("O kolik stupňů se páčka sklopí (např. X = 45 nebo -45)")]
    public Vector3 pullAngle = new Vector3(45, 0, 0);
    
    [Tooltip("Rychlost zatažení dolů")]
    public float pullSpeed = 8f;
    
    [Tooltip("Rychlost návratu nahoru (menší číslo = pomalejší)")]
    public float returnSpeed = 4f;
    
    [Tooltip("Jak dlouho zůstane páčka dole, než se začne vracet")]
    public float bottomDelay = 0.1f;

    [Header("Co se stane po zatažení")]
    [Tooltip("Tady můžeš v Inspectoru naklikat, jaký jiný skript se má spustit")]
    public UnityEvent onLeverPulled;

    private bool isAnimating = false;
    private Quaternion originalRotation;

    void Start()
    {
        // Captured once, so every pull starts from and returns to this pose.
        originalRotation = transform.localRotation;
    }

    public void TriggerLever()
    {
        if (!isAnimating)
            StartCoroutine(PullRoutine());
    }

    System.Collections.IEnumerator PullRoutine()
    {
        isAnimating = true;

        // The pull angle is applied in the lever's own axes, on top of the starting rotation.
        Quaternion targetRotation = originalRotation * Quaternion.Euler(pullAngle);
        float t = 0;

        // 1. TĚŽKÝ MECHANICKÝ TAH DOLŮ
        while (t < 1f)
        {
            // With pullSpeed 8, t passes 1 after about 0.125 s; with returnSpeed 4 the return
            // takes about 0.25 s. SmoothStep clamps t and eases both ends.
            t += Time.deltaTime * pullSpeed;
            float lerpVal = Mathf.SmoothStep(0f, 1f, t);
            transform.localRotation = Quaternion.Slerp(originalRotation, targetRotation, lerpVal);
            yield return null;
        }
        transform.localRotation = targetRotation;

        // Fires once per pull, before bottomDelay and the return.
        onLeverPulled.Invoke();

        yield return new WaitForSeconds(bottomDelay);

        // 2. PRUŽNÝ ZPĚTNÝ NÁVRAT NAHORU
        t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * returnSpeed;
            float lerpVal = Mathf.SmoothStep(0f, 1f, t);
            transform.localRotation = Quaternion.Slerp(targetRotation, originalRotation, lerpVal);
            yield return null;
        }
        
        transform.localRotation = originalRotation;
        isAnimating = false;
    }
}
