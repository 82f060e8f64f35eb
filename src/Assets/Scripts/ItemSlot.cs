/*
 * Marks a placement point as occupied or free. FlyToPlayer reads hasItem before placing an item
 * here and calls ItemPlaced or ItemRemoved as the item lands or leaves.
 */
using UnityEngine;

public class ItemSlot : MonoBehaviour
{
    [Tooltip("Empty objekt, kam má předmět přesně dopadnout")]
    public Transform targetPoint;
    
    [Tooltip("Název pro kontrolu (např. Antidote)")]
    public string itemName = "Antidote";

    [HideInInspector] public bool hasItem = false;

    public void ItemPlaced()
    {
        hasItem = true;
        Debug.Log("<color=cyan>ÚSPĚCH: " + itemName + " je na svém místě!</color>");
    }

    public void ItemRemoved()
    {
        hasItem = false;
        Debug.Log("<color=orange>VAROVÁNÍ: " + itemName + " byl odebrán!</color>");
    }
}
