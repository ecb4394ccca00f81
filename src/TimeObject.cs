/*
 * Records this object's position each frame while the shared game state is NORMAL, and in REWIND
 * replays that history backwards to match the shared game clock. The state and clock both come
 * from Utils.instance, so that component must exist and have run its Start first. Projectiles
 * whose history runs out during a rewind are destroyed. A hit from a projectile sends the object
 * out of play and records when it happened.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeObject : MonoBehaviour
{
    /// <summary>
    /// Kept oldest first: NORMAL appends at the end and REWIND pops from the end.
    /// </summary>
    public List<Frame> pastFrames = new List<Frame>();
    public float zGraveYard = -20;
    /// <summary>
    /// -1 until a projectile hits; then holds the game time of the hit.
    /// </summary>
    public float deathTime = -1;

    // Update is called once per frame
    void Update()
    {
        switch (Utils.instance.gameState)
        {
            case GameState.REWIND:
                // Cleared so physics does not move the body while recorded positions are being
                // replayed.
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                if (pastFrames.Count == 0)
                {
                    if (GetComponent<Projectile>())
                    {
                        Destroy(gameObject);
                    }
                    return;
                }
                // Pops each frame stamped later than the clock and moves to its position; with
                // frames at 1.0, 1.1 and 1.2 and a clock of 1.05, it ends at the 1.1 position with
                // only 1.0 left.
                while (Utils.instance.gameTime < pastFrames[pastFrames.Count - 1].time)
                {
                    transform.position = pastFrames[pastFrames.Count - 1].position;
                    pastFrames.RemoveAt(pastFrames.Count - 1);
                    // Checked inside the loop so the last-element lookup never runs on an empty
                    // list.
                    if (pastFrames.Count == 0)
                    {
                        if (GetComponent<Projectile>())
                        {
                            Destroy(gameObject);
                        }
                        return;
                    }
                }
                break;
            case GameState.NORMAL:
                pastFrames.Add(new Frame(Utils.instance.gameTime, transform.position));
                // The cap counts frames, not seconds: the player's 60 s at the target 60 fps keeps
                // 3600 frames. Real frame rates below target mean more seconds are kept.
                if (pastFrames.Count > PlayerControl.instance.maxRewindTime * Application.targetFrameRate)
                {
                    // Only the oldest frame is dropped, one per call.
                    pastFrames.RemoveAt(0);
                }
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Projectile>())
        {
            // Moves to z = zGraveYard - 2, or -22 by default; since NORMAL keeps recording,
            // rewinding past the hit restores earlier positions.
            transform.position = new Vector3(0, 0, zGraveYard - 2);
            deathTime = Utils.instance.gameTime;
        }
    }
}
