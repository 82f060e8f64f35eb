using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the object along a straight local-space track. currentValue 0 is the start pose and 1 is
/// the end.
/// </summary>
public class DiagonalSlider : MonoBehaviour
{
    [Header("Nastavení Dráhy")]
    [Tooltip("Směr pohybu. Pro 45° nahoru/dozadu dej Y=1, Z=1. Pro 45° dolů/dopředu Y=-1, Z=1 atd.")]
    public Vector3 slideAxis = new Vector3(0, 1, 1);
    
    [Tooltip("Jak daleko může slider jet (v metrech/jednotkách Unity)")]
    public float maxDistance = 0.5f;

    [Header("Ovládání")]
    [Tooltip("Aktuální hodnota (0.0 = začátek, 1.0 = konec)")]
    [Range(0f, 1f)]
    public float currentValue = 0f;
    
    [Tooltip("Citlivost myši při táhnutí")]
    public float sensitivity = 0.01f;

    [Header("Události")]
    public UnityEvent<float> onValueChanged; // Vyvolá se vždy, když se hne

    private Vector3 startLocalPos;
    private Vector3 endLocalPos;

    void Start()
    {
        startLocalPos = transform.localPosition;
        // Vypočítáme koncový bod na základě směru a vzdálenosti
        endLocalPos = startLocalPos + (slideAxis.normalized * maxDistance);
        UpdatePosition();
    }

    public void Drag(float mouseInput)
    {
        // Popostrčení hodnoty (mouseInput je např. Input.GetAxis("Mouse Y"))
        currentValue += mouseInput * sensitivity;
        // Clamping keeps overshooting drags at the ends. The event still fires even when the value
        // stays pinned at a limit.
        currentValue = Mathf.Clamp01(currentValue);

        UpdatePosition();
        onValueChanged.Invoke(currentValue);
    }

    private void UpdatePosition()
    {
        // Plynulé skládání pozice mezi začátkem a koncem dráhy podle aktuální hodnoty
        transform.localPosition = Vector3.Lerp(startLocalPos, endLocalPos, currentValue);
    }

    // Vizualizace trasy ve scéně v editoru (Gizmos)
    void OnDrawGizmosSelected()
    {
        if (this == null || transform == null) return;
        
        Gizmos.color = Color.yellow;
        // In edit mode Start has not run, so the current position is treated as the track start.
        Vector3 currentStart = Application.isPlaying ? startLocalPos : transform.localPosition;

        // Pokud nemáme rodiče, není potřeba transformace
        if (transform.parent == null)
        {
            Gizmos.DrawLine(transform.position, transform.position + (slideAxis.normalized * maxDistance));
            return;
        }

        Vector3 start = transform.parent.TransformPoint(currentStart);
        Vector3 direction = transform.parent.TransformDirection(slideAxis.normalized);
        
        Gizmos.DrawLine(start, start + (direction * maxDistance));
        Gizmos.DrawSphere(start, 0.01f);
        Gizmos.DrawSphere(start + (direction * maxDistance), 0.01f);
    }
}
