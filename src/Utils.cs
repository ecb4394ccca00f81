/*
 * Holds the shared game clock and game state that other scripts read through the static instance,
 * and drives the level interface. Start resets the state to REWIND and the clock to zero, and
 * labels the level with the scene name in every scene except "0". Each frame, Update shows the
 * clock, advances it only in NORMAL, marks a rewind in red while the player is moving, and then
 * checks the restart, menu and next-level keys. Scenes are named by number, and moving to the next
 * level wraps around after the last one.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum GameState
{
    NORMAL,
    REWIND
};

public class Utils : MonoBehaviour
{
    public static Utils instance;
    public float gameTime;
    public GameObject canvas;
    public KeyCode restartKey = KeyCode.R;
    /// <summary>
    /// Starting in REWIND keeps the clock at zero until the state is set to NORMAL.
    /// </summary>
    public GameState gameState = GameState.REWIND;
    /// <summary>
    /// Valid scene numbers are 0 to 35; next-level loading wraps modulo this.
    /// </summary>
    private int numScenes = 36;

    void Start()
    {
        gameState = GameState.REWIND;
        // Set in Start, not Awake, so scripts that read instance must run after this point.
        instance = this;
        gameTime = 0;
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName != "0")
        {
            canvas = GameObject.Find("Canvas");
            GameObject levelTextGameObj = canvas.transform.Find("LevelText").gameObject;
            Text levelText = levelTextGameObj.GetComponent<Text>();
            levelText.text = "Level " + sceneName;

        }
    }

    void Awake()
    {
        // TimeObject's history cap is counted in frames against this target, so here it is
        // maxRewindTime times 200.
        Application.targetFrameRate = 200;
    }

    // Update is called once per frame
    void Update()
    {
        Scene scene = SceneManager.GetActiveScene();
        string sceneName = scene.name;

        // Update my game time
        if (sceneName != "0")
        {
            GameObject gameTimeTextGameObj = canvas.transform.Find("GameTimeText").gameObject;
            Text gameTimeText = gameTimeTextGameObj.GetComponent<Text>();
            // The invariant culture makes the separator '.', and the format always includes it, so
            // IndexOf never returns -1.
            string s = gameTime.ToString("0.0######", CultureInfo.InvariantCulture);
            // Keeps one digit after the decimal point: 3.14159 reads "3.1s" and 12 reads "12.0s".
            gameTimeText.text = s.Substring(0, s.IndexOf('.') + 2) + "s";
            gameTimeText.color = Color.white;
        }

        switch (gameState)
        {
            case GameState.NORMAL:
                // This method only moves the clock forward, and only in NORMAL.
                gameTime += Time.deltaTime;
                break;
            case GameState.REWIND:
                if (sceneName != "0")
                {
                    string isRewindingStr = string.Empty;
                    Color textColor = Color.white;
                    // Overwrites the label set above, adding a red " - REWINDING" while the player
                    // state is MOVING.
                    if (PlayerControl.instance.playerState == PlayerState.MOVING)
                    {
                        isRewindingStr = " - REWINDING";
                        textColor = Color.red;
                    }
                    GameObject gameTimeTextGameObj = canvas.transform.Find("GameTimeText").gameObject;
                    Text gameTimeText = gameTimeTextGameObj.GetComponent<Text>();
                    string s = gameTime.ToString("0.0######", CultureInfo.InvariantCulture);
                    gameTimeText.text = s.Substring(0, s.IndexOf('.') + 2) + "s" + isRewindingStr;
                    gameTimeText.color = textColor;
                }
                break;
            default:
                break;
        }

        // Control Keys
        if (Input.GetKeyDown(restartKey))
        {
            Scene sceneRestart = SceneManager.GetActiveScene();
            SceneManager.LoadScene(sceneRestart.name);
            // Returning skips the other key checks after a scene load in the same frame.
            return;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            SceneManager.LoadScene("0");
            return;
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Scene sceneEnter = SceneManager.GetActiveScene();
            // Enter always advances from scene "0", but advances from a level only once the player
            // is in the goal.
            if (sceneEnter.name == "0" || PlayerControl.instance.inGoal)
            {
                int curSceneNum;
                // A name that fails to parse leaves 0, so the next scene is "1"; from scene 35,
                // (35 + 1) % 36 gives scene "0".
                int.TryParse(SceneManager.GetActiveScene().name, out curSceneNum);
                string nextScene = ((curSceneNum + 1) % numScenes) + "";
                SceneManager.LoadScene(nextScene);
            }
        }
    }
    
    public void loadLevel(string level)
    {
        int newLevel;
        // A level that is not an integer, or is outside 0 to numScenes - 1, is ignored without
        // loading anything.
        if(int.TryParse(level, out newLevel))
        {
            if (newLevel >= 0 && newLevel < numScenes)
            {
                SceneManager.LoadScene(level);
            }
        }
    }
}
