/*
 * Watches a trigger for the tagged player, carries them along with the elevator while inside, and
 * closes the linked doors a set delay after they enter or leave.
 */
using UnityEngine;
using System.Collections;

public class ElevatorZone : MonoBehaviour
{
    [Header("Nastavení")]
    [Tooltip("Tag hráče, aby dveře nezavírala např. pohozená krabice")]
    public string playerTag = "Player";

    [Tooltip("Za jak dlouho se dveře zavřou, když vejdeš/odejdeš?")]
    public float closeDelay = 1.0f;

    [Header("Propojení")]
    public ElevatorDoors doors;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(playerTag))
        {
            // Parenting to this zone's parent makes the player follow the elevator as it moves.
            other.transform.SetParent(transform.parent);

            Debug.Log("Hráč je ve výtahu! Zavírám...");
            // Cancels any pending close, so only the latest enter or exit starts the timer.
            StopAllCoroutines();
            StartCoroutine(CloseAfterDelay());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(playerTag))
        {
            other.transform.SetParent(null);

            Debug.Log("Hráč opustil výtah! Zavírám...");
            StopAllCoroutines();
            StartCoroutine(CloseAfterDelay());
        }
    }

    IEnumerator CloseAfterDelay()
    {
        yield return new WaitForSeconds(closeDelay);

        if (doors != null)
        {
            doors.CloseDoors();
        }
    }
}
