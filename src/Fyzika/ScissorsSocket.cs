/*
 * Only marks the exact spot where scissors should sit.
 */
using UnityEngine;

public class ScissorsSocket : MonoBehaviour
{
    [Tooltip("Prázdný objekt, kam mají nůžky přesně dosednout")]
    public Transform targetEmpty;
}
