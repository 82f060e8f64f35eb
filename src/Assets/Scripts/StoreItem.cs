/*
 * A store entry asset holding display data, price and category flags. OnEnable clears isSold
 * whenever the asset loads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Store/Item")]
public class StoreItem : ScriptableObject
{
    public string sceneObjectName; 
    public string itemName;      
    public int price;            
    public Sprite icon;          
    public bool isUpgrade;
    public bool isDecoration;    
    public bool isMachine;
    
    public bool isSold = false;

    void OnEnable()
    {
        isSold = false;
    }
}
