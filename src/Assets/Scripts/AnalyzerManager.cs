/*
 * Drives a three-slider puzzle whose goal is to turn a virus object into an antidote. Every frame,
 * each slider's value is tested against its own inclusive range, and the matching light is set
 * green or red. A separate public call, CheckSynthesis, runs the same three tests and plays a
 * success or error sound. When all three pass, it swaps the VirusData object found under
 * outputSocket for an antidote prefab with the same position and rotation. The isComplete flag is
 * set only after a successful swap, and from then on both the per-frame checks and further
 * synthesis attempts stop.
 */
using UnityEngine;

public class AnalyzerManager : MonoBehaviour
{
    [Header("Tvoje Slidery")]
    public DiagonalSlider slider1;
    public DiagonalSlider slider2;
    public DiagonalSlider slider3;

    [Header("Správné Hodnoty (0.0 - 1.0)")]
    public Vector2 range1 = new Vector2(0.22f, 0.28f);
    public Vector2 range2 = new Vector2(0.77f, 0.82f);
    public Vector2 range3 = new Vector2(0.37f, 0.42f);

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip soundSuccess;
    public AudioClip soundError;

    [Header("Světelné Kontrolky")]
    public Renderer light1;
    public Renderer light2;
    public Renderer light3;
    public Material matRed;
    public Material matGreen;

    [Header("Výstup")]
    public Transform outputSocket;
    public GameObject antidotePrefab;
    public GameObject successEffect;

    /// <summary>
    /// Once true, Update no longer repaints the lights, so they stay in their last state.
    /// </summary>
    private bool isComplete = false;

    void Update()
    {
        // Lights are recomputed every frame so they follow the sliders live, before any synthesis
        // attempt.
        if (isComplete || slider1 == null) return;

        bool check1 = CheckRange(slider1.currentValue, range1);
        bool check2 = CheckRange(slider2.currentValue, range2);
        bool check3 = CheckRange(slider3.currentValue, range3);

        UpdateLight(light1, check1);
        UpdateLight(light2, check2);
        UpdateLight(light3, check3);
    }

    public void CheckSynthesis()
    {
        if (isComplete) return; 

        bool check1 = CheckRange(slider1.currentValue, range1);
        bool check2 = CheckRange(slider2.currentValue, range2);
        bool check3 = CheckRange(slider3.currentValue, range3);

        if (check1 && check2 && check3)
        {
            // The success sound plays before the virus lookup, so it sounds even if the socket
            // turns out to hold no virus.
            PlaySound(soundSuccess);
            AttemptSynthesis();
        }
        else
        {
            PlaySound(soundError);
            Debug.Log("CHYBA: Hodnoty nejsou správně nastavené!");
        }
    }

    private bool CheckRange(float val, Vector2 range)
    {
        // Example with range (0.22, 0.28): 0.22 and 0.28 both return true, while 0.2799 passes and
        // 0.2801 fails.
        return val >= range.x && val <= range.y;
    }

    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }

    private void UpdateLight(Renderer r, bool isOk)
    {
        // If either material is unassigned, the light is left untouched rather than half-updated.
        if (r != null && matRed != null && matGreen != null) 
            r.material = isOk ? matGreen : matRed;
    }

    private void AttemptSynthesis()
    {
        // The search covers outputSocket itself and its active descendants, so the virus may sit
        // at any depth under the socket.
        VirusData virus = outputSocket.GetComponentInChildren<VirusData>();

        if (virus != null)
        {
            // The parent and pose are captured first so the antidote can take the virus's exact
            // place.
            Transform oldParent = virus.transform.parent;
            Vector3 spawnPosition = virus.transform.position;
            Quaternion spawnRotation = virus.transform.rotation;

            Destroy(virus.gameObject);

            GameObject newAntidote = Instantiate(antidotePrefab, spawnPosition, spawnRotation);

            // A virus nested under an intermediate child passes that child on as the antidote's
            // parent; a virus that sat directly in the socket, or had no parent, puts the antidote
            // under outputSocket.
            if (oldParent != null && oldParent != outputSocket) 
            {
                newAntidote.transform.SetParent(oldParent); 
            }
            else 
            {
                newAntidote.transform.SetParent(outputSocket); 
            }

            // Layers are not inherited, so every descendant is set individually to Default.
            SetLayerRecursively(newAntidote, LayerMask.NameToLayer("Default"));

            if (successEffect != null) 
            {
                // The effect is left unparented, in world space, with no rotation.
                Instantiate(successEffect, spawnPosition, Quaternion.identity);
            }
            
            Debug.Log("LÉK VYROBEN!");
            isComplete = true; 
        }
        else
        {
            // The error sound plays only when the socket is empty; a socket holding other objects
            // without VirusData stays silent here.
            if (outputSocket.childCount == 0) 
                PlaySound(soundError);
        }
    }

    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
