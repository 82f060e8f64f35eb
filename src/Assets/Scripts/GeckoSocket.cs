/*
 * Marks a spot where a held GeckoGrab lands; clicking this collider sends the gecko to
 * targetEmpty.
 */
using UnityEngine;

public class GeckoSocket : MonoBehaviour
{
    [Tooltip("Sem přetáhni prázdný objekt (Empty), kam má gekon přesně přistát.")]
    public Transform targetEmpty;
}
