/*
 * Slides the object a fixed distance along a local direction at constant speed, with a sound
 * playing during the move, as a one-time print. The motion starts from Start or from a call to
 * Print. The coroutine waits startDelay, computes the target from the starting local position,
 * steps toward it each frame and then snaps onto it exactly.
 */
using UnityEngine;
using System.Collections;

public class SimplePrinter : MonoBehaviour
{
    [Header("Nastavení")]
    public bool printOnStart = false; 
    public float startDelay = 0f;

    [Header("Audio")]
    public AudioSource audioSource;

    [Header("Směr a Vzdálenost (Lokální)")]
    public Vector3 moveDirection = Vector3.right; // Např. X = 1
    public float printDistance = 0.3f; // Vzdálenost, o kterou se papír posune z výchozí pozice

    public float printSpeed = 0.1f;

    private bool hasPrinted = false;

    void Start()
    {
        if (printOnStart)
            Print();
    }

    public void Print()
    {
        // hasPrinted makes the print run only once per component; later calls do nothing.
        if (!hasPrinted)
        {
            hasPrinted = true;
            StartCoroutine(PrintPaperRoutine());
        }
    }

    IEnumerator PrintPaperRoutine()
    {
        yield return new WaitForSeconds(startDelay);

        if (audioSource != null)
            audioSource.Play(); // Zapnutí zvuku při startu tisku

        // Zajistíme normalizaci směru (aby vektor měl délku 1)
        Vector3 dir = moveDirection.normalized;
        // With a zero direction, the target equals the start, so the loop is skipped and the sound
        // stops right after it starts.
        if (moveDirection == Vector3.zero) dir = Vector3.zero; // Bezpečnostní pojistka

        Vector3 currentLocalPos = transform.localPosition;
        // Example: moveDirection (2,0,0) normalizes to (1,0,0), so with printDistance 0.3 the
        // target is 0.3 further along local X, and at printSpeed 0.1 the move takes about 3
        // seconds.
        Vector3 targetLocalPos = currentLocalPos + (dir * printDistance);

        while (Vector3.Distance(transform.localPosition, targetLocalPos) > 0.001f)
        {
            transform.localPosition = Vector3.MoveTowards(
                transform.localPosition,
                targetLocalPos,
                printSpeed * Time.deltaTime
            );
            yield return null;
        }

        // Snaps onto the target to remove the gap of up to 0.001 left by the loop's tolerance.
        transform.localPosition = targetLocalPos;

        if (audioSource != null)
            audioSource.Stop(); // Vypnutí zvuku po dokončení tisku
    }
}
