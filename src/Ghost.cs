using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Clone that replays recorded player frames by game time, then retires once it is older than
/// timeToLive.
/// </summary>
public class Ghost : MonoBehaviour {

    public List<Frame> futureFrames = new List<Frame>();
    private int index;
    public float timeOfBirth;
    public float timeToLive = 10f;


    private void Start() {
        timeOfBirth = Utils.instance.gameTime;
    }

    // clone will follow future frames from its creation, moving along the timeline rather than in frame-time like the player
    // for example: if the player is forward in time relative to the clone, the clone will gradually move closer to the player to catch up
    // after reaching the player, the clone will follow the player exactly
    // once the future frames have expired, the clone will stay in its position, safe from paradoxes
    private void Update() {
        PlayerControl player = PlayerControl.instance;

        var scene = SceneManager.GetActiveScene();

        /* THIS IS FOR THE INSTRUCTIONS/TUTORIAL */
        if (scene.name == player.instructionSceneName) {
            if (Vector2.Distance(transform.position, player.switchPosition) <= 0.5f) {
                if (player.instructionState == 3) {
                    player.instructionText.text = "Notice how the clone moved from the yellow tile to the switch, just like you did. Experiment more with the rewind and clone mechanic (reload the level if needed). Once you are comfortable, proceed to the next level.";
                    player.instructionState += 1;
                    Utils.instance.gameState = GameState.REWIND;
                }

            }
        }
        /* END TUTORIAL INSTRUCTIONS */


        bool exceededTTL = Utils.instance.gameTime - timeOfBirth > timeToLive;

        if (exceededTTL) {
            // push back into box when finished
            if (transform.position.z < 10f) {
                var newPos = transform.position;
                newPos.z = 10f;
                transform.position = newPos;
            }
            // destroy after set time
            else {
                Destroy(gameObject);
            }
        }
        else {
            // Restore position from earlier point in time
            while (index > 0 && Utils.instance.gameTime < futureFrames[index].time) {
                index--;
            }

            // Catch up to player normally
            while (index + 1 < futureFrames.Count && Utils.instance.gameTime > futureFrames[index].time) {
                index++;
            }

            // Update position
            transform.position = futureFrames[index].position;
        }
    }

    // destroyed by projectiles
    private void OnTriggerEnter(Collider other) {
        if (other.GetComponent<Projectile>()) {
            Destroy(gameObject);
        }
    }
}
