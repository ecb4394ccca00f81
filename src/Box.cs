using UnityEngine;

/// <summary>
/// Crate that snaps to a half-unit grid when at rest, rides on a box below it and follows whoever
/// pushes it from behind.
/// </summary>
public class Box : MonoBehaviour {

    private GameObject objectBelow;
    private Vector2 originalPos = Vector2.zero;
    private Vector2 objectBelowPos = Vector2.zero;
    private GameObject pusher;


    // Update is called once per frame
    private void Update () {
        // Only keep movement along the z axis while falling
        if (GetComponent<Rigidbody>().velocity.z != 0f) {
            // Drops any x/y drift while falling, so a box only ever falls straight along z.
            var z = GetComponent<Rigidbody>().velocity.z;
            GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, z);
        }

        // Keep at half-unit distance away from other blocks
        if (!pusher && GetComponent<Rigidbody>().velocity == Vector3.zero && Utils.instance.gameState == GameState.NORMAL) {
            // Rounds to the nearest 0.5, so 1.26 becomes 1.5 and 1.24 becomes 1.0; skipped while
            // pushed or moving so the snap never fights the push.
            var x = Mathf.Round(transform.position.x * 2f) / 2f;
            var y = Mathf.Round(transform.position.y * 2f) / 2f;
            var z = transform.position.z;
            transform.position = new Vector3(x, y, z);
        }
    }

    private void OnCollisionEnter(Collision collision) {
        // Check if another box is below, then move if necessary
        if (collision.collider.GetComponent<Box>()) {
            // Larger z means lower here, so this only records a box that is underneath this one.
            if (collision.collider.transform.position.z > transform.position.z) {
                objectBelowPos = collision.collider.transform.position; // we use objectBelowPos to get a vector b/w the two objects
                originalPos = transform.position;
                objectBelow = collision.collider.gameObject;
            }
        }

        // If pushed from behind, move with the pusher
        if (collision.collider.GetComponent<PlayerControl>() || collision.collider.GetComponent<Ghost>() || collision.collider.tag == "OuterPlayer") {
            // The pusher only counts when its top face is within 0.4 of this box's top face, which
            // rules out something standing on or under the box.
            var topDistance = Mathf.Abs(collision.collider.GetComponent<BoxCollider>().bounds.max.z - GetComponent<BoxCollider>().bounds.max.z);
            if (topDistance <= 0.4) {
                pusher = collision.collider.gameObject; 
            }
        }
    }

    private void OnCollisionStay(Collision collision) {
        if (objectBelow && collision.collider.gameObject == objectBelow) {
            // The box keeps its offset from the box below: it moves by however far that box has
            // moved since first contact.
            var diff = (Vector2)objectBelow.transform.position - objectBelowPos;
            var newPos = originalPos + diff;
            transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
        }
    }

    private void OnCollisionExit(Collision collision) {
        if (objectBelow && collision.collider.gameObject == objectBelow) {
            // Both positions are cleared together so a stale offset can never be applied to a new
            // box below.
            objectBelowPos = Vector2.zero;
            originalPos = Vector2.zero;
            objectBelow = null;
        }

        if (pusher && collision.collider.gameObject == pusher){
            pusher = null;
        }
    }
}
