/*
 * Shows or hides a door by moving it between its starting z and z = -11, driven by Switch calls.
 * numDepressedSwitches falls by one for each switch press and rises by one for each release. A
 * STANDARD door hides once the count is zero or less and shows on any release, while an INVERTED
 * door does the opposite and starts hidden.
 */
using UnityEngine;

public class Door : MonoBehaviour {

    public Vector3 offCamera;
    public int numSwitches;
    public int numDepressedSwitches;
    public DoorType doorType;

    private float zPosition;

    private void Start() {
        // Setup pos for showing/hiding
        zPosition = transform.position.z;
        // Only z changes between shown and hidden, so offCamera keeps the start x and y.
        offCamera = new Vector3(transform.position.x, transform.position.y, -11f);

        if (doorType == DoorType.INVERTED) {
            hideDoor();
        }
    }

    public void depressedSwitch() {
        numDepressedSwitches += 1;
        if (doorType == DoorType.STANDARD) {
            showDoor();
        }
        else if (doorType == DoorType.INVERTED) {
            hideDoor();
        }
    }

    public void pressedSwitch() {
        numDepressedSwitches -= 1;
        if (doorType == DoorType.STANDARD && numDepressedSwitches <= 0) {
            hideDoor();
        }
        else if (doorType == DoorType.INVERTED && numDepressedSwitches <= 0) {
            showDoor();
        }
    }

    private void showDoor() {
        // move door in front of player
        if (transform.position == offCamera) {
            var newPos = transform.position;
            newPos.z = zPosition;
            transform.position = newPos;
        }
    }

    private void hideDoor() {
        // move door behind player
        if (transform.position != offCamera) {
            var newPos = transform.position;
            newPos.z = offCamera.z;
            transform.position = newPos;
        }
    }

}
