/*
 * Checks the objects Build places around the player: the switch and the doors it drives, boxes,
 * the elevator, the cannon and its shots, the exit, and the tutorial's steps. Most cases move
 * things by setting positions directly and then run frames. Engine.Step reports contacts only at
 * its end, after every Update, so a change is seen one frame later at the earliest. Each
 * BoxCollider is a unit cube, and two touch only where their ranges overlap strictly on all three
 * axes.
 */
using UnityEngine;
using Xunit;

public class WorldTests : GameTest {
    [Fact]
    public void ASwitchHidesTheDoorAndStaysPressedForItsTime() {
        Levels.Start("1");
        var pressed = find("Switch").GetComponent<Switch>();
        var door = find("Door").transform;
        // Three moves take the player from x 0 to the switch at x 3.
        move(KeyCode.RightArrow);
        move(KeyCode.RightArrow);
        move(KeyCode.RightArrow);
        Assert.Equal(SwitchState.PRESSED, pressed.state);
        Assert.Equal("Pressed", pressed.GetComponent<SpriteRenderer>().material.name);
        // A z of -11 is how the test sees the door hidden; z 0 means shown.
        Assert.Equal(-11f, door.position.z);
        move(KeyCode.RightArrow);
        // The 2 s hold set in Build is 120 frames at 1/60 s. That lies between the 116 and the 146
        // frames counted from the fourth arrow press.
        frames(100);
        Assert.Equal(SwitchState.PRESSED, pressed.state);
        frames(30);
        Assert.Equal(SwitchState.DEPRESSED, pressed.state);
        Assert.Equal("Released", pressed.GetComponent<SpriteRenderer>().material.name);
        Assert.Equal(0f, door.position.z);
    }

    [Fact]
    public void AnInvertedDoorShowsWhileANegativeHoldLastsUntilARewind() {
        Levels.Start("1");
        var pressed = find("Switch").GetComponent<Switch>();
        // A negative hold is expected to keep the switch pressed until a rewind takes the press
        // back.
        pressed.timeToStayPressed = -1f;
        // A door added mid-scene gets Awake and Start at the next Step. The inverted door is
        // expected hidden at z -11 while the switch is up, and shown at z 0 once it is pressed.
        var door = new GameObject("Door").AddComponent<Door>();
        door.doorType = DoorType.INVERTED;
        pressed.doorInstance = door.gameObject;
        frames(1);
        Assert.Equal(-11f, door.transform.position.z);
        move(KeyCode.RightArrow);
        move(KeyCode.RightArrow);
        move(KeyCode.RightArrow);
        Assert.Equal(0f, door.transform.position.z);
        move(KeyCode.UpArrow);
        frames(200);
        Assert.Equal(SwitchState.PRESSED, pressed.state);
        // 300 Space frames are expected to rewind past the moment of the press.
        frames(300, KeyCode.Space);
        Assert.Equal(SwitchState.DEPRESSED, pressed.state);
        Assert.Equal(-11f, door.transform.position.z);
    }

    [Fact]
    public void AGhostOrABoxPressesASwitch() {
        Levels.Start("1");
        // (3, 0) is the switch's tile, so one frame is enough for the contact with the box to be
        // reported.
        find("Box").transform.position = new Vector3(3f, 0f, 0f);
        frames(1);
        Assert.Equal(SwitchState.PRESSED, find("Switch").GetComponent<Switch>().state);

        Levels.Start("1");
        var ghost = Object.Instantiate(player.ghostPrefab, new Vector3(3f, 0f, 0f), Quaternion.identity);
        // The ghost is given a single Frame at the switch's tile before its first Update.
        ghost.GetComponent<Ghost>().futureFrames.Add(new Frame(0f, new Vector3(3f, 0f, 0f)));
        frames(1);
        Assert.Equal(SwitchState.PRESSED, find("Switch").GetComponent<Switch>().state);
    }

