/*
 * Fills one shop slot's UI from a StoreItem and forwards clicks to its StoreManager. Sold items
 * show a red SOLD and a disabled button. Unsold items show the price in CR and get a fresh click
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreSlot : MonoBehaviour
{
    public TextMeshProUGUI nameText;   
    public TextMeshProUGUI priceText;  
    public Image iconImage;            
    
    private StoreItem myItem;
    private StoreManager manager;

    public void Setup(StoreItem item, StoreManager mngr)
    {
        myItem = item;
        manager = mngr;
        nameText.text = item.itemName;
        iconImage.sprite = item.icon;

        if (item.isSold)
        {
            priceText.text = "SOLD"; 
            priceText.color = Color.red; 

            Button btn = GetComponentInChildren<Button>();
            if (btn != null) btn.interactable = false; 
        }
        else
        {
            priceText.text = item.price + " CR";
            priceText.color = Color.white;

            Button btn = GetComponentInChildren<Button>();
            if (btn != null)
            {
                btn.interactable = true;
                // Clearing listeners first keeps repeated Setup calls from registering OnClicked
                // more than once.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(OnClicked); 
            }
        }
    }

    public void OnClicked()
    {
        Debug.Log("Slot kliknut: " + myItem.itemName);
        manager.OnItemClicked(myItem);
    }
}
