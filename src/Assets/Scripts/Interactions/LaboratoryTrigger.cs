using UnityEngine;
using UnityEngine.Events;

public class LaboratoryTrigger : MonoBehaviour
{
    [Header("Stav pasti")]
    [Tooltip("Je past nabitá a čeká na hráče?")]
    public bool isArmed = false;

    [Header("Akce při vstupu")]
    [Tooltip("Co se má stát, když sem hráč vejde? (Zde napojíš původní kapsli)")]
    public UnityEvent onPlayerEntered;

    // Nabije past, aby čekala na hráče
    public void ArmTrigger()
    {
        isArmed = true;
        Debug.Log("Past v laboratoři je NABITÁ a čeká na hráče!");
    }

    private void OnTriggerEnter(Collider other)
    {
        // Reaguje jen tehdy, pokud je past nabitá a vstoupil hráč
        if (!isArmed) return;

        if (other.CompareTag("Player"))
        {
            Debug.Log("Hráč vstoupil do laboratoře! Spouštím akci!");
            
            // Spustí vše, co napojíš v Inspectoru
            onPlayerEntered?.Invoke();
            
            // Past zneškodní poté, co zaklapne, aby na hráče neskákala znova
            isArmed = false; 
        }
    }
}
