/*
 * Counts Player, Ghost and Box colliders on the pad, notifying its door on the first arrival and
 * again when it releases. After the last one leaves, it stays pressed for timeToStayPressed of
 * game time, or releases at once if rewinding moves the game time before the moment it was
 * vacated.
 */
using UnityEngine;

public class Switch : MonoBehaviour {

    public GameObject switchPrefab;
    public GameObject doorInstance;
    public int entitiesOnSwitch;
    public Material pressedMaterial;
    public Material dePressedMaterial;
    public float timeToStayPressed;
    public float timeOfLastPress;

    public SwitchState state = SwitchState.DEPRESSED;

    private void Start() {
        GetComponent<SpriteRenderer>().material = dePressedMaterial;
    }

    private void Update() {

        if (state == SwitchState.PRESSED && entitiesOnSwitch == 0) {
            // A negative timeToStayPressed disables the timer, leaving only the rewind release;
            // example: vacated at 5 with a delay of 2, it releases once game time passes 7.
            if ((timeToStayPressed >= 0f && (Utils.instance.gameTime - timeOfLastPress) > timeToStayPressed) || (Utils.instance.gameTime < timeOfLastPress)) {
                GetComponent<SpriteRenderer>().material = dePressedMaterial;
                doorInstance.GetComponent<Door>().depressedSwitch();
                state = SwitchState.DEPRESSED;
            }
        }
    }

    private void OnTriggerEnter(Collider other) {

        if (other.tag == "Player" || other.tag == "Ghost" || other.tag == "Box") {

            entitiesOnSwitch += 1;
            // Only the first entity changes state; later ones just add to the count.
            if (entitiesOnSwitch > 1) {
                return;
            }

            if (state == SwitchState.DEPRESSED) {
                GetComponent<SpriteRenderer>().material = pressedMaterial;
                doorInstance.GetComponent<Door>().pressedSwitch();
                state = SwitchState.PRESSED;
            }
        }

    }

    private void OnTriggerExit(Collider other) {

        if (other.tag == "Player" || other.tag == "Ghost" || other.tag == "Box") {

            entitiesOnSwitch -= 1;
            if (entitiesOnSwitch > 0) {
                return;
            }

            // Starts the stay-pressed timer from the moment the last entity leaves.
            timeOfLastPress = Utils.instance.gameTime;
        }
    }

}
