using UnityEngine;

/// <summary>
/// Objects below the elevator rise through it; objects on its lip stand on it. Whichever is
/// recorded first blocks the other.
/// </summary>
public class Elevator : MonoBehaviour {

    private GameObject objectInElevator;
    private GameObject objectOnElevator;

    private void OnTriggerStay(Collider other) {
        // move player if in elevator
        // note that this is in OnTriggerStay as we need to write over the player's velocity
        if (other.tag == "Player" || other.tag == "Box") {
            // Only lifts objects centred within half a tile on both x and y.
            if (Mathf.Abs(transform.position.x - other.transform.position.x) < 0.5f) {
                if (Mathf.Abs(transform.position.y - other.transform.position.y) < 0.5f) {
                    var x = other.GetComponent<Rigidbody>().velocity.x;
                    var y = other.GetComponent<Rigidbody>().velocity.y;
                    // A fixed z velocity of -8 lifts the object, since lower z is higher. It is
                    // set again every frame so gravity cannot win.
                    var z = -8f;
                    other.GetComponent<Rigidbody>().velocity = new Vector3(x, y, z);
                }
            }
        }
    }

    private void OnCollisionEnter(Collision collision) {
        // check if object is on top of elevator
        // only check if there isn't an object on top (as this should take priority) and if the object is touching the upper region of the collider
        if (!objectOnElevator) {
            if (collision.collider.tag == "Player" || collision.collider.tag == "Box") {
                var colliderMax = collision.collider.GetComponent<BoxCollider>().bounds.max.z;
                var colliderMin = collision.collider.GetComponent<BoxCollider>().bounds.min.z;
                var elevatorMin = GetComponent<BoxCollider>().bounds.min.z;
                if (colliderMin >= elevatorMin) { // if object is touching the elevator
                    // Becoming a trigger lets the object below pass up through the collider.
                    GetComponent<BoxCollider>().isTrigger = true;
                    objectInElevator = collision.collider.gameObject;
                }
                else if (colliderMax <= elevatorMin + 0.3f) { // if object is touching the lip of the elevator
                    objectOnElevator = collision.collider.gameObject;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        // check if object is on top of elevator (must be onTrigger because elevator is a trigger whenever an object is on it)
        // only check if there isn't an object inside the elevator (as this should take priority) and if the object is touching the lip of the collider
        if (!objectInElevator) {
            if (other.tag == "Player" || other.tag == "Box") {
                var otherMax = other.GetComponent<BoxCollider>().bounds.max.z;
                var elevatorMin = GetComponent<BoxCollider>().bounds.min.z;
                // 0.3 is the tolerance for the object resting on the lip rather than being inside.
                if (otherMax <= elevatorMin + 0.3f) { // if object is touching the lip of the elevator
                    // Solid again so the object on top can stand on it.
                    GetComponent<BoxCollider>().isTrigger = false;
                    objectOnElevator = other.gameObject;
                }
            }
        }
    }

    private void OnCollisionExit(Collision collision) {
        // remove object from records if it leaves the elevator
        if (collision.collider.gameObject == objectOnElevator) {
            objectOnElevator = null;
        }
        else if (collision.collider.gameObject == objectInElevator) {
            objectInElevator = null;
        }
    }

    private void OnTriggerExit(Collider other) {
        // remove object from records if it leaves the elevator
        if (other.gameObject == objectInElevator) {
            objectInElevator = null;
        }
        else if (other.gameObject == objectOnElevator) {
            objectOnElevator = null;
        }
    }
}
