/*
 * Holds a capsule at upPosition until DropCapsule is called. After startDelay seconds it slides
 * the capsule to downPosition at moveSpeed units per second while a looping sound plays, and on
 * arrival it stops the sound and hands the capsule to physics. Awake, Update and the DropSequence
 * coroutine share targetPosition, isMoving and hasArrived. Once hasArrived is set, Update does
 * nothing more.
 */
using UnityEngine;

public class CapsuleController : MonoBehaviour
{
    [Header("Pozice")]
    public Transform upPosition;
    public Transform downPosition;
    
    [Header("Nastavení")]
    public float moveSpeed = 2f;
    public float startDelay = 1f;

    [Header("Zvuk")]
    public AudioSource capsuleAudio;
    public AudioClip moveSound;

    private Vector3 targetPosition;
    private bool isMoving = false;
    private bool hasArrived = false;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        if (upPosition != null)
        {
            transform.position = upPosition.position;
            targetPosition = upPosition.position;
        }
        
        if (rb != null)
        {
            rb.isKinematic = true; // Aby ji fyzika neshodila před začátkem animace
        }
    }

    void Update()
    {
        if (hasArrived) return;

        // Pokud nejsme ve stavu pohybu (čeká se na zpoždění), udržuj ji nahoře
        if (!isMoving)
        {
            if (upPosition != null)
            {
                transform.position = upPosition.position;
            }
            return;
        }

        // The 0.01 tolerance ends the move; MoveTowards never overshoots, so the snap below only
        // closes the leftover gap.
        if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
        {
            transform.position = targetPosition;
            isMoving = false;
            hasArrived = true;
            
            // Vypnutí zvuku po dopadu
            if (capsuleAudio != null)
            {
                capsuleAudio.Stop();
            }

            // Jakmile kapsle dopadne na zem, zapneme fyziku 
            if (rb != null)
            {
                rb.isKinematic = false;
            }
        }
        else
        {
            // moveSpeed is in units per second, so at 2 and 60 fps each frame covers about 0.033
            // units.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        }
    }

    public void DropCapsule()
    {
        if (!isMoving && !hasArrived)
        {
            StartCoroutine(DropSequence());
        }
    }

    private System.Collections.IEnumerator DropSequence()
    {
        yield return new WaitForSeconds(startDelay);
        // Without a downPosition the wait still runs but nothing moves, and Update keeps pinning
        // the capsule to upPosition.
        if (downPosition != null)
        {
            targetPosition = downPosition.position;
            isMoving = true;

            // Spuštění zvuku padání
            if (capsuleAudio != null && moveSound != null)
            {
                capsuleAudio.clip = moveSound;
                capsuleAudio.loop = true;
                capsuleAudio.Play();
            }
        }
    }
}
