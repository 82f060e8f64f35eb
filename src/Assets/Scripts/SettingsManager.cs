/*
 * Handles an options menu with two tabs. Each tab button shows one panel, hides the other and
 * recolours the tab images. Start opens the video tab, syncs the fullscreen toggle, and fills the
 * resolution dropdown from the display's supported resolutions, preselecting the one that matches
 * the current screen size. Volumes are shown on the sliders at 20 times their 0 to 1 value, and
 * the setters divide by 20 again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro; 
using System.Collections.Generic;

public class SettingsManager : MonoBehaviour
{
    [Header("Panely záložek")]
    public GameObject audioPanel; 
    public GameObject videoPanel; 
    
    [Header("Vizuál tlačítek záložek")]
    public Image audioTabButton; 
    public Image videoTabButton; 
    public Color activeColor = Color.white; 
    public Color inactiveColor = Color.gray; 

    [Header("Audio (Slidery)")]
    public Slider masterSlider;
    public Slider musicSlider;
    public AudioSource musicSource; 

    [Header("Video (UI prvky)")]
    public TMP_Dropdown resolutionDropdown; 
    public Toggle fullscreenToggle;

    /// <summary>
    /// Cached in Start so a dropdown index maps back to the same entry in SetResolution; the option
    /// list is built in this order.
    /// </summary>
    private Resolution[] resolutions;

    private void Start()
    {
        ShowVideoTab(); 

        if (fullscreenToggle != null)
        {
            fullscreenToggle.isOn = Screen.fullScreen;
        }

        if (resolutionDropdown != null)
        {
            resolutions = Screen.resolutions;
            resolutionDropdown.ClearOptions();

            List<string> options = new List<string>();
            // Stays 0, the first option, if no entry matches the current size.
            int currentResIndex = 0;

            for (int i = 0; i < resolutions.Length; i++)
            {
                string option = resolutions[i].width + " x " + resolutions[i].height;
                options.Add(option);

                // Only width and height are compared. Entries that differ only in refresh rate
                // appear as identical labels, and the last matching one is selected.
                if (resolutions[i].width == Screen.currentResolution.width && 
                    resolutions[i].height == Screen.currentResolution.height)
                {
                    currentResIndex = i;
                }
            }

            resolutionDropdown.AddOptions(options);
            resolutionDropdown.value = currentResIndex;
            resolutionDropdown.RefreshShownValue();
        }

        if (masterSlider != null) 
        {
            // Example: a volume of 0.5 gives a slider value of 10.
            masterSlider.value = AudioListener.volume * 20f; 
        }

        if (musicSlider != null && musicSource != null) 
        {
            musicSlider.value = musicSource.volume * 20f;
        }
    }

    public void ShowAudioTab()
    {
        if (audioPanel != null) audioPanel.SetActive(true);
        if (videoPanel != null) videoPanel.SetActive(false);

        if (audioTabButton != null) audioTabButton.color = activeColor;
        if (videoTabButton != null) videoTabButton.color = inactiveColor;
    }

    public void ShowVideoTab()
    {
        if (audioPanel != null) audioPanel.SetActive(false);
        if (videoPanel != null) videoPanel.SetActive(true);

        if (audioTabButton != null) audioTabButton.color = inactiveColor;
        if (videoTabButton != null) videoTabButton.color = activeColor;
    }

    public void SetMasterVolume(float value)
    {
        // The inverse of the mapping in Start: a slider value of 20 gives full volume 1.0, and 10
        // gives 0.5.
        AudioListener.volume = value / 20f; 
    }

    public void SetMusicVolume(float value)
    {
        if (musicSource != null) musicSource.volume = value / 20f;
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        // Keeps whatever fullscreen state is current instead of forcing one.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
    
    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;

        if (isFullscreen)
        {
            // Přepne na celoobrazovkové okno
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow; 
        }
        else
        {
            // Přepne do Okenního módu, KTERÝ DRŽÍ TVÉ ZVOLENÉ ROZLIŠENÍ
        Screen.fullScreenMode = FullScreenMode.Windowed; 
        }
    }
}
