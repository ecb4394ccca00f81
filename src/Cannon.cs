/*
 * Fires a projectile two units below itself each time its shot timer passes shotDelay, but only
 * while the player's x lies within maxLeft..maxRight, and tracks the player's x meanwhile. The
 * timer grows in NORMAL time and shrinks, clamped at zero, while the player is rewinding.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {

    public GameObject projectile;
    public float maxLeft;
    public float maxRight;
    public float shotDelay;
    public float timeSinceLastShot;

    private void Start() {
        // Starting at shotDelay means the first NORMAL frame in range pushes the timer past it and
        // fires at once.
        timeSinceLastShot = shotDelay;
    }

    private void Update() {
        // Only shoot if player is between maxLeft and maxRight
        if (PlayerControl.instance.transform.position.x < maxLeft || PlayerControl.instance.transform.position.x > maxRight) {
            // Leaving the range primes the timer, so re-entering fires almost immediately.
            timeSinceLastShot = shotDelay;
            return;
        }

        switch (Utils.instance.gameState) {
            case GameState.NORMAL:
                timeSinceLastShot += Time.deltaTime;
                break;
            case GameState.REWIND:
                if (PlayerControl.instance.playerState == PlayerState.MOVING) {
                    timeSinceLastShot -= Time.deltaTime;
                    // Example: timer 0.1 and a 1/60 s step gives 0.083; it never drops below zero.
                    timeSinceLastShot = Mathf.Max(0f, timeSinceLastShot);
                }
                break;
        }

        // cannons follow player horizontally
        var newPos = transform.position;
        newPos.x = PlayerControl.instance.transform.position.x;
        transform.position = newPos;

        if (timeSinceLastShot > shotDelay) {
            timeSinceLastShot = 0f;
            var spawnPos = transform.position + 2f * Vector3.down;
            Instantiate(projectile, spawnPos, Quaternion.identity);
        }
    }

}
