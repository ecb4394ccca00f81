// The engine's part for this game, and no more: builds in code what each scene holds, then runs
// frames from keys typed on standard input and prints the state after each line.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main reads commands from the console; Start is also what the tests call to reset to a given
/// scene. Build is handed to Engine.sceneBuilder, so Engine.Step calls it each time it applies a
/// pending scene load.
/// </summary>
public static class Levels {
    /// <summary>
    /// These names drive both the Text children Build creates and the order print lists them in.
    /// The tests also look them up by these names under the canvas, so a rename must reach all
    /// three.
    /// </summary>
    private static readonly string[] texts = { "LevelText", "GameTimeText", "CloneText", "InstructionText" };

    /// <summary>
    /// Each input line is a command word (a KeyCode name, "wait" or "level") and an optional count.
    /// For example, "RightArrow 16" holds the right arrow for 16 frames and "wait 30" runs 30
    /// frames with nothing held. The first argument names the opening scene, and "1" is used when
    /// none is given.
    /// </summary>
    public static void Main(string[] args) {
        Start(args.Length > 0 ? args[0] : "1");
        print();
        string line;
        while ((line = Console.ReadLine()) != null) {
            // RemoveEmptyEntries lets any run of spaces separate words. A blank line, or one of
            // only spaces, gives no words and is skipped without a frame or a print.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                continue;
            }
            // A missing or non-numeric second word gives one frame. Zero or a negative count runs
            // no frame, yet the state is still printed.
            int frames = words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1;
            // "level" with no second word has nothing to load, so it falls through to the key
            // lookup, which rejects it as unknown.
            if (words[0] == "level" && words.Length > 1) {
                // Plays the menu's level field.
                Utils.instance.loadLevel(words[1]);
                // Here the second word is the level name, so "level 7" would otherwise run 7
                // frames. One frame is enough because the load is only recorded and Engine.Step
                // applies it at the end of that frame.
                frames = 1;
            }
            else if (Enum.TryParse(words[0], out KeyCode key)) {
                // The previous line ended with every key released, so this key reads as down in
                // the first frame only and as held in every frame of this line.
                Input.Hold(key);
            }
            else if (words[0] != "wait") {
                Console.WriteLine("unknown: " + line);
                // An unknown line runs no frame and prints no state.
                continue;
            }
            for (int i = 0; i < frames; i++) {
                Engine.Step();
            }
            // Releasing here makes the next line's key a fresh press and keeps any key from
            // staying held through later "wait" lines.
            Input.Hold();
            print();
        }
    }

    // Loads the scene and runs the frame that builds it.
    public static void Start(string scene) {
        // This must be set before the Step below, which calls it with the scene name when it
        // applies the pending load.
        Engine.sceneBuilder = Build;
        // Clears keys left held by an earlier run, since the tests call Start again and again in
        // one process.
        Input.Hold();
        SceneManager.LoadScene(scene);
        // The old scene's behaviours still get this frame's Update. The new scene's objects then
        // get Awake and Start, but no Update until the next Step.
        Engine.Step();
    }

    // Scene "0" is the menu; every other scene is one small level, and "4" is the tutorial.
    public static void Build(string scene) {
        // Every scene, the menu included, gets a Utils object; Main's "level" command and print
        // reach it through Utils.instance.
        new GameObject("Utils").AddComponent<Utils>();
        // The menu gets no canvas, which print allows for.
        if (scene == "0") {
            return;
        }
        var canvas = new GameObject("Canvas");
        foreach (var name in texts) {
            var text = new GameObject(name);
            // Parenting keeps the texts out of GetRootGameObjects, so print lists them only
            // through the canvas, which it skips as a root.
            text.transform.parent = canvas.transform;
            text.AddComponent<Text>();
        }
        // Shared by the player's settings and the switch object so that both name the same tile, x
        // 3 and y 0.
        var switchPosition = new Vector3(3f, 0f, 0f);

        // The second argument makes it a prefab, outside the scene's frames. Instantiate copies
        // its tag, and the copies are named "Ghost(Clone)".
        var ghost = new GameObject("Ghost", true) { tag = "Ghost" };
        ghost.AddComponent<Ghost>();
        ghost.AddComponent<BoxCollider>();
        var player = make("Player", 0f, 0f);
        player.tag = "Player";
        var control = player.AddComponent<PlayerControl>();
        control.speed = 6f;
        control.clonesAvailable = 2;
        control.yellowTilePosition = new Vector2(1f, 0f);
        control.switchPosition = switchPosition;
        control.instructionText = canvas.transform.Find("InstructionText").GetComponent<Text>();
        control.ghostPrefab = ghost;
        control.endingClonePrefab = new GameObject("EndingClone", true);
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        // Only the scene whose name matches instructionSceneName gets the yellow tile, at
        // yellowTilePosition (1, 0) and z 1. The z can be set in place because Transform.position
        // here is a field.
        if (scene == control.instructionSceneName) {
            make("YellowTile", 1f, 0f).transform.position.z = 1f;
        }

        var door = make("Door", 5f, 1f).AddComponent<Door>();
        door.numDepressedSwitches = 1;
        var switchObject = make("Switch", switchPosition.x, switchPosition.y);
        switchObject.AddComponent<SpriteRenderer>();
        // As a trigger, its contacts are sent as OnTrigger messages rather than OnCollision ones.
        switchObject.AddComponent<BoxCollider>().isTrigger = true;
        var switchScript = switchObject.AddComponent<Switch>();
        switchScript.doorInstance = door.gameObject;
        // The material names let print show the switch's look as "Pressed" or "Released".
        switchScript.pressedMaterial = new Material { name = "Pressed" };
        switchScript.dePressedMaterial = new Material { name = "Released" };
        // Two seconds is 120 frames at the default 1/60 s per frame.
        switchScript.timeToStayPressed = 2f;

        var box = make("Box", 1f, -2f);
        box.tag = "Box";
        box.AddComponent<Box>();
        box.AddComponent<TimeObject>();
        box.AddComponent<Rigidbody>();
        box.AddComponent<BoxCollider>();

        var elevator = make("Elevator", -2f, 0f);
        elevator.AddComponent<Elevator>();
        elevator.AddComponent<BoxCollider>();

        // A prefab like the ghost; copies made from it are named "Projectile(Clone)", which is the
        // name the tests count.
        var projectile = new GameObject("Projectile", true);
        projectile.AddComponent<Projectile>();
        projectile.AddComponent<TimeObject>();
        projectile.AddComponent<Rigidbody>();
        projectile.AddComponent<BoxCollider>().isTrigger = true;
        var cannon = make("Cannon", 10f, 4f).AddComponent<Cannon>();
        cannon.projectile = projectile;
        cannon.maxLeft = 8f;
        cannon.maxRight = 12f;
        cannon.shotDelay = 1.5f;

        var exit = make("Exit", 6f, 0f);
        exit.AddComponent<Exit>();
        exit.AddComponent<BoxCollider>().isTrigger = true;
    }

    private static GameObject make(string name, float x, float y) {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0f);
        return g;
    }

    private static void print() {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        var canvas = GameObject.Find("Canvas");
        // The implicit bool is false for a missing or destroyed canvas, so the menu prints no text
        // lines.
        foreach (var name in canvas ? texts : new string[0]) {
            var text = canvas.transform.Find(name).GetComponent<Text>();
            // Color.ToString prints white as RGBA(1, 1, 1, 1).
            Console.WriteLine($"  {name}: \"{text.text}\" {text.color}");
        }
        // Roots come in creation order. Prefabs are never in the scene and are not listed, while
        // their clones are.
        foreach (var g in SceneManager.GetActiveScene().GetRootGameObjects()) {
            if (g == canvas) {
                continue;
            }
            var line = $"  {g.name} {g.transform.position}";
            var player = g.GetComponent<PlayerControl>();
            if (player) {
                // gameState comes from the scene's Utils object, through Utils.instance.
                line += $" {player.playerState} {Utils.instance.gameState} inGoal={player.inGoal}";
            }
            var switchScript = g.GetComponent<Switch>();
            if (switchScript) {
                line += $" {switchScript.state} {g.GetComponent<SpriteRenderer>().material.name}";
            }
            Console.WriteLine(line);
        }
    }
}
