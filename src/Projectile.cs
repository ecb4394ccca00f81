/*
 * Homes each frame toward the player's current position; touching the player reloads the scene,
 * while touching any other trigger destroys the projectile.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Projectile : MonoBehaviour {

    public float speed = 10f;
    
    // Update is called once per frame
    private void Update () {
        var direction = PlayerControl.instance.transform.position - transform.position;
        direction.Normalize();
        transform.position += direction * speed * Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.GetComponent<PlayerControl>()) {
            var scene = SceneManager.GetActiveScene();
            SceneManager.LoadScene(scene.name);
        }
        else {
            Destroy(gameObject);
        }
    }
}
