/*
 * A placement socket whose mesh and collider start switched off. Each frame they follow
 * BoxGrab.isHoldingBox, so the socket is visible and can be hit only while that flag is true.
 */
using UnityEngine;

public class BoxSocket : MonoBehaviour
{
    public enum SocketType { Machine, Decoration }
    public SocketType allowedType;
    
    [Tooltip("Sem přetáhni ten prázdný objekt (Empty), kam má krabice přesně dopadnout.")]
    public Transform targetEmpty; 

    [Tooltip("Napiš sem A nebo B")]
    public string slotID = ""; 

    private MeshRenderer meshRenderer;
    private Collider col;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        col = GetComponent<Collider>();

        if (meshRenderer != null) meshRenderer.enabled = false;
        if (col != null) col.enabled = false;
    }

    void Update()
    {
        // Comparing before assigning writes the enabled state only when the flag has changed.
        if (meshRenderer != null && meshRenderer.enabled != BoxGrab.isHoldingBox)
        {
            meshRenderer.enabled = BoxGrab.isHoldingBox;
        }
        
        if (col != null && col.enabled != BoxGrab.isHoldingBox)
        {
            col.enabled = BoxGrab.isHoldingBox;
        }
    }
}
