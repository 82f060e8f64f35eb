/*
 * Launch checks that virusListItem is within requiredDistance of the capsule. If so, a coroutine
 * parents the item to the capsule, flies both moveUpDistance straight up, fires onCapsuleDestroyed
 * and destroys the capsule. isLaunched is set when the coroutine starts, so later Launch calls do
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class LaunchableCapsule : MonoBehaviour
{
    [Header("Co se vkládá?")]
    [Tooltip("Sem přetáhni ten nový virus / list, který hráč musí najít.")]
    public Transform virusListItem; 

    [Tooltip("Jak blízko musí list u kapsle být, aby poznala, že je uvnitř?")]
    public float requiredDistance = 0.8f;

    [Header("Animace vyjetí")]
    public float moveUpDistance = 5f; // Jak daleko vyletí (do vesmíru)
    public float moveSpeed = 3f;       // Rychlost letu

    [Header("Akce po zničení")]
    [Tooltip("Co se má stát, když tato kapsle zmizí? Zde napojíš tu ORIGINÁLNÍ kapsli.")]
    public UnityEvent onCapsuleDestroyed;

    private bool isLaunched = false;

    public void Launch()
    {
        if (isLaunched) return;

        // With no virusListItem assigned, Launch does nothing and logs nothing.
        if (virusListItem != null)
        {
            float dist = Vector3.Distance(virusListItem.position, transform.position);
            if (dist <= requiredDistance)
            {
                Debug.Log("List je v kapsli! Startuji sekvenci...");
                StartCoroutine(LaunchRoutine());
            }
            else
            {
                Debug.Log("Nelze spustit: Kapsle je prázdná! (Vzdálenost listu je: " + dist + ")");
            }
        }
    }

    private System.Collections.IEnumerator LaunchRoutine()
    {
        isLaunched = true;

        // 1. Upevníme list k této kapsli, aby letěl spolu s ní
        if (virusListItem != null)
        {
            // Parenting carries the item along, since only the capsule's position is animated, and
            // the Destroy at the end takes the item with it.
            virusListItem.SetParent(transform);
        }

        // 2. Animace letu do vesmíru
        Vector3 startPos = transform.position;
        Vector3 targetPos = startPos + (Vector3.up * moveUpDistance);
        float t = 0;

        while (t < 1f)
        {
            // moveSpeed counts whole flights per second: at 3 the flight takes about 1/3 s, so 5
            // units is roughly 15 units per second.
            t += Time.deltaTime * moveSpeed;
            transform.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null; 
        }

        // 3. Zničení letu a spuštění Eventu
        // Vyvolá v inspektoru přiřazenou funkci (nastavíš tam Active = false pro originální kapsli)
        if (onCapsuleDestroyed != null)
        {
            onCapsuleDestroyed.Invoke();
        }
        
        Destroy(gameObject); 
    }
}
