using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, as in a running game, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Scenes come from the example's builder, as the start builds them.
public abstract class GameTest {
    protected static PlayerControl player => PlayerControl.instance;
    protected static string scene => SceneManager.GetActiveScene().name;

    protected static void frames(int count, params KeyCode[] keys) {
        Input.Hold(keys);
        for (int i = 0; i < count; i++) {
            Engine.Step();
        }
        Input.Hold();
    }

    // One arrow press, then enough frames to arrive on the next tile.
    protected static void move(KeyCode arrow) {
        frames(1, arrow);
        frames(15);
    }

    protected static Text text(string name) => GameObject.Find("Canvas").transform.Find(name).GetComponent<Text>();

    protected static GameObject find(string name) => GameObject.Find(name);

    protected static int count(string name) => SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name == name);
}
