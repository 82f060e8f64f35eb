/*
 * Exercises capsule dragging and snapping, tube ejection, the top holder's catch and drop, and the
 * launch-to-trap event chain. Objects are built through the Scene helpers and driven by simulated
 * mouse, key and time steps from Host. Capsule and Tube build the shared fixtures, and Logs
 * captures what a call writes to the Unity log so that refusals can be asserted by message. Each
 * test follows the same order: place objects, let a step settle them, then press input, run time,
 * and check positions, kinematic flags and event counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class TubeTests : Scene
{
    // The sector is reached from the menu, so a capsule starts after its one-second eject lock.
    static DraggableItem Capsule(Vector3 position)
    {
        // The wait only runs while Time.time is still below one second, so later calls skip it.
        if (Time.time < 1f) Host.Run(1f);
        var capsule = Add<DraggableItem>("Capsule", position);
        Box(capsule.gameObject, new Vector3(0.2f, 0.4f, 0.2f));
        return capsule;
    }

    static List<string> Logs(Action action)
    {
        var logs = new List<string>();
        // Only the message text is kept; the stack trace and log type are dropped, so assertions
        // match on text alone.
        Application.LogCallback log = (text, trace, type) => logs.Add(text);
        Application.logMessageReceived += log;
        // The finally removes the handler even when the action throws, so the list does not go on
        // collecting later log lines.
        try { action(); } finally { Application.logMessageReceived -= log; }
        return logs;
    }

    [Fact]
    public void RightDragCarriesTheCapsuleIntoTheHolder()
    {
        Player();
        var holder = Make("Holder", new Vector3(0.5f, 1.6f, 2.5f)); holder.tag = "Holder";
        var capsule = Capsule(new Vector3(0f, 1.6f, 2f));
        capsule.GetComponent<Rigidbody>().useGravity = false; // on the table
        var lid = capsule.lidScript = Add<CapsuleLid>("Lid", new Vector3(0f, 0.2f, 0f), capsule.transform);
        Host.Step();
        Assert.False(capsule.isSnapped); // the holder is beyond snapDistance
        // After one second the lid stands at about 120 degrees, which gives the later drag
        // something to close.
        lid.ToggleLid(); Host.Run(1f);
        Assert.InRange(Quaternion.Angle(Quaternion.identity, lid.transform.localRotation), 119f, 121f);

        Host.SetMousePosition(new Vector2(960f, 540f));
        Host.PressMouse(1); Host.Step();
        // No holder is in reach, so the release must not snap and gravity takes over; after a
        // snap's length the capsule is below 1.5.
        Host.ReleaseMouse(1); Host.Run(capsule.snapDuration);
        Assert.False(capsule.isSnapped || capsule.transform.position == holder.transform.position);
        Assert.True(capsule.transform.position.y < 1.5f); // no holder near: it falls
        capsule.transform.position = new Vector3(0f, 1.6f, 2f); // picked up and put back on the table
        // Clearing the velocity stops the speed from the fall carrying into the next drag.
        capsule.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        Host.PressMouse(1); Host.Step();
        Assert.True(capsule.isDragging);
        // Moving the cursor 200 pixels right carries the capsule toward the holder at x 0.5. After
        // half a second it is within 0.2 of it, past z 2.05, and the drag has shut the lid to
        // under 10 degrees.
        Host.SetMousePosition(new Vector2(1160f, 540f));
        Host.Run(0.5f);
        Assert.True(Quaternion.Angle(Quaternion.identity, lid.transform.localRotation) < 10f);
        Assert.InRange(capsule.transform.position.x, 0.3f, 0.5f);
        Assert.True(capsule.transform.position.z > 2.05f);

        Host.ReleaseMouse(1); Host.Step();
        // The start and the holder are both at height 1.6, yet halfway through the snap the
        // capsule is above 1.63, so the snap follows a raised path.
        Host.Run(capsule.snapDuration / 2f);
        Assert.True(capsule.transform.position.y > 1.63f);
        Host.Run(capsule.snapDuration);
        // Exact equality holds because a finished snap places the capsule on the holder's
        // position, not merely near it.
        Assert.True(capsule.transform.position == holder.transform.position);
        Assert.True(capsule.GetComponent<Rigidbody>().isKinematic);

        // Grabbed again while the snap is still in flight: the snap stops and the drag goes on.
        capsule.StartDrag(); Host.PressMouse(1); Host.Step();
        Host.ReleaseMouse(1); Host.Run(capsule.snapDuration / 2f);
        capsule.StartDrag();
        // A completed snap would leave the body kinematic, so a non-kinematic drag after a full
        // snapDuration shows that the interrupted snap never finished.
        Host.Run(capsule.snapDuration);
        Assert.True(capsule.isDragging && !capsule.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ACapsuleDraggedIntoTheTopHolderLeavesThePlayersHand()
    {
        Player();
        var top = Add<TopTubeHolder>("TopHolder", new Vector3(0f, 2f, 2f));
        var box = top.GetComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(0.3f, 0.3f, 0.3f);
        var capsule = Capsule(new Vector3(0f, 1.6f, 2f));
        Host.SetMousePosition(new Vector2(960f, 540f));
        Host.PressMouse(1); Host.Step();
        // In Input System screen coordinates y grows upward, so this raises the capsule into the
        // top holder's trigger. The holder then ends the drag and copies its own rotation onto the
        // capsule.
        Host.SetMousePosition(new Vector2(960f, 740f));
        Host.Run(0.5f);
        Assert.False(capsule.isDragging);
        Assert.True(capsule.transform.rotation == top.transform.rotation);
    }

    // The tube (its capsule holder inside) with its door in front of the player, and the top holder above.
    static (PneumaticTube tube, TubeDoor door, TopTubeHolder top) Tube()
    {
        var tube = Add<PneumaticTube>("Tube", new Vector3(0f, 1f, 3f));
        var box = tube.GetComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(0.5f, 1f, 0.5f);
        // This tagged holder sits at the tube's own position, so a capsule placed at the tube
        // counts as loaded.
        Make("Holder", tube.transform.position).tag = "Holder";
        // At z 2.6 the door stands in front of the tube at z 3.
        tube.doorScript = Add<TubeDoor>("TubeDoor", new Vector3(0f, 1.6f, 2.6f));
        Box(tube.doorScript.gameObject, new Vector3(0.5f, 0.5f, 0.05f));
        var top = Add<TopTubeHolder>("TopHolder", new Vector3(0f, 2f, 3f));
        box = top.GetComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(0.3f, 0.3f, 0.3f);
        return (tube, tube.doorScript, top);
    }

    [Fact]
    public void FetchShootsTheCapsuleToTheTopHolderAndCDropsIt()
    {
        var (tube, _, top) = Tube();
        var capsule = Capsule(tube.transform.position);
        var rb = capsule.GetComponent<Rigidbody>();
        Host.Step();
        // The eject follows one settling step, so the tube has registered the capsule in its
        // trigger.
        tube.TryEjectCapsule();
        // Within 0.6 s the capsule arrives exactly at the top holder, which holds it kinematic.
        Host.Run(0.6f);
        Assert.True(capsule.transform.position == top.transform.position);
        Assert.True(rb.isKinematic);

        // Pressing C lets go, and 0.2 s later the capsule is below 1.9 and moving downward.
        Host.Tap(Key.C);
        Host.Run(0.2f);
        Assert.True(capsule.transform.position.y < 1.9f);
        Assert.True(rb.linearVelocity.y < 0f);
    }

    [Fact]
    public void TheTubeRefusesWhenEmptyOrOpen()
    {
        Player();
        var (tube, door, _) = Tube();
        Host.Step();
        // No capsule is placed yet, so the eject call only logs, and the exact message is
        // expected.
        Assert.Contains("Tuba je prázdná.", Logs(tube.TryEjectCapsule));

        var capsule = Capsule(tube.transform.position);
        // The click opens the door, and with the door open the eject is refused by a log that
        // starts with the given prefix.
        Host.Run(0.3f); Host.Click();
        Assert.True(door.IsOpen);
        Assert.Contains(Logs(tube.TryEjectCapsule), l => l.StartsWith("Nelze vystřelit"));
        Host.Run(0.3f);
        // A refused eject leaves the capsule exactly where it was and at rest.
        Assert.True(capsule.transform.position == tube.transform.position);
        Assert.True(capsule.GetComponent<Rigidbody>().linearVelocity == Vector3.zero);
    }

    [Fact]
    public void TheTopHolderWaitsItsCooldown()
    {
        var (_, _, top) = Tube();
        var capsule = Capsule(new Vector3(0f, 10f, 0f));
        var rb = capsule.GetComponent<Rigidbody>();
        // Pass 0 is caught and dropped with C. Pass 1 comes at once and is not caught, because the
        // cooldown is still running. Pass 2 waits catchCooldown first and is caught again.
        for (int i = 0; i < 3; i++)
        {
            if (i == 2) Host.Run(top.catchCooldown);
            // Each pass moves the capsule far away and then into the trigger, one step each, so
            // every pass counts as a fresh entry.
            capsule.transform.position = new Vector3(0f, 10f, 0f); Host.Step();
            capsule.transform.position = top.transform.position; Host.Step();
            Assert.Equal(i != 1, rb.isKinematic);
            Host.Tap(Key.C);
        }
    }

    [Fact]
    public void LaunchArmsTheTrapAndThePlayerDropsTheCapsule()
    {
        var player = Player();
        var launch = Add<LaunchableCapsule>("LaunchCapsule", new Vector3(5f, 1f, 0f));
        var leaf = Make("Leaf", new Vector3(5f, 1.5f, 0f)).transform;
        launch.virusListItem = leaf;
        var trap = Add<LaboratoryTrigger>("LabTrigger", new Vector3(0f, 1f, 5f));
        Box(trap.gameObject, new Vector3(2f, 2f, 2f), true);
        var go = Make("Capsule"); go.SetActive(false);
        var drop = go.AddComponent<CapsuleController>();
        var rb = go.AddComponent<Rigidbody>();
        drop.upPosition = Make("Up", new Vector3(-5f, 4f, 0f)).transform; drop.downPosition = Make("Down", new Vector3(-5f, 1f, 0f)).transform;
        drop.capsuleAudio = go.AddComponent<AudioSource>(); drop.moveSound = Clip();
        go.SetActive(true);
        // The chain: the launch object's destruction arms the trap, and the player entering the
        // armed trap starts the drop.
        launch.onCapsuleDestroyed.AddListener(trap.ArmTrigger);
        trap.onPlayerEntered.AddListener(drop.DropCapsule);

        launch.Launch(); Host.Step();
        // On launch the leaf is reparented to the launch object, so it rises with it.
        Assert.Same(launch.transform, leaf.parent);
        Host.Run(0.1f);
        Assert.True(leaf.position.y > 1.6f);
        Host.Run(1f / launch.moveSpeed);
        Assert.True(launch == null);
        Assert.True(trap.isArmed);

        // This puts the player inside the 2-unit trap box at (0, 1, 5).
        player.transform.position = new Vector3(0f, 0f, 5f);
        Host.Step();
        Assert.False(trap.isArmed);
        Host.Run(drop.startDelay);
        Assert.True(go.transform.position == drop.upPosition.position);
        Host.Step();
        Assert.True(drop.capsuleAudio.isPlaying);
        Assert.Same(drop.moveSound, drop.capsuleAudio.clip);
        Assert.True(rb.isKinematic);
        // From the up point at y 4 to the down point at y 1 is 3 units, so 3 / moveSpeed plus a
        // small margin lets the drop finish. At that point the body is no longer kinematic and the
        // sound has stopped.
        Host.Run(3f / drop.moveSpeed + 0.04f);
        Assert.InRange(go.transform.position.y, 0.95f, 1.001f);
        Assert.False(rb.isKinematic);
        Assert.False(drop.capsuleAudio.isPlaying);
    }

    [Fact]
    public void FarLeafIsRefusedAndTheTrapFiresOnceWhenArmed()
    {
        var player = Player();
        var launch = Add<LaunchableCapsule>("LaunchCapsule", new Vector3(5f, 1f, 0f));
        launch.virusListItem = Make("Leaf", new Vector3(7f, 1f, 0f)).transform;
        int destroyed = 0, entered = 0;
        launch.onCapsuleDestroyed.AddListener(() => destroyed++);
        // The leaf is 2 units from the launch object, and the refusal log ends in "2)". The
        // capsule neither moves nor raises onCapsuleDestroyed.
        Assert.Contains(Logs(launch.Launch), l => l.EndsWith("2)"));
        Host.Run(1f);
        Assert.Equal(0, destroyed);
        Assert.True(launch.transform.position == new Vector3(5f, 1f, 0f));

        var trap = Add<LaboratoryTrigger>("LabTrigger", new Vector3(0f, 1f, 5f));
        Box(trap.gameObject, new Vector3(2f, 2f, 2f), true);
        trap.onPlayerEntered.AddListener(() => entered++);
        // Pass 0 is unarmed and raises nothing. Pass 1 is armed and fires once. Pass 2 finds the
        // trap disarmed by that firing, so the count stays at 1. Stepping the player out between
        // passes makes each pass a new entry.
        for (int i = 0; i < 3; i++)
        {
            if (i == 1) trap.ArmTrigger();
            player.transform.position = new Vector3(0f, 0f, 5f); Host.Step();
            Assert.Equal(i == 0 ? 0 : 1, entered);
            player.transform.position = Vector3.zero; Host.Step();
        }
    }
}
