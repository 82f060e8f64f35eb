using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Scene
{
    [Fact]
    public void TitleMenuFadesOutAndLoadsTheScene()
    {
        var menu = Make("Menu"); menu.SetActive(false);
        var manager = menu.AddComponent<RebloomSceneManager>();
        manager.confirmationPanel = Make("Confirm");
        manager.quitConfirmationPanel = Make("Quit");
        manager.faderPanelGroup = Add<CanvasGroup>("Fader");
        manager.mainMixer = new AudioMixer();
        menu.SetActive(true);
        AudioListener.volume = 0.3f;
        Host.Step();

        Assert.Equal(1f, AudioListener.volume);
        Assert.True(manager.mainMixer.GetFloat("MusicVolume", out float music) && music == 0f);
        Assert.False(manager.confirmationPanel.activeSelf);
        Assert.Equal(0f, manager.faderPanelGroup.alpha);

        manager.OpenConfirmationWindow();
        Assert.True(manager.confirmationPanel.activeSelf);
        manager.ConfirmAndStartGame("Sector");
        Assert.False(manager.confirmationPanel.GetComponent<CanvasGroup>().interactable);
        Host.Run(manager.fadeDuration);
        Assert.Equal(1f, manager.faderPanelGroup.alpha);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Host.Run(0.6f);
        Assert.Equal("Sector", SceneManager.GetActiveScene().name);
        Assert.True(manager == null);

        manager = Make("Menu2").AddComponent<RebloomSceneManager>();
        manager.quitConfirmationPanel = Make("Quit");
        manager.OpenQuitWindow();
        manager.ConfirmQuit();
        Assert.True(Host.QuitRequested);
    }
}
