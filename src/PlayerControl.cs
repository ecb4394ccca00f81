/*
 * Moves the player one grid tile at a time and owns the rewind and clone mechanics. Each NORMAL
 * frame appends (gameTime, position) to pastFrames; holding Space pops those frames back one per
 * Update, restoring position and Utils.instance.gameTime and pushing them onto futureFrames. Once
 * the rewind stops, Shift spends a clone charge and spawns a Ghost that replays futureFrames
 * forward, while an arrow key instead abandons the rewind. It also carries the player along on a
 * box beneath it and steps the tutorial text in the instruction scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour {

    /// <summary>
    /// Assigned in Start; Cannon, Exit, Projectile and Ghost reach the player through it.
    /// </summary>
    public static PlayerControl instance;
    /// <summary>
    /// Oldest first, newest at the end; Update caps its length.
    /// </summary>
    public List<Frame> pastFrames = new List<Frame>();
    /// <summary>
    /// Filled during rewind in descending time order and emptied whenever the player moves forward
    /// in NORMAL time.
    /// </summary>
    public List<Frame> futureFrames = new List<Frame>();
    public Vector2 destination;
    public float speed;
    /// <summary>
    /// Seconds after which a moving player's destination is re-snapped to the nearest tile.
    /// </summary>
    public float timeToMove = 0.3f;
    public float timeOfMove;
    public PlayerState playerState;
    public bool inGoal;
    public Vector3 positionBeforeRewind;
    public float maxRewindTime;
    /// <summary>
    /// Box riding uses new xy = originalPos + (box xy - lowerBoxPos).
    /// </summary>
    private Vector2 originalPos = Vector2.zero;
    private Vector2 lowerBoxPos = Vector2.zero;
    public GameObject ghostPrefab;
    public GameObject endingClonePrefab;
    public GameObject endingCloneInstance;
    private GameObject bottomBox;
    public Vector2 yellowTilePosition;
    public Vector2 switchPosition;
    public Text instructionText;
    /// <summary>
    /// Tutorial step: 0 to 3 advance here, and Ghost moves 3 to 4.
    /// </summary>
    public int instructionState;
    public string instructionSceneName = "4";
    private float timeOfFlash;
    private float timeToFlash = 0.5f;

    public int clonesAvailable;
    private Text clonesAvailableText;

    private void Start() {
        instance = this;
        // Also sets the recording cap in Update, as frames kept = maxRewindTime * targetFrameRate.
        Application.targetFrameRate = 60;
        playerState = PlayerState.STATIONARY;
        destination = transform.position;

        // 60 seconds at 60 fps keeps at most 3600 frames.
        maxRewindTime = 60f;

        // tutorial
        if (SceneManager.GetActiveScene().name == instructionSceneName) {
            instructionText.text = "Use the arrow keys to move to the yellow tile.";
        }
    }
	
	// Update is called once per frame
	private void Update () {
        // handle fall-through
        if (transform.position.z > 400f) {
            var scene = SceneManager.GetActiveScene();
            // Falling past z 400 restarts the current scene.
            SceneManager.LoadScene(scene.name);
        }

        // keep track of charges
        if (!clonesAvailableText) {
            // Looked up once by name under Utils.instance.canvas and reused afterwards.
            clonesAvailableText = Utils.instance.canvas.transform.Find("CloneText").gameObject.GetComponent<Text>();
            clonesAvailableText.text = "Clones Available: " + clonesAvailable.ToString();
        }
        // The red flash set by a Shift press ends after timeToFlash (0.5 s).
        if (clonesAvailableText.color == Color.red && Time.time - timeOfFlash > timeToFlash) {
            clonesAvailableText.color = Color.white;
        }

        // tutorial shenanigans
        var scene2 = SceneManager.GetActiveScene();
        if (scene2.name == instructionSceneName) {
            // Exact comparison works because arrival snaps x and y to whole numbers.
            if ((Vector2)transform.position == yellowTilePosition) {
                if (instructionState == 0) {
                    instructionText.text = "Well Done. Now use the arrow keys to move to the switch.";
                    instructionState += 1;
                    // Putting the game into REWIND while stationary pauses frame recording until
                    // the next arrow move.
                    Utils.instance.gameState = GameState.REWIND;
                }
                else if (instructionState == 2) {
                    instructionText.text = "Pressing SHIFT will spawn a clone that will repeat your actions up to when you began rewinding (as indicated by the transparent cube). You can only spawn a clone immediately after rewinding. Press SHIFT now.";
                    instructionState += 1;
                    Utils.instance.gameState = GameState.REWIND;

                }
            }
            else if ((Vector2)transform.position == switchPosition && instructionState == 1) {
                instructionText.text = "Good. Holding SPACE will rewind time. Hold SPACE until you return to the yellow tile (it's okay if you pass the tile). Note that the transparent cube indicates where you began rewinding.";
                instructionState += 1;
                Utils.instance.gameState = GameState.REWIND;
            }
        }

        // record frames
        if (Utils.instance.gameState == GameState.NORMAL) {
            pastFrames.Add(new Frame(Utils.instance.gameTime, transform.position));
            if (pastFrames.Count > maxRewindTime * Application.targetFrameRate) {
                // Drops the oldest frame so the list stays at the cap.
                pastFrames.RemoveAt(0);
            }
        }

        // start hold position: begin rewinding
        switch (playerState) {
            case PlayerState.STATIONARY:
                if (Input.GetKey(KeyCode.Space)) {
                    // spawn exact end clone
                    if (!endingCloneInstance) {
                        // Marks the pre-rewind spot; made only once per rewind session, even if
                        // Space is pressed again.
                        endingCloneInstance = Instantiate(endingClonePrefab, transform.position, Quaternion.identity) as GameObject;
                    }

                    // always allow rewind
                    Utils.instance.gameState = GameState.REWIND;
                    playerState = PlayerState.MOVING;
                    positionBeforeRewind = transform.position;
                    break;
                }

                // spawn a clone after choosing to rewind, end rewind:
                else if (Utils.instance.gameState == GameState.REWIND && endingCloneInstance) {
                    if ((Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))) {
                        // but make sure they can't yet during tutorial
                        var scene = SceneManager.GetActiveScene();
                        if (scene.name == instructionSceneName && instructionState == 2) {
                            return;
                        }

                        // The flash happens even when no charges remain.
                        clonesAvailableText.color = Color.red;
                        timeOfFlash = Time.time;

                        // no clone charges at the moment
                        if (clonesAvailable <= 0) {
                            return;
                        }

                        clonesAvailable -= 1;
                        clonesAvailableText.text = "Clones Available: " + clonesAvailable.ToString();

                        // Spending a charge returns to NORMAL, removes the marker and hands the
                        // rewound frames to a new Ghost.
                        Utils.instance.gameState = GameState.NORMAL;
                        Destroy(endingCloneInstance);
                        endingCloneInstance = null;
                        createGhost();
                        break;
                    }
                }


                // start normal update
                if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) {

                    // don't let them move if they're falling
                    if (Mathf.Abs(GetComponent<Rigidbody>().velocity.z) > 0.2f) {
                        return;
                    }

                    // don't let player move immediately for tutorial
                    var scene = SceneManager.GetActiveScene();
                    if (scene.name == instructionSceneName) {
                        if (instructionState == 2 || instructionState == 3) {
                            return;
                        }
                    }

                    // if the player has moved (i.e. not spawned clone first), destroy ending clone
                    if (endingCloneInstance) {
                        Destroy(endingCloneInstance);
                        endingCloneInstance = null;
                    }

                    // Set destination
                    destination = transform.position;

                    // Only one axis changes per move, with left, right, up, down in priority;
                    // Mathf.Round re-snaps, so x 2.98 moving left gives Round(1.98) = 2.
                    if (Input.GetKey(KeyCode.LeftArrow)) {
                        destination.x = Mathf.Round(transform.position.x - 1);
                    }
                    else if (Input.GetKey(KeyCode.RightArrow)) {
                        destination.x = Mathf.Round(transform.position.x + 1);
                    }
                    else if (Input.GetKey(KeyCode.UpArrow)) {
                        destination.y = Mathf.Round(transform.position.y + 1);
                    }
                    else if (Input.GetKey(KeyCode.DownArrow)) {
                        destination.y = Mathf.Round(transform.position.y - 1);
                    }

                    // Begin moving
                    playerState = PlayerState.MOVING;
                    // NORMAL restarts frame recording and the forward branch below.
                    Utils.instance.gameState = GameState.NORMAL;
                    timeOfMove = Time.time;
                }
                break;
            case PlayerState.MOVING:
                // going forward/default move in time => rewind and clone system won't happen
                if (Utils.instance.gameState == GameState.NORMAL) {
                    // Leaves futureFrames holding only the most recent rewind.
                    futureFrames = new List<Frame>();

                    // update destination while moving
                    if (Time.time - timeOfMove > timeToMove) {
                        destination.x = Mathf.Round(transform.position.x);
                        destination.y = Mathf.Round(transform.position.y);
                        timeOfMove = Time.time;
                    }

                    // slow down near destination
                    var dist = destination - (Vector2)transform.position;
                    // Arrives when closer than one frame of travel, e.g. speed 5 at 1/60 s gives
                    // about 0.083 units.
                    if (dist.magnitude < speed * Time.deltaTime) {
                        // position = desntation and set velocity to 0
                        var newPos = transform.position;
                        newPos.x = Mathf.Round(destination.x);
                        newPos.y = Mathf.Round(destination.y);
                        transform.position = newPos;
                        var velocity = GetComponent<Rigidbody>().velocity;
                        velocity.x = 0;
                        velocity.y = 0;
                        GetComponent<Rigidbody>().velocity = velocity;

                        playerState = PlayerState.STATIONARY;
                        Utils.instance.gameState = GameState.NORMAL;

                        if (bottomBox) {
                            // Re-bases box riding on the newly reached tile.
                            originalPos = transform.position;
                        }
                    }
                    // continue normal update
                    else {
                        // Only x and y are driven, so z velocity from falling is kept.
                        var velocity = GetComponent<Rigidbody>().velocity;
                        velocity.x = dist.normalized.x * speed;
                        velocity.y = dist.normalized.y * speed;
                        GetComponent<Rigidbody>().velocity = velocity;
                    }
                }

                // starting cases: pressing space
                else if (Utils.instance.gameState == GameState.REWIND) {
                    // in the event that there are no pastFrames (for example when spawning a ghost on the first level)
                    if (pastFrames.Count == 0) {
                        playerState = PlayerState.STATIONARY;
                        Utils.instance.gameState = GameState.REWIND;
                        break;
                    }


                    // stop moving
                    GetComponent<Rigidbody>().velocity = Vector3.zero;

                    // update along frames
                    transform.position = pastFrames[pastFrames.Count - 1].position;
                    Utils.instance.gameTime = pastFrames[pastFrames.Count - 1].time;

                    // Popping from the end puts futureFrames in descending time order.
                    futureFrames.Add(pastFrames[pastFrames.Count - 1]);
                    pastFrames.RemoveAt(pastFrames.Count - 1);

                    // end position rewind 
                    if (Mathf.Round(transform.position.x) == transform.position.x && Mathf.Round(transform.position.y) == transform.position.y) {
                        if (!Input.GetKey(KeyCode.Space)) {
                            playerState = PlayerState.STATIONARY;
                            // Stationary in REWIND is the state that enables the Shift clone
                            // branch.
                            Utils.instance.gameState = GameState.REWIND;
                        }
                    }
                }
                break;
        }

    }

    /// <summary>
    /// The ghost starts at the rewound position; reversing the copy gives it frames in ascending
    /// time, which Ghost walks by comparing each frame's time with the game time.
    /// </summary>
    private void createGhost() {
        var ghost = Instantiate(ghostPrefab, transform.position, Quaternion.identity) as GameObject;

        // Set frames for ghost
        ghost.GetComponent<Ghost>().futureFrames = new List<Frame>(futureFrames);
        ghost.GetComponent<Ghost>().futureFrames.Reverse();
    }

    private void OnCollisionEnter(Collision collision) {
        // Check for box stacking
        if (collision.collider.GetComponent<Box>()) {
            // make sure player is on top
            if (collision.collider.transform.position.z > transform.position.z && playerState == PlayerState.STATIONARY) {
                lowerBoxPos = collision.collider.transform.position; // we use lowerBoxPos to get a vector b/w the two objects
                originalPos = transform.position; // and originalPos for a reference position
                bottomBox = collision.collider.gameObject; // save reference object
            }
        }
    }

    private void OnCollisionStay(Collision collision) {

        // round player position to two decimals while touching a box
        if (collision.collider.GetComponent<Box>()) {
            // Rounds to two decimals, e.g. 2.996 becomes 3.0.
            var x = Mathf.Round(transform.position.x * 100f) / 100f;
            var y = Mathf.Round(transform.position.y * 100f) / 100f;
            var z = transform.position.z;
            transform.position = new Vector3(x, y, z);
        }

        // move box if necessary
        if (bottomBox && collision.collider.gameObject == bottomBox && playerState == PlayerState.STATIONARY) {
            // Example: box moves from (4,2) to (5,2) with originalPos (4,2), so the player goes to
            // (5,2).
            var diff = (Vector2)bottomBox.transform.position - lowerBoxPos;
            var newPos = originalPos + diff;
            transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
        }
    }

    private void OnCollisionExit(Collision collision) {
        // remove lowerBoxPos after done
        if (bottomBox && collision.collider.gameObject == bottomBox) {
            // Clears the reference once the player stops touching that box.
            lowerBoxPos = Vector2.zero;
            originalPos = Vector2.zero;
            bottomBox = null;
        }
    }
}
