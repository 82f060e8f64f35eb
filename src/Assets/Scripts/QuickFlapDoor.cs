/*
 * Animates a small door that swings open, can launch its hidden item toward the player's hold
 * point, stays open briefly and swings shut. hasFiredItem records whether the item is out. Only a
 * non-launching flap clears it, which lets the door fire again after the item returns. isAnimating
 * keeps flaps from overlapping.
 */
using UnityEngine;

public class QuickFlapDoor : MonoBehaviour
{
    [Header("Nastavení pohybu")]
    public Vector3 openRotation = new Vector3(0f, 90f, 0f);
    public float animationSpeed = 8f;
    public float stayOpenTime = 0.3f; 

    [Header("Vystřelení předmětu")]
    public GameObject itemInside;
    
    private bool hasFiredItem = false;
    private bool isAnimating = false;
    private Quaternion closedRotation;
    private FlyToPlayer flyerScript;

    void Start()
    {
        closedRotation = transform.localRotation;
        if (itemInside != null)
        {
            itemInside.SetActive(false);
            flyerScript = itemInside.GetComponent<FlyToPlayer>();
        }
    }

    public void TriggerDoor()
    {
        if (isAnimating) return;

        // Pokud je dvířka zavřená a prázdná -> Vystřel
        if (!hasFiredItem) 
        {
            StartCoroutine(FlapRoutine(true));
        }
        // Pokud je dvířka zavřená, ale předmět je v ruce -> Pošli zpět
        else if (hasFiredItem && flyerScript != null && flyerScript.IsWithPlayer())
        {
            flyerScript.ReturnToDoor();
            StartCoroutine(FlapRoutine(false));
        }
    }

    public void OpenForReturn()
    {
        if (!isAnimating) StartCoroutine(FlapRoutine(false));
    }

    private System.Collections.IEnumerator FlapRoutine(bool shootItem)
    {
        isAnimating = true;
        // The open pose is the closed local rotation turned further by openRotation, so the angle
        // is relative to how the door was placed.
        Quaternion targetRotation = closedRotation * Quaternion.Euler(openRotation);
        float t = 0;

        while (t < 1f)
        {
            // Each half of the swing lasts about 1/animationSpeed seconds, so the default of 8
            // gives 0.125 s.
            t += Time.deltaTime * animationSpeed;
            transform.localRotation = Quaternion.Slerp(closedRotation, targetRotation, t);
            yield return null;
        }

        transform.localRotation = targetRotation;

        if (shootItem && itemInside != null)
        {
            hasFiredItem = true;
            itemInside.SetActive(true);
            itemInside.transform.SetParent(null);

            // The hold point is taken from the first AdvancedPlayerController found in the scene.
            // Without one, the item is shown but does not fly.
            AdvancedPlayerController playerBehavior = Object.FindFirstObjectByType<AdvancedPlayerController>();

            if (playerBehavior != null && playerBehavior.holdPoint != null && flyerScript != null)
            {
                flyerScript.StartFlying(playerBehavior.holdPoint, 0.4f, this);
            }
        }

        if (!shootItem) hasFiredItem = false;

        yield return new WaitForSeconds(stayOpenTime);

        t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * animationSpeed;
            transform.localRotation = Quaternion.Slerp(targetRotation, closedRotation, t);
            yield return null;
        }

        transform.localRotation = closedRotation;
        isAnimating = false;
    }
}
