/*
 * Holds Inspector settings for one viewing spot (camera target, object to rotate, linked buttons
 * and computer, rotation limits) and declares no methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OfficeView : MonoBehaviour
{
    /// <summary>
    /// Static, so a single flag is shared by every OfficeView instance rather than kept per view.
    /// </summary>
    public static bool IsActive = false;

    [Header("Nastavení pohledu")]
    public InteractionType interactionType;
    public Transform cameraTargetPosition; 
    public Transform objectToRotate;       

    [Header("Tlačítka k ovládání")]
    [Tooltip("Sem přetáhněte všechna fyzická tlačítka, která mají fungovat klávesnicí, když jste v tomto bodě.")]
    public PhysicalButton[] linkedButtons;
    
    [Header("Propojení s PC")]
    public ComputerInterface linkedComputer;

    [Header("Pozice kamery")]
    public Transform viewPoint;

    [Header("Limity otáčení")]
    [Tooltip("Jak moc se můžu otočit doleva (např. 60)")]
    public float leftLimit = 60f;    
    
    [Header("DŮLEŽITÉ: Pravá strana")]
    [Tooltip("Jak moc se můžu otočit doprava (např. 150)")]
    public float rightLimit = 150f;  
    
    [Tooltip("Jak moc můžu kývat nahoru/dolů")]
    public float verticalLimit = 40f; 
}
