/*
 * Stores the slot ID passed to SetLocation in a public, Inspector-hidden field and logs it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeliveryBox : MonoBehaviour
{
    [HideInInspector]
    public string currentSlotID; 

    
    public void SetLocation(string id)
    {
        currentSlotID = id;
        
        
        Debug.Log("Krabice zaregistrovala místo: " + id);
    }
}
