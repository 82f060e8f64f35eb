using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : Scene
{
    [Fact]
    public void WalkingMovesTheBodyAndTheMouseTurnsIt()
    {
        var player = Player();
        Host.Press(Key.W);
        Host.Run(1f);
        Host.Release(Key.W);
        Assert.InRange(player.transform.position.z, 4.8f, 5.2f);
        Assert.InRange(player.transform.position.y, -0.01f, 0.01f);

        Host.MoveMouse(new Vector2(450f, 0f));
        Host.Step();
        Assert.InRange(player.transform.eulerAngles.y, 89f, 91f);
    }

    [Fact]
    public void ClickingAButtonPushesIt()
    {
        var player = Player();
        var button = Add<PhysicalButton>("Button", new Vector3(0f, 1.6f, 2f));
        Box(button.gameObject, new Vector3(0.2f, 0.2f, 0.2f));
        int pressed = 0;
        button.onPressed.AddListener(() => pressed++);
        Host.Run(0.5f);
        Host.Click();
        Assert.Equal(1, pressed);
    }
}
