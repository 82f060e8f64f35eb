/*
 * Plays the menu's hover and click sounds, and exposes itself through a static field so other
 * scripts can reach it.
 */
using UnityEngine;

public class MenuAudioManager : MonoBehaviour
{
    public AudioSource source;
    public AudioClip hoverSound;
    public AudioClip clickSound;

    /// <summary>
    /// Every Awake overwrites this field, so with several instances the last one to wake is the one
    /// referenced.
    /// </summary>
    public static MenuAudioManager instance;

    void Awake()
    {
        instance = this;
        // Pokud není AudioSource přiřazen, vezme si ho z tohoto objektu
        if (source == null) source = GetComponent<AudioSource>();
    }

    public void PlayHover()
    {
        if (hoverSound) source.PlayOneShot(hoverSound);
    }

    public void PlayClick()
    {
        if (clickSound) source.PlayOneShot(clickSound);
    }
}
