/*
 * Runs a two-door airlock: buttons open a door only while the other is shut and no cycle is
 * running, and a player entering the trigger with one door open starts a timed cycle that closes
 * that door and later opens the opposite one. isCycling is the lock shared by the buttons, new
 * cycles and the exit auto-close until the cycle ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(AudioSource))]
public class AirlockManager : MonoBehaviour
{
    [Header("Dveře do komory")]
    public AirlockDoor door1; 
    public AirlockDoor door2; 

    [Header("Nastavení Komory")]
    public string playerTag = "Player";
    [Tooltip("Jak dlouho komora čeká (v sekundách), než za tebou zavře dveře")]
    public float entryDelay = 1.5f; 
    [Tooltip("Doba v sekundách, po kterou se vyrovnává tlak (čekání)")]
    public float pressurizeTime = 2f; 

    [Header("Zvuky")]
    [Tooltip("Zvuk syčení vzduchu nebo dekomprese")]
    public AudioClip pressurizeSound;

    private AudioSource audioSource;
    private bool isCycling = false;

    void Start()
    {
        // Najde AudioSource, který je na stejném objektu jako Manager (na obrazovce)
        audioSource = GetComponent<AudioSource>(); 
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 1f;
    }

    // --- Metody pro fyzická tlačítka (Open - Outside) ---
    public void OpenFromOutside_Door1()
    {
        if (!isCycling && !door2.isOpen) door1.OpenDoor();
    }

    public void OpenFromOutside_Door2()
    {
        if (!isCycling && !door1.isOpen) door2.OpenDoor();
    }

    // --- Automatická logika (Cyklus komory) ---
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(playerTag) && !isCycling)
        {
            // If both doors are open, door1 is treated as the entry side.
            if (door1.isOpen) StartCoroutine(AirlockCycle(door1, door2));
            else if (door2.isOpen) StartCoroutine(AirlockCycle(door2, door1));
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(playerTag))
        {
            // Bezpečnostní auto-zavírání
            if (door1.isOpen && !isCycling) door1.CloseDoor();
            if (door2.isOpen && !isCycling) door2.CloseDoor();
        }
    }

    IEnumerator AirlockCycle(AirlockDoor doorToClose, AirlockDoor doorToOpen)
    {
        isCycling = true;

        // With the defaults the opposite door starts opening 1.5 + 1 + 2 = 4.5 seconds after
        // entry, the fixed one-second gap giving the closing door time to swing before the hiss.
        yield return new WaitForSeconds(entryDelay);

        doorToClose.CloseDoor();

        yield return new WaitForSeconds(1f); 

        if (audioSource != null && pressurizeSound != null) 
        {
            audioSource.PlayOneShot(pressurizeSound);
        }

        yield return new WaitForSeconds(pressurizeTime);

        doorToOpen.OpenDoor();

        isCycling = false;
    }
}
