/*
 * Calls the printer for its next page when a collider enters this trigger and that collider's
 * name, or its direct parent's name, contains targetObjectName; with triggerOnce set, it fires
 * only once.
 */
using UnityEngine;
using System.Linq;

public class AntidoteTrigger : MonoBehaviour
{
    [Header("Propojení")]
    public PrinterManager printer;

    [Header("Nastavení")]
    [Tooltip("Přesný název objektu v Hierarchy (např. 'Antidote_Container' nebo 'GreenVial')")]
    public string targetObjectName = "Antidote";
    [Tooltip("Spustit jen jednou?")]
    public bool triggerOnce = true;

    private bool hasTriggered = false;

    private void OnTriggerEnter(Collider other)
    {
        // hasTriggered is set only after a print actually happens, so a match with no printer
        // assigned leaves the trigger armed.
        if (triggerOnce && hasTriggered) return;

        // Kontrola, zda název objektu (nebo jeho rodiče) obsahuje hledaný text
        bool isTargetName = other.name.Contains(targetObjectName);
        bool isParentTargetName = other.transform.parent != null && other.transform.parent.name.Contains(targetObjectName);

        if (isTargetName || isParentTargetName)
        {
            Debug.Log("🧪 Antidote nalezen podle jména! Spouštím tisk...");
            
            if (printer != null)
            {
                printer.PrintNextPage();
                hasTriggered = true;
            }
        }
    }
}
