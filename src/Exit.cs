/*
 * Sets PlayerControl.instance.inGoal true only while the player's collider bounds lie completely
 * inside the exit's bounds on x and y.
 */
using UnityEngine;

public class Exit : MonoBehaviour {

    public GameObject exitPrefab;

    private void OnTriggerStay(Collider other) {
        if (other.tag == "Player") {
            // trigger victory when player is within exit bounds
            PlayerControl.instance.inGoal = false;
            var exitBounds = GetComponent<BoxCollider>().bounds;
            var playerBounds = other.GetComponent<BoxCollider>().bounds;
            if (playerBounds.min.x >= exitBounds.min.x && playerBounds.max.x <= exitBounds.max.x) {
                if (playerBounds.min.y >= exitBounds.min.y && playerBounds.max.y <= exitBounds.max.y) {
                    PlayerControl.instance.inGoal = true;
                }
            }

        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            PlayerControl.instance.inGoal = false;
        }
    }

}
