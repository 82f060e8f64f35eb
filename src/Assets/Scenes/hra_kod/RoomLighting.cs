/*
 * Turns a set of light objects on while a collider tagged Player is inside this trigger and off
 * when it leaves, optionally starting with them off.
 */
using UnityEngine;

public class RoomLighting : MonoBehaviour
{
    [Header("Světla v místnosti")]
    public GameObject[] roomLights; 

    [Header("Nastavení")]
    public bool turnOffOnStart = true; 

    void Start()
    {
        if (turnOffOnStart)
        {
            ToggleLights(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            ToggleLights(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            ToggleLights(false);
        }
    }

    void ToggleLights(bool state)
    {
        foreach (GameObject light in roomLights)
        {
            // Null slots in the array are skipped instead of throwing.
            if (light != null)
            {
                light.SetActive(state);
            }
        }
    }
}
