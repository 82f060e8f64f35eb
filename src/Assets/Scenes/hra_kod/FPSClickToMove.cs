using System.Collections;
using UnityEngine;

public class FPSClickToMove : MonoBehaviour
{
    [Header("Cíl")]
    public Transform targetTray;

    [Header("Nastavení pohybu")]
    public float duration = 1.0f; // Doba letu
    public float arcHeight = 0.5f; // Výška oblouku (jak moc se věc zvedne nad zem uprostřed letu)

    private bool isMoving = false;
    private Rigidbody rb;
    private Collider col;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }

    public void StartMove()
    {
        if (!isMoving)
        {
            StartCoroutine(MoveArcRoutine());
        }
    }

    IEnumerator MoveArcRoutine()
    {
        isMoving = true;

        // Vypneme fyziku, aby gravitace a kolize nebránily letu
        if (rb != null) rb.isKinematic = true;
        if (col != null) col.enabled = false;

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        Vector3 endPos = targetTray.position;
        Quaternion endRot = targetTray.rotation;

        // Vypočítáme bod uprostřed trajektorie a natlačíme ho směrem nahoru pro vytvoření oblouku!
        Vector3 midPoint = (startPos + endPos) / 2f;
        Vector3 controlPoint = midPoint + (Vector3.up * arcHeight);

        float timeElapsed = 0f;
        while (timeElapsed < duration)
        {
            timeElapsed += Time.deltaTime;
            float t = timeElapsed / duration;

            // Výpočet dvojité interpolace tvoří pěknou a plynulou křivku
            Vector3 q0 = Vector3.Lerp(startPos, controlPoint, t);
            Vector3 q1 = Vector3.Lerp(controlPoint, endPos, t);
            transform.position = Vector3.Lerp(q0, q1, t);
            
            transform.rotation = Quaternion.Slerp(startRot, endRot, t);
            
            yield return null;
        }

        transform.position = endPos;
        transform.rotation = endRot;
        
        transform.SetParent(targetTray);
    }
}
