/*
 * Keeps a full-screen image hidden until StartWakeUp is called. It then shows the image fully
 * opaque and fades its alpha to zero over fadeDuration, then hides it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SceneTransition : MonoBehaviour
{
    [Header("Nastavení UI")]
    public Image fadeOverlay; 

    [Header("Časování")]
    public float fadeDuration = 2.0f; 

    private void Start()
    {
        if (fadeOverlay != null)
        {
            Color c = fadeOverlay.color;
            c.a = 0f; 
            fadeOverlay.color = c;
            fadeOverlay.gameObject.SetActive(false); 
        }
    }

    public void StartWakeUp()
    {
        if (fadeOverlay != null)
        {
            // Stopping the running fade first makes a repeated call restart from full opacity
            // instead of two fades competing.
            StopAllCoroutines(); 
            StartCoroutine(FadeOutBlue());
        }
    }

    private IEnumerator FadeOutBlue()
    {
        fadeOverlay.gameObject.SetActive(true); 
        
        Color c = fadeOverlay.color;
        c.a = 1f; // Začínáme plnou neprůhledností (tmavě modrá z PNG)
        fadeOverlay.color = c;

        // Jemné vyblednutí obrázku
        float elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            // Example: with fadeDuration 2 and elapsed 1, alpha is 0.5. On the last frame t can
            // exceed 1, but Lerp clamps it, so alpha never goes below 0.
            float t = elapsed / fadeDuration;
            
            // Průhlednost (Alpha) se plynule z 1 ztratí na 0.
            c.a = Mathf.Lerp(1f, 0f, t);
            fadeOverlay.color = c;
            
            yield return null; 
        }

        // The end state is set explicitly so it does not depend on how the final frame's t landed.
        c.a = 0f;
        fadeOverlay.color = c;
        fadeOverlay.gameObject.SetActive(false); 
        
        Debug.Log("Probuzení dokončeno - panel zmizel.");
    }
}
