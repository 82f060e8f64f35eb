/*
 * Spins its object every frame around rotationAxis at speed degrees per second, scaled by frame
 * time so the rate does not depend on the frame rate.
 */
using UnityEngine;

public class AutoSpinner : MonoBehaviour
{
    [Header("Nastavení")]
    [Tooltip("Rychlost otáčení (stupně za sekundu). Pro větrák zkuste 500 až 1000.")]
    public float speed = 500f;
    
    [Tooltip("Kolem které osy se to má točit? (Z je obvykle ta modrá šipka dopředu)")]
    public Vector3 rotationAxis = Vector3.forward; // Default je Z

    void Update()
    {
        // Rotace v lokálním prostoru
        transform.Rotate(rotationAxis * speed * Time.deltaTime);
    }
}
