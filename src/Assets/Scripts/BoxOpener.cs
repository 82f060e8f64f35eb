/*
 * Opens a box once the player holds E for openTime seconds while looking at it. OnHoverStart and
 * OnHoverEnd set the looking flag from outside. Update adds up hold time and drives the looping
 * sound, progress circle and crosshair. ResetProgress undoes them when the hold breaks. OpenBox
 * reveals the contents and the pipe matching currentSlotID, then destroys the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxOpener : MonoBehaviour
{
    public GameObject machineInside; 
    public Image progressCircle;
    public GameObject mainCrosshair;

    [Header("Rozbalování")]
    public float openTime = 2f;

    [Header("Systém Trubek")]
    [Tooltip("Sem se automaticky zapíše A nebo B, jakmile hráč krabici položí.")]
    public string currentSlotID = "";

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip openingSound;

    public GameObject pipeA;
    public GameObject pipeB;

    private float timer = 0f;
    private bool isPlayerLooking = false;
    private bool isOpened = false; 

    void Start()
    {
        // Both pipes start hidden so that only the one matching the slot appears when the box
        // opens.
        if (pipeA != null) pipeA.SetActive(false);
        if (pipeB != null) pipeB.SetActive(false);
    }

    void Update()
    {
        if (isOpened) return;

        if (isPlayerLooking && Input.GetKey(KeyCode.E))
        {
            timer += Time.deltaTime;

            // Checking isPlaying keeps the looping clip from restarting on every frame while E is
            // held.
            if (audioSource != null && openingSound != null && !audioSource.isPlaying)
            {
                audioSource.clip = openingSound;
                audioSource.loop = true;
                audioSource.Play();
            }
            
            if (progressCircle != null) 
            {
                progressCircle.gameObject.SetActive(true);
                // The fill runs from 0 to 1; with openTime 2, holding for 0.5 s gives 0.25.
                progressCircle.fillAmount = timer / openTime;
            }

            if (mainCrosshair != null)
            {
                mainCrosshair.SetActive(false);
            }

            if (timer >= openTime)
            {
                OpenBox();
            }
        }
        else
        {
            ResetProgress();
        }
    }

    void ResetProgress()
    {
        // The timer > 0 guard makes this do nothing on idle frames, so the audio, circle and
        // crosshair are touched only once when a hold is broken.
        if (timer > 0)
        {
            timer = 0;
            
            if (audioSource != null) audioSource.Stop();

            if (progressCircle != null) 
            {
                progressCircle.fillAmount = 0;
                progressCircle.gameObject.SetActive(false);
            }

            if (mainCrosshair != null) mainCrosshair.SetActive(true);
        }
    }

    void OpenBox()
    {
        isOpened = true;
        
        if (audioSource != null) audioSource.Stop(); 
        if (mainCrosshair != null) mainCrosshair.SetActive(true);
        if (progressCircle != null) progressCircle.gameObject.SetActive(false);

        if (machineInside != null)
        {
            machineInside.SetActive(true);
            // Detaching keeps the machine alive when Destroy below removes the box and its
            // children.
            machineInside.transform.SetParent(null); 
        }

        // Zobrazení trubky na základě registrace z BoxGrab.cs
        if (currentSlotID == "A")
        {
            if (pipeA != null) pipeA.SetActive(true);
            Debug.Log("<color=green>Rozbaleno na místě A! Ukazuji trubku A.</color>");
        }
        else if (currentSlotID == "B")
        {
            if (pipeB != null) pipeB.SetActive(true);
            Debug.Log("<color=green>Rozbaleno na místě B! Ukazuji trubku B.</color>");
        }

        Destroy(this.gameObject); 
    }

    public void OnHoverStart() { isPlayerLooking = true; }
    public void OnHoverEnd() { isPlayerLooking = false; }
}
