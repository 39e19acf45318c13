/*
 * Drives the game loop through the string states in GameState. ChangeState either starts a run,
 * freezing and reinitialising the player and tunnel, or goes to the main menu, resetting the
 * camera and showing the menu; both paths restart the music. While running, Update adds to the
 * score according to difficulty. It raises the difficulty each time the tunnel's prefab counter
 * reaches a doubling threshold, and on a hit it freezes the tunnel and shows the after-game panel.
 * From there a left click respawns the player and tunnel, then waits until neither is respawning
 * before restarting; a right click goes back to the menu. Both clicks submit the score first.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour 
{
    
    public string nickName = "Anonymous";

    public Transform player;                               
    public Transform tunnelManager;
    public SoundManager soundManager;                      
    public CameraManager cameraManager;                    
    public int prefabCountThreshold;                       
    public int globalDiffModifier;                          
    public string startingState;

    TunnelManager tmScript;
    PlayerManager pmScript;

    int prevPrefabCount;
    bool awaitingInput;

    float currentScore;
    float highScore;

    Text text;
    ScoreManager hsController;
    PanelsManager panelsManagerScript;

    void Start()
    {
        // Seeds Unity's random generator from the clock so each session makes different random
        // choices.
        Random.seed = (int)System.DateTime.Now.Ticks;
        tmScript = tunnelManager.GetComponent<TunnelManager>();
        pmScript = player.GetComponent<PlayerManager>();
        hsController = gameObject.GetComponent<ScoreManager>();

        text = GameObject.Find("InGameScoreText").GetComponent<Text>();
        panelsManagerScript = GameObject.Find("UI").GetComponent<PanelsManager>();

        ChangeState(startingState);
    }

    public void ChangeState(string state)
    {
        GameState.CurrState = state;

        if (GameState.CurrState != GameState.MainMenu)
        {
            Cursor.visible = false;
            pmScript.ChangeState(ObjectState.Frozen);
            tmScript.ChangeState(ObjectState.Frozen);
            // Init and Run come after the freeze calls, so CurrState ends as Running rather than
            // the value passed in.
            Init();
            Run();
        }
        else
        {
            Cursor.visible = true;
            pmScript.ChangeState(ObjectState.MainMenu);
            tmScript.ChangeState(ObjectState.MainMenu);
            cameraManager.Reset();
            panelsManagerScript.ShowMenuPanel();
        }
        soundManager.PlayMusic(); 
    }

    public void Init()
    {
        globalDiffModifier = 0;
        prevPrefabCount = 0;
        prefabCountThreshold = 10;
    }

    public void Run()
    {
        GameState.CurrState = GameState.Running;
    }

    public void Restart()
    {
        pmScript.Init();
        pmScript.Run();
        tmScript.Init();
        tmScript.Run();
        soundManager.PlayMusic();
    }

    public void OnNickChange(InputField textInput)
    {
        nickName = textInput.text;
        textInput.text = nickName;
    }

	void Update()
    {
        switch (GameState.CurrState)
        {
            case GameState.Running:
                // The score grows by one per second at difficulty 0, by two per second at
                // difficulty 1, and so on.
                currentScore += Time.deltaTime * (globalDiffModifier + 1);
                if (pmScript.Hit)
                {
                    tmScript.Freeze();
                    GameState.CurrState = GameState.AwaitingInput;
                    panelsManagerScript.ShowAfterGamePanel(Mathf.Round(currentScore).ToString());
                    soundManager.StopMusic();
                    soundManager.PlayEffect(2);
                }
                else if (prevPrefabCount != tmScript.PrefabCounter)
                {
                    // The displayed score is refreshed only when the prefab counter changes.
                    text.text = Mathf.Round(currentScore).ToString();

                    prevPrefabCount = tmScript.PrefabCounter;
                    // The threshold doubles each time it is met: starting at 10, difficulty rises
                    // at counts 10, 20, 40, 80.
                    if (tmScript.PrefabCounter % prefabCountThreshold == 0)
                    {
                        prefabCountThreshold *= 2;
                        globalDiffModifier++;
                        tmScript.DiffModifier = globalDiffModifier;
                        // Whenever difficulty rises, the player's collision force is rescaled from
                        // the tunnel's current velocity.
                        pmScript.force = -20f * tmScript.velocity;
                    }
                }
                break;

            case GameState.AwaitingInput:
                if (Input.GetMouseButtonDown(0))
                {
                    SendScore();

                    currentScore = 0;

                    pmScript.Respawn();
                    tmScript.Respawn();
                    panelsManagerScript.HideAfterGamePanel();

                    // Restart waits for AwaitingThings so the respawn animations of both the
                    // player and the tunnel can finish first.
                    GameState.CurrState = GameState.AwaitingThings;
                }
                if (Input.GetMouseButtonDown(1))
                {
                    SendScore();
                    currentScore = 0;
                    ChangeState(GameState.MainMenu);
                }
                break;

            case GameState.AwaitingThings:
                if (pmScript.GetState() != ObjectState.Respawning && tmScript.GetState() != ObjectState.Respawning)
                {
                    Restart();
                    Init();
                    Run();
                }
                break;
        }
    }

    void SendScore()
    {
        // Only a score that beats this session's best is posted; highScore is held in memory only.
        if (currentScore > highScore)
        {
            highScore = currentScore;
            StartCoroutine(hsController.PostScores(nickName, Mathf.RoundToInt(highScore)));
            currentScore = 0;
        }
    }

}

/// <summary>
/// String constants naming the game phases; CurrState holds the current phase, which the camera,
/// sound and game managers all read.
/// </summary>
public static class GameState
{
    public const string Paused = "paused";
    public const string Running = "running";
    public const string AwaitingInput = "awaitinginput";
    public const string AwaitingThings = "awaitingthings";
    public const string MainMenu = "mainmenu";

    public static string CurrState = Paused;
}
