/*
 * Handles a click on a pickable object. It passes the object's name, icons and GameObject to
 * InventoryManager, sets the hand pose from targetHandPoseID, then raises onItemPickedUp. Nothing
 * happens when there is no InventoryManager or it already holds something.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class PickableItem : MonoBehaviour
{
    [Header("Základní informace")]
    public string itemName = "Krabice";
    
    [Header("Události při sebrání")]
    public UnityEvent onItemPickedUp; 
    
    [Header("Nastavení Ruky")]
    [Tooltip("0 = Schováno, 1 = Gekon, 2 = Nůžky")]
    public int targetHandPoseID = 0; 

    // Hlavní obrázek pro jakýkoliv objekt v tomto slotu (Nůžky, List, Krabice)
    public Sprite itemIcon;

    // Nápovědní ikonka (co se ukáže, když je tahle věc v tlamě gekona)
    public Sprite friendHintIcon;

    [Header("Co k tomu můžu vzít do druhé ruky?")]
    public List<PickableItem> allowedFriends;

    public void InteractAndPickUp()
    {
        // Logs the call stack on every attempt, including attempts rejected below, to show which
        // code triggered the pickup.
        Debug.Log("<color=yellow><b>[CHYŤ DUCHA]</b></color> Někdo mě právě zvednul! Tady je stopa:\n" + StackTraceUtility.ExtractStackTrace());

        if (InventoryManager.instance == null) 
        {
            return;
        }

        if (InventoryManager.instance.IsHoldingAnything()) 
        {
            return; 
        }

        InventoryManager.instance.PickUpMainItem(itemName, itemIcon, friendHintIcon, this.gameObject);

        if (HandManager.Instance != null)
        {
            HandManager.Instance.SetPose(targetHandPoseID);
        }

        // Listeners run only after the inventory and the hand pose have been updated.
        if (onItemPickedUp != null)
        {
            onItemPickedUp.Invoke();
        }
    }
}
