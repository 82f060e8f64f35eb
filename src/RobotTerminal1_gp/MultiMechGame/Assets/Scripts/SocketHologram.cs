/*
 * Fades a socket hologram in and out by easing a shader float toward a target that Highlight and
 * Unhighlight set.
 */
using UnityEngine;

public class SocketHologram : MonoBehaviour
{
    [Header("Nastavení")]
    [Range(0, 2)] public float activeOpacity = 2f; 
    public float fadeSpeed = 10f;

    private Renderer rend;
    private Material mat;
    private float targetAlpha;
    private float currentAlpha;
    
    // Název parametru průhlednosti v shaderu
    private string propertyName = "_HologramAlpha"; 

    void Start()
    {
        rend = GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material instance, so the fade leaves
        // other objects that share the material unchanged.
        mat = rend.material;
        SetAlpha(0f); // Na začátku je zásuvka neviditelná
    }

    void Update()
    {
        // Each frame closes a share of the gap, about 1/6 at 60 fps with fadeSpeed 10, and stops
        // within 0.01 of the target.
        if (Mathf.Abs(currentAlpha - targetAlpha) > 0.01f)
        {
            currentAlpha = Mathf.Lerp(currentAlpha, targetAlpha, Time.deltaTime * fadeSpeed);
            SetAlpha(currentAlpha);
        }
    }

    public void Highlight()
    {
        targetAlpha = activeOpacity;
    }

    public void Unhighlight()
    {
        targetAlpha = 0f;
    }

    private void SetAlpha(float value)
    {
        mat.SetFloat(propertyName, value);
    }
}
