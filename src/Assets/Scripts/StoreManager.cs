/*
 * Runs a shop screen that lists the StoreItem entries of one category as slot prefabs and lets the
 * player select one. On purchase it moves an existing scene object, found by name, to the next
 * delivery point and deducts the price. Selection lives in selectedItem and is cleared whenever
 * the list is rebuilt, so only a slot click can enable the buy button again. deliveryIndex only
 * grows, so at most deliveryPoints.Length purchases can succeed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class StoreManager : MonoBehaviour
{
    [Header("Data a Ekonomika")]
    public int currentBalance = 2300;

    [Header("Logistika strojů")]
    public Transform[] deliveryPoints;
    private int deliveryIndex = 0;

    [Header("UI Reference")]
    public TextMeshProUGUI balanceText;
    public Transform contentGrid;
    public GameObject slotPrefab;
    public Button buyButton; 
    
    public List<StoreItem> allItems; 

    private StoreItem selectedItem; 

    void Start()
    {
        // Sold flags are cleared at start, so every item is offered again when the scene loads.
        foreach (var item in allItems) { item.isSold = false; }

        UpdateUI();
        ShowCategory("Machine"); 
        
        if (buyButton != null) 
        {
            buyButton.onClick.AddListener(BuySelected);
            buyButton.interactable = false; 
        }
    }

    public void UpdateUI()
    {
        if (balanceText != null) balanceText.text = currentBalance + " CR";
    }

    public void ShowCategory(string category)
    {
        // Očistíme to od případného "s" na konci promluvně a převedeme na malá písmena,
        // aby to sedělo s tvými boolean booleany v ScriptableObjectech (kde máš isMachine, isDecoration, isUpgrade)
        string cleanCategory = category.ToLower();
        // Trims one trailing s, so "Machines" and "Machine" both become "machine". The item flags
        // below are tested against this trimmed value.
        if (cleanCategory.EndsWith("s")) 
        {
            cleanCategory = cleanCategory.Substring(0, cleanCategory.Length - 1);
        }

        Debug.Log("Zobrazuji kategorii: " + cleanCategory);

        // Falls back to contentGrid when neither named container is found; upgrades always use
        // contentGrid.
        Transform targetContent = contentGrid;
        // Najdeme správný cíl podle vyčištěného textu
        if (cleanCategory == "decoration") 
        {
            GameObject decContent = GameObject.Find("Content_Dec") ?? GameObject.Find("Content_Decorations");
            if (decContent != null) targetContent = decContent.transform;
        }
        else if (cleanCategory == "machine") 
        {
            GameObject macContent = GameObject.Find("Content_Mac") ?? GameObject.Find("Content_Machines");
            if (macContent != null) targetContent = macContent.transform;
        }

        foreach (Transform child in targetContent)
        {
            Destroy(child.gameObject);
        }

        selectedItem = null; 
        if (buyButton != null) buyButton.interactable = false; 

        int count = 0;
        foreach (StoreItem item in allItems)
        {
            bool shouldShow = false;

            if (cleanCategory == "machine" && item.isMachine) shouldShow = true;
            else if (cleanCategory == "decoration" && item.isDecoration) shouldShow = true;
            else if (cleanCategory == "upgrade" && item.isUpgrade) shouldShow = true;

            if (shouldShow)
            {
                GameObject slotObj = Instantiate(slotPrefab, targetContent);
                
                slotObj.transform.localScale = new Vector3(0.15f, 0.151f, 0.151f);
                slotObj.transform.localPosition = Vector3.zero;

                StoreSlot slotScript = slotObj.GetComponent<StoreSlot>();
                if (slotScript != null)
                {
                    slotScript.Setup(item, this);
                }

                Button btn = slotObj.GetComponentInChildren<Button>();
                if (btn != null) 
                {
                    btn.onClick.RemoveAllListeners(); 
                    // Listeners from the prefab are removed first. The foreach variable is a fresh
                    // variable on each iteration in C#, so each button's lambda keeps its own
                    // item.
                    btn.onClick.AddListener(() => OnItemClicked(item)); 
                }

                count++;
            }
        }
        Debug.Log("Kategorie " + cleanCategory + " hotova. Počet zobrazených položek: " + count);
    }

    public void OnItemClicked(StoreItem item)
    {
        selectedItem = item;
        if (buyButton != null) 
        {
            // The button is enabled only if the item is affordable and unsold. For example, a
            // balance of 2300 and a price of 2500 leave it disabled.
            buyButton.interactable = (currentBalance >= item.price && !item.isSold);
        }
    }

    public void BuySelected()
    {
        if (selectedItem != null && currentBalance >= selectedItem.price) 
        {
            GameObject sceneObj = GameObject.Find(selectedItem.sceneObjectName);
            // If the object is missing or every delivery point is used, nothing is charged and the
            // item stays unsold.
            if (sceneObj != null && deliveryIndex < deliveryPoints.Length)
            {
                sceneObj.transform.position = deliveryPoints[deliveryIndex].position;
                sceneObj.transform.rotation = deliveryPoints[deliveryIndex].rotation;

                // Each delivery point is used once, in array order.
                deliveryIndex++; 
                
                currentBalance -= selectedItem.price;
                selectedItem.isSold = true; 

                UpdateUI();
                
                // isMachine takes priority over isDecoration, and an item with neither flag is
                // refreshed under Upgrade.
                string categoryToRefresh = selectedItem.isMachine ? "Machine" : (selectedItem.isDecoration ? "Decoration" : "Upgrade");
                ShowCategory(categoryToRefresh);
            }
            else 
                Debug.LogError("Chyba: Objekt " + selectedItem.sceneObjectName + " nenalezen nebo chybí deliveryPoints!");
            
            selectedItem = null;
            buyButton.interactable = false; 
        }
    }
}
