/*
 * Eases an object's Y scale toward a target set through SetScaleY, leaving X and Z untouched. The
 * target starts at the current scale, so nothing moves until SetScaleY is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectScaler : MonoBehaviour
{
    [Header("Co měníme")]
    public Transform targetObject;
    
    [Header("Rozsah velikosti (Y)")]
    public float minScale = 1f;
    public float maxScale = 25f;

    [Header("Nastavení Kapaliny")]
    [Tooltip("Jak rychle se kapalina plní. Menší číslo = pomalejší/hustší.")]
    public float fillSpeed = 2f;

    private float targetY;

    void Start()
    {
        if (targetObject == null) targetObject = transform;
        targetY = targetObject.localScale.y;
    }

    void Update()
    {
        if (targetObject == null) return;
        
        float currentY = targetObject.localScale.y;
        
        // Below 0.01 the ease-out would only make ever smaller changes, so updates stop there.
        if (Mathf.Abs(currentY - targetY) >= 0.01f)
        {
            // Ease out (jako by kapalina dotékala)
            float newY = Mathf.Lerp(currentY, targetY, Time.deltaTime * fillSpeed);
            
            Vector3 current = targetObject.localScale;
            targetObject.localScale = new Vector3(current.x, newY, current.z);
        }
    }

    public void SetScaleY(float percent)
    {
        // percent is a 0 to 1 fraction, clamped by Mathf.Lerp: 0.5 with the defaults gives 1 + 0.5
        // * 24 = 13.
        targetY = Mathf.Lerp(minScale, maxScale, percent);
    }
}