    [Fact]
    public void ABoxAtRestSnapsToTheHalfGridButNotWhilePushed() {
        Levels.Start("1");
        var box = find("Box").transform;
        // Each axis is expected to snap to the nearest multiple of 0.5: 0.74 becomes 0.5, 1.26
        // becomes 1.5 and -2.24 becomes -2. While the left arrow is held, x is expected to stay
        // 0.74.
        box.position = new Vector3(0.74f, 0f, 0f);
        frames(1);
        frames(1, KeyCode.LeftArrow);
        Assert.Equal(0.74f, box.position.x);
        frames(15);
        Assert.Equal(new Vector3(0.5f, 0f, 0f), box.position);
        box.position = new Vector3(1.26f, -2.24f, 0f);
        frames(1);
        Assert.Equal(new Vector3(1.5f, -2f, 0f), box.position);
    }

    [Fact]
    public void WhatStandsOnABoxMovesWithIt() {
        Levels.Start("1");
        var lower = find("Box").transform;
        var upper = new GameObject("Upper") { tag = "Box" };
        upper.AddComponent<Box>();
        upper.AddComponent<Rigidbody>();
        upper.AddComponent<BoxCollider>();
        // Colliders are one unit deep, so a spacing of 0.9 in z leaves a 0.1 overlap and each
        // neighbouring pair is reported in contact: lower box at 0, upper at -0.9, player at -1.8.
        upper.transform.position = new Vector3(1f, -2f, -0.9f);
        player.transform.position = new Vector3(1f, -2f, -1.8f);
        frames(1);
        // Only the lower box is moved. Within two frames, both objects above are expected to
        // follow it in x and y and keep their own z.
        lower.position = new Vector3(1.5f, -2.25f, 0f);
        frames(2);
        Assert.Equal(new Vector3(1.5f, -2.25f, -0.9f), upper.transform.position);
        Assert.Equal(new Vector3(1.5f, -2.25f, -1.8f), player.transform.position);
    }

    [Fact]
    public void AnElevatorLiftsWhatIsCentredAndTurnsTriggerOrSolid() {
        Levels.Start("1");
        var elevator = find("Elevator").GetComponent<BoxCollider>();
        var box = find("Box");
        // Centred on the elevator at (-2, 0) and 0.4 into it in z: the box spans 0.1 to 1.1
        // against the elevator's -0.5 to 0.5.
        box.transform.position = new Vector3(-2f, 0f, 0.6f);
        frames(1);
        Assert.True(elevator.isTrigger);
        frames(2);
        // Two more frames are expected to set the box's vertical velocity to -8.
        Assert.Equal(-8f, box.GetComponent<Rigidbody>().velocity.z);

        box.transform.position = new Vector3(-2f, 9f, 0f);
        // Half a tile off centre, the player still overlaps the elevator but is expected not to be
        // lifted.
        player.transform.position = new Vector3(-1.5f, 0f, 0f);
        frames(2);
        Assert.Equal(0f, player.GetComponent<Rigidbody>().velocity.z);

        // At the origin the player spans x -0.5 to 0.5, clear of the elevator's -2.5 to -1.5. Its
        // contact ends there, so the next placement starts a new one.
        player.transform.position = new Vector3(0f, 0f, 0f);
        frames(1);
        // At z -0.75 the player overlaps the elevator by 0.25 on the face opposite the box, and
        // the elevator is expected to turn solid.
        player.transform.position = new Vector3(-2f, 0f, -0.75f);
        frames(2);
        Assert.False(elevator.isTrigger);
        // The object on the lip is recorded first, so one coming from below no longer turns it trigger.
        box.transform.position = new Vector3(-2f, 0f, 0.6f);
        frames(1);
        Assert.False(elevator.isTrigger);
    }

    [Fact]
    public void ACannonFiresOnlyInRangeAndItsShotsHitGhostsAndThePlayer() {
        Levels.Start("1");
        var cannon = find("Cannon").transform;
        move(KeyCode.RightArrow);
        // Two seconds pass with the player at x 1, outside the range 8 to 12, and no shot is
        // expected despite the 1.5 s delay.
        frames(120);
        Assert.Equal(0, count("Projectile(Clone)"));
        var ghost = Object.Instantiate(player.ghostPrefab, new Vector3(9f, 1f, 0f), Quaternion.identity);
        ghost.GetComponent<Ghost>().futureFrames.Add(new Frame(0f, new Vector3(9f, 1f, 0f)));
        // The ghost and the player now stand at x 9, inside the range. The cannon is expected to
        // move over them and fire within one frame.
        player.transform.position = new Vector3(9f, 0f, 0f);
        frames(1);
        Assert.Equal(9f, cannon.position.x);
        Assert.Equal(new Vector3(9f, 2f, 0f), find("Projectile(Clone)").transform.position);
        // The shot is expected to meet the ghost at y 1 first and vanish with it.
        frames(5);
        Assert.False(ghost);
        Assert.Equal(0, count("Projectile(Clone)"));
        // The local keeps the player that the next shot hits, since player reads
        // PlayerControl.instance again each time. The reload that follows keeps the scene "1".
        var hit = player;
        frames(100);
        Assert.False(hit);
        Assert.Equal("1", scene);
    }

