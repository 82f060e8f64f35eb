/*
 * When PlayPuzzleCompleteMessage is called, plays one radio clip and shows its subtitle through
 * SubtitleManager for the clip's length. RequireComponent guarantees the AudioSource that Start
 * falls back to.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RadioCommunicator : MonoBehaviour
{
    [Header("Komponenty")]
    public AudioSource radioAudio;

    [Header("Audio a Text")]
    public AudioClip messageClip; 
    [TextArea] 
    public string messageSubtitle; 

    void Start()
    {
        if (radioAudio == null)
            radioAudio = GetComponent<AudioSource>();
    }

    public void PlayPuzzleCompleteMessage()
    {
        if (messageClip != null)
        {
            // PlayOneShot lets the message overlap any other sound already playing on the same
            // source.
            radioAudio.PlayOneShot(messageClip);
            
            if (SubtitleManager.Instance != null)
            {
                SubtitleManager.Instance.ShowSubtitle(messageSubtitle, messageClip.length);
            }
        }
        else
        {
            Debug.LogWarning("Na rádiu chybí zvuková nahrávka!");
        }
    }
}