    [Fact]
    public void ARewindUndoesTheCannonsShotsAndTimer() {
        Levels.Start("1");
        var cannon = find("Cannon").GetComponent<Cannon>();
        var box = find("Box").transform;
        // The box at y 0.5 stands between the cannon at y 4 and the player at y -1.
        box.position = new Vector3(9f, 0.5f, 0f);
        player.transform.position = new Vector3(9f, -1f, 0f);
        move(KeyCode.RightArrow);
        // The box is expected to end at z -22, with no shot left in the scene.
        Assert.Equal(-22f, box.position.z);
        Assert.Equal(0, count("Projectile(Clone)"));
        var timer = cannon.timeSinceLastShot;
        frames(5, KeyCode.Space);
        // Five Space frames are expected to wind the cannon's timer back.
        Assert.True(cannon.timeSinceLastShot < timer);
        frames(30, KeyCode.Space);
        Assert.Equal(new Vector3(9f, 0.5f, 0f), box.position);

        // Set on the prefab: Instantiate copies component fields, so each new shot has speed 0 and
        // stays put until the rewind removes it.
        cannon.projectile.GetComponent<Projectile>().speed = 0f;
        player.transform.position = new Vector3(7f, -1f, 0f);
        frames(1);
        move(KeyCode.RightArrow);
        Assert.Equal(1, count("Projectile(Clone)"));
        frames(30, KeyCode.Space);
        Assert.Equal(0, count("Projectile(Clone)"));
    }

    [Fact]
    public void InGoalOnlyWhileThePlayerLiesFullyInTheExit() {
        Levels.Start("1");
        // The exit is a unit box at (6, 0), so at x 5.5 the player covers only half of it.
        player.transform.position = new Vector3(5.5f, 0f, 0f);
        frames(2);
        Assert.False(player.inGoal);
        player.transform.position = new Vector3(6f, 0f, 0f);
        frames(1);
        Assert.True(player.inGoal);
        // At x 7, the ranges 6.5 to 7.5 and 5.5 to 6.5 only meet at an edge, which the strict
        // overlap test treats as no contact.
        player.transform.position = new Vector3(7f, 0f, 0f);
        frames(1);
        Assert.False(player.inGoal);
    }

    [Fact]
    public void TheTutorialLeadsThroughItsSteps() {
        // Only this scene gets the yellow tile at (1, 0), which the first move reaches.
        Levels.Start("4");
        Assert.StartsWith("Use the arrow keys", text("InstructionText").text);
        move(KeyCode.RightArrow);
        Assert.StartsWith("Well Done.", text("InstructionText").text);
        move(KeyCode.RightArrow);
        move(KeyCode.RightArrow);
        Assert.Equal(2, player.instructionState);
        Assert.StartsWith("Good.", text("InstructionText").text);
        // A fourth move right is expected to leave the player at x 3.
        move(KeyCode.RightArrow);
        Assert.Equal(3f, player.transform.position.x);
        frames(5, KeyCode.Space);
        frames(20);
        // A Shift after only five rewind frames and a pause is expected to spawn no ghost at this
        // step.
        frames(1, KeyCode.LeftShift);
        Assert.Equal(0, count("Ghost(Clone)"));
        frames(40, KeyCode.Space);
        Assert.Equal(3, player.instructionState);
        Assert.StartsWith("Pressing SHIFT", text("InstructionText").text);
        move(KeyCode.LeftArrow);
        Assert.Equal(0f, player.transform.position.x);
        // After forty more rewind frames and a move back to x 0, Shift is expected to advance the
        // tutorial to its last checked step.
        frames(1, KeyCode.LeftShift);
        frames(60);
        Assert.Equal(4, player.instructionState);
        Assert.StartsWith("Notice how the clone", text("InstructionText").text);
    }
}
