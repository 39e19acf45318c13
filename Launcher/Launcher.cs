// The start: it does the host's part that the Unity engine and the game's scene do. It builds the scene in
// code with the project's own components and their inspector values (blank placeholders for art), runs
// frames, turns typed commands into the mouse and the scene's UI events, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds the scene's main components once Build has made them, so Execute can drive them and Screen
/// can read them back.
/// </summary>
public class Launcher
{
    public GameObject obstacles;
    public TunnelManager tunnel;
    public PlayerManager player;
    public CameraManager cameraManager;
    public SoundManager sound;
    public PanelsManager panels;
    public OptionsManager options;
    /// <summary>
    /// The same mixer object is handed to the options script, so Screen can read back the levels
    /// that script sets.
    /// </summary>
    public AudioMixer mixer;
    public GameManager game;
    public ScoreManager scores;

    /// <summary>Usage: Launcher [quality level, 0 to 5; default 5]. Commands come from standard input.</summary>
    public static void Main(string[] args)
    {
        // The quality level goes through int.Parse, so a non-numeric argument throws before any
        // scene exists.
        Launcher launcher = Build(args.Length > 0 ? int.Parse(args[0]) : 5);
        Console.WriteLine(launcher.Screen());
        string line;
        // Reading stops at end of input or when Execute returns false for "quit"; the screen is
        // printed once here and after that by Execute.
        while ((line = Console.ReadLine()) != null && launcher.Execute(line))
        {
        }
    }

    /// <summary>Builds the scene and runs its first frame.</summary>
    public static Launcher Build(int quality)
    {
        // Clears the engine's object, component, coroutine and contact lists, so nothing from an
        // earlier Build takes part in this scene's frames.
        Engine.NewScene();
        // Set before the first Frame, which is where the scripts' Awake and Start run.
        QualitySettings.SetQualityLevel(quality);
        var s = new Launcher();

        var soundObject = new GameObject("SoundManager");
        s.sound = soundObject.AddComponent<SoundManager>();
        s.sound.musicSource = soundObject.AddComponent<AudioSource>();
        s.sound.effectsSource = soundObject.AddComponent<AudioSource>();
        // Six clips in this array order: menu_intro, menu_loop, game1_intro, game1_loop,
        // game2_intro, game2_loop; each intro lasts 4 s and each loop 8 s.
        s.sound.musicClips = new[] { "menu", "game1", "game2" }.SelectMany(n => new[] { Clip(n + "_intro", 4), Clip(n + "_loop", 8) }).ToArray();
        // Five half-second effect clips, indexed 0 to 4 in this order.
        s.sound.effectClips = new[] { "unused", "flip", "crash", "respawn", "wall_change" }.Select(n => Clip(n, 0.5f)).ToArray();

        var ui = new GameObject("UI");
        s.panels = ui.AddComponent<PanelsManager>();
        s.options = ui.AddComponent<OptionsManager>();
        s.panels.menuPanel = Make("MenuPanel", ui, 0, 0, 0);
        s.panels.optionsPanel = Make("OptionsPanel", ui, 0, 0, 0);
        s.options.mainMixer = s.mixer = new AudioMixer();
        // Both volume sliders span -40 to 0 dB and start at 0; the sensitivity slider spans 1 to
        // 20 and starts at 10, the same as the player's own value set below.
        s.options.musicLvl = Slider(s.panels.optionsPanel, "MusicSlider", -40, 0, 0);
        s.options.sfxLvl = Slider(s.panels.optionsPanel, "SfxSlider", -40, 0, 0);
        s.options.sensitivity = Slider(s.panels.optionsPanel, "SensitivitySlider", 1, 20, 10);
        s.panels.hsPanel = Make("HSPanel", ui, 0, 0, 0);
        // This Text is the panel's first child, which is where Child looks for it in Screen.
        Make("HSPanelText", s.panels.hsPanel, 0, 0, 0).AddComponent<Text>();
        s.panels.creditsPanel = Make("CreditsPanel", ui, 0, 0, 0);
        // The only panel switched off here; the others start active.
        s.panels.creditsPanel.SetActive(false);
        s.panels.inGameScorePanel = Make("InGameScorePanel", ui, 0, 0, 0);
        // Also the panel's first child, read by Child; it starts at "0".
        Make("InGameScoreText", s.panels.inGameScorePanel, 0, 0, 0).AddComponent<Text>().text = "0";
        s.panels.afterGamePanel = Make("AfterGamePanel", ui, 0, 0, 0);
        s.panels.highScoreText = Make("HighScoreText", s.panels.afterGamePanel, 0, 0, 0).AddComponent<Text>();
        s.panels.nameInputLabel = Make("NameInput", s.panels.afterGamePanel, 0, 0, 0).AddComponent<InputField>();

        s.obstacles = new GameObject("Obstacles");
        var pooler = s.obstacles.AddComponent<ObjectPoolerScript>();
        pooler.pooledAmount = 4;
        pooler.pooledObject = ObstacleBranch();
        s.obstacles.AddComponent<ObstaclesMasterPoolerManager>();

        var tunnelObject = new GameObject("Tunnel");
        s.tunnel = tunnelObject.AddComponent<TunnelManager>();
        for (int i = 0; i < 4; i++)
        {
            // Segments sit 50 apart at z 1, 51, 101 and 151 (50 * i + 1 for i = 0 to 3); each
            // holds a "Walls" child, the name ObstaclesInTunnel skips when it lists obstacles.
            Make("Walls", Make("Segment" + i, tunnelObject, 0, 0, 50 * i + 1), 0, 0, 0);
        }
        s.tunnel.prefabsHost = s.obstacles.transform;
        // 30 units a second toward -z; with the fixed 1/60 s frame this is 0.5 units per frame,
        // and Screen reports its magnitude as speed 30.0.
        s.tunnel.velocity = new Vector3(0, 0, -30);
        s.tunnel.offset = new Vector3(0, 0, 200);
        s.tunnel.deathZoneNormal = -49;
        s.tunnel.deathZoneRespawn = 175;
        s.tunnel.respawnTime = 1;
        s.tunnel.treshold = 4;
        s.tunnel.startingState = "mainmenu";

        // The player's y of -4.07 is the same height as the floor blocks' centres in
        // ObstacleBranch.
        var playerObject = Make("Player", null, 0, -4.07f, 0);
        s.player = playerObject.AddComponent<PlayerManager>();
        s.player.startingState = "mainmenu";
        s.player.force = new Vector3(0, 0, 600);
        s.player.sensitivity = 10;
        s.player.flipTime = 0.5f;
        s.player.respawnTime = 1;
        s.player.gravityStrength = 9.81f;
        // Kinematic, so StepPhysics neither applies gravity to it nor moves it; its colliders
        // still raise OnCollisionEnter, since that check only needs a Rigidbody with
        // detectCollisions on.
        playerObject.AddComponent<Rigidbody>().isKinematic = true;
        s.options.player = playerObject;
        // This collider finds the Player's Rigidbody through attachedRigidbody, which walks up the
        // parents; Screen reports the player as "shattered" while this object is inactive.
        Make("Player_Whole", playerObject, 0, 0, 0).AddComponent<BoxCollider>();
        GameObject destroyed = Make("Player_Destroyed", playerObject, 0, 0, 0);
        destroyed.AddComponent<DestructionManager>().rebuildTime = 1;
        for (int i = 0; i < 4; i++)
        {
            // Four pieces in a 2 by 2 grid: i % 2 - 0.5 gives x -0.5, 0.5, -0.5, 0.5, and the
            // integer i / 2 - 0.5 gives y -0.5, -0.5, 0.5, 0.5.
            var piece = Make("Piece" + i, destroyed, i % 2 - 0.5f, i / 2 - 0.5f, 0).AddComponent<Rigidbody>();
            // Kinematic, so StepPhysics leaves each piece where it is until something clears
            // isKinematic.
            piece.isKinematic = true;
            piece.useGravity = piece.detectCollisions = false;
        }

        // Starts above and behind the player, at (0, -2, -8).
        GameObject cameraObject = Make("Main Camera", null, 0, -2, -8);
        s.cameraManager = cameraObject.AddComponent<CameraManager>();
        s.cameraManager.vectorSpeed = 5;
        s.cameraManager.rotationSpeed = 5;
        s.cameraManager.followTarget = playerObject.transform;
        cameraObject.AddComponent<Bloom>();
        cameraObject.AddComponent<Antialiasing>();

        var manager = new GameObject("GameManager");
        s.game = manager.AddComponent<GameManager>();
        s.game.player = playerObject.transform;
        s.game.tunnelManager = tunnelObject.transform;
        s.game.soundManager = s.sound;
        s.game.cameraManager = s.cameraManager;
        s.game.startingState = "mainmenu";
        s.scores = manager.AddComponent<ScoreManager>();
        // Both use port 8080 on this machine, which is ScoreServer's default, and end in "?" so a
        // query can follow; these two paths are the ones ScoreServer answers.
        s.scores.addScoreURL = "http://localhost:8080/index.php?";
        s.scores.highscoreURL = "http://localhost:8080/displayunity.php?";

        // The first frame runs Awake, Start and Update for the behaviours on active objects, so
        // the caller gets the scene in its starting state.
        Engine.Frame();
        return s;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // The clip is mono at 44100 samples a second, so its length is seconds * 44100 samples: 4
        // s gives 176400 and 0.5 s gives 22050.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z)
    {
        var made = new GameObject(name);
        // A null parent leaves the object at the root; passing false keeps the given position
        // local to the parent.
        made.transform.SetParent(parent?.transform, false);
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static Slider Slider(GameObject panel, string name, float min, float max, float value)
    {
        var slider = Make(name, panel, 0, 0, 0).AddComponent<Slider>();
        // The range is set before the value because a Unity Slider clamps its value to its range:
        // a value of 10 set under the default 0 to 1 range would end up as 1.
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// The pooler's template: three tiers of three obstacles. An obstacle is an empty parent with one block
    /// that closes part of the tunnel's cross-section; the last tier's blocks move.
    /// </summary>
    static GameObject ObstacleBranch()
    {
        var branch = new GameObject("ObstacleBranch");
        // Inactive, so the template's own scripts get no Awake or Update, because Frame skips
        // objects that are not active in the hierarchy.
        branch.SetActive(false);
        GameObject[] tiers = { Make("Tier0", branch, 0, 0, 0), Make("Tier1", branch, 0, 0, 0), Make("Tier2", branch, 0, 0, 0) };
        // In tier 0, the two floor halves are 9.5 wide and centred at x -4.75 and 4.75, so
        // together they cover x -9.5 to 9.5; the left wall is 8.14 high at x -9.5 and covers y
        // -4.07 to 4.07.
        Block(tiers[0], "HalfBottomLeft", -4.75f, -4.07f, 9.5f, 1);
        Block(tiers[0], "HalfBottomRight", 4.75f, -4.07f, 9.5f, 1);
        Block(tiers[0], "LeftWall", -9.5f, 0, 1, 8.14f);
        Block(tiers[1], "FullBottom", 0, -4.07f, 19, 1);
        // The corner block spans x -9.5 to -0.5 and y -4.57 to 0.57; the next block is 12.67 wide
        // at x -3.17, so it spans about x -9.5 to 3.17, two thirds of the 19-wide floor.
        Block(tiers[1], "BottomLeftCorner", -5, -2, 9, 5.14f);
        Block(tiers[1], "TwoThirdsBottom", -3.17f, -4.07f, 12.67f, 1);
        // Each of these gets a target position, a move time and a turn speed about z: the cube's
        // target is x 6 with move time 1, and the bar's target is y 4.07 with move time 2 and turn
        // speed 0.
        Swing(Block(tiers[2], "SlidingCube", -6, -4.07f, 3, 3), 6, -4.07f, 1, 90);
        Swing(Block(tiers[2], "SlidingLeftCube", -9.5f, -2.5f, 2, 3), -9.5f, 2.5f, 0.8f, 90);
        Swing(Block(tiers[2], "RisingBar", 0, -4.07f, 19, 1), 0, 4.07f, 2, 0);
        return branch;
    }

    static GameObject Block(GameObject tier, string name, float x, float y, float width, float height)
    {
        // The named object is an empty parent at the origin, and the collider sits on its child
        // "Block" at (x, y); that is why Screen reads the first child's collider.
        GameObject block = Make("Block", Make(name, tier, 0, 0, 0), x, y, 0);
        // The tag goes on the object that has the collider, which is the object a Collision
        // reports.
        block.tag = "Obstacle";
        block.AddComponent<BoxCollider>().size = new Vector3(width, height, 2);
        return block;
    }

    static void Swing(GameObject block, float x, float y, float moveTime, float turnSpeed)
    {
        var anim = block.AddComponent<ObstacleAnimManager>();
        anim.positionTo = new Vector3(x, y, 0);
        anim.moveTime = moveTime;
        anim.rotationVector = new Vector3(0, 0, 1);
        anim.rotationSpeed = turnSpeed;
    }

    /// <summary>Runs one command and prints the screen; false when the command ends the game.</summary>
    public bool Execute(string line)
    {
        // A null separator array splits on whitespace; with empty entries removed, a blank line
        // gives no words and returns without printing anything.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string command = words[0];
        // NaN marks a missing first number, and the second defaults to 1, so "mouse 5" runs one
        // frame. Only words 1 and 2 are parsed, so "mouse -3 20 x" reads -3 and 20 and ignores x;
        // "nick" skips parsing because the rest of its line is a name.
        float[] numbers = { float.NaN, 1 };
        for (int i = 1; i < Math.Min(words.Length, 3) && command != "nick"; i++)
        {
            // The invariant culture makes "0.5" parse with a dot on any machine; the first word
            // that fails to parse stops the command.
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
            {
                Engine.output.WriteLine("bad number: " + words[i]);
                return true;
            }
        }
        string panel = command switch
        {
            "play" or "options" or "scores" or "credits" => "menu",
            "music" or "sfx" or "sensitivity" => "options",
            "nick" => "after-game",
            _ => null,
        };
        // For a command with no panel this picks the after-game panel, but the check below only
        // uses the result when panel is set.
        GameObject shown = panel == "menu" ? panels.menuPanel : panel == "options" ? panels.optionsPanel : panels.afterGamePanel;
        // A panel command is refused while its panel is hidden, e.g. "music -10" while the menu
        // shows.
        if (panel != null && !shown.activeInHierarchy)
        {
            Engine.output.WriteLine(command + ": not on screen now (it is on the " + panel + " panel)");
            return true;
        }
        switch (command)
        {
            case "quit":
                return false;
            case "play":
                game.ChangeState(GameState.Running);
                panels.ShowInGamePanel();
                break;
            case "options":
                panels.HandleOptionsPanel();
                break;
            case "scores":
                panels.HandleHSPanel();
                scores.ShowHS();
                break;
            case "credits":
                panels.HandleCreditsPanel();
                break;
            case "music" when !float.IsNaN(numbers[0]):
                // The slider takes the value first, and then the handler is called with no
                // argument, as when the slider is dragged.
                options.musicLvl.value = numbers[0];
                options.SetMusicLevel();
                break;
            case "sfx" when !float.IsNaN(numbers[0]):
                options.sfxLvl.value = numbers[0];
                options.SetSfxLevel();
                break;
            case "sensitivity" when !float.IsNaN(numbers[0]):
                options.sensitivity.value = numbers[0];
                options.SetSensitivity();
                break;
            case "nick":
                // Substring(4) drops the word "nick" from the trimmed line and keeps the inner
                // spaces, so "  nick  Blue Fox " becomes "Blue Fox"; a bare "nick" gives an empty
                // name.
                panels.nameInputLabel.text = line.Trim().Substring(4).Trim();
                game.OnNickChange(panels.nameInputLabel);
                break;
            case "mouse" when !float.IsNaN(numbers[0]) && IsCount(numbers[1]):
                // Mouse X holds the value for the given number of frames and is then set back to
                // 0; "mouse 3 0" runs no frame at all.
                Engine.SetMouseX(numbers[0]);
                Frames((int)numbers[1]);
                Engine.SetMouseX(0);
                break;
            case "click" when numbers[0] == 0 || numbers[0] == 1:
                // PressMouseButton marks the button for the next Frame only, so one frame is run
                // to deliver the click.
                Engine.PressMouseButton((int)numbers[0]);
                Frames(1);
                break;
            case "wait" when IsCount(numbers[0]):
                Frames((int)numbers[0]);
                break;
            // Reached when a guard above fails: a missing number, a count that is negative or not
            // whole, or a button other than 0 or 1, as in "wait" or "click 2".
            case "music" or "sfx" or "sensitivity" or "mouse" or "click" or "wait":
                Engine.output.WriteLine("bad number in: " + line.Trim() + " (see the README for each command's numbers)");
                return true;
            default:
                Engine.output.WriteLine("unknown command: " + command);
                return true;
        }
        Engine.output.WriteLine(Screen());
        return true;
    }

    /// <summary>
    /// True only for whole numbers from 0 up: 3 passes, 3.5 leaves 0.5 and fails, -1 fails, and NaN
    /// fails the first test.
    /// </summary>
    static bool IsCount(float n) => n >= 0 && n % 1 == 0;

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>What the screen shows, in a few lines.</summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        Vector3 at = player.transform.position;
        // The player is shattered when Player_Whole is inactive; otherwise a null Location is
        // reported as the start.
        string where = !player.transform.FindChild("Player_Whole").gameObject.activeSelf ? "shattered" : player.Location == null ? "at the start" : "on the " + player.Location + " wall";
        var effects = new Behaviour[] { cameraManager.GetComponent<Bloom>(), cameraManager.GetComponent<Antialiasing>() }.Where(e => e.enabled);
        // The z angle is rounded before the % 360, so 359.7 rounds to 360 and shows as 0.
        screen.AppendLine($"state {GameState.CurrState} | player {where} at {at} | camera z {Math.Round(cameraManager.transform.rotation.eulerAngles.z) % 360}"
            + ", effects: " + (effects.Any() ? string.Join(", ", effects.Select(e => e.GetType().Name)) : "none"));

        // A local helper: a hidden panel adds nothing to the line.
        string Shown(GameObject panel, string text) => panel.activeInHierarchy ? " [" + text + "]" : "";
        // The options text shows the sliders' values but the player's own sensitivity, so it shows
        // whether the setting reached the player.
        screen.AppendLine("panels:" + Shown(panels.menuPanel, "menu") + Shown(panels.optionsPanel, Invariant($"options: music {options.musicLvl.value} dB, sfx {options.sfxLvl.value} dB, player sensitivity {player.sensitivity}"))
            + Shown(panels.hsPanel, "high scores: " + Child(panels.hsPanel).text.Replace("\n", " / "))
            + Shown(panels.creditsPanel, "credits")
            + Shown(panels.inGameScorePanel, "score " + Child(panels.inGameScorePanel).text)
            + Shown(panels.afterGamePanel, "after game: score " + panels.highScoreText.text + ", name field \"" + panels.nameInputLabel.text + "\""));

        screen.AppendLine(Invariant($"tunnel speed {tunnel.velocity.magnitude:F1} | segments passed {tunnel.PrefabCounter}"));
        // Keeps the obstacles whose collider box still reaches past 0.5 behind the player's z,
        // nearest first by the box's near edge, and shows at most two; with the player at z 0, a
        // 2-deep block centred at z 10 spans z 9 to 11 and is listed.
        var ahead = ObstaclesInTunnel()
            .Select(o => (o.name, box: o.GetChild(0).GetComponent<BoxCollider>().bounds))
            .Where(o => o.box.max.z > at.z - 0.5f).OrderBy(o => o.box.min.z).Take(2)
            .Select(o => Invariant($"{o.name} at z {o.box.center.z:F1} blocks x {o.box.min.x:F1}..{o.box.max.x:F1}, y {o.box.min.y:F1}..{o.box.max.y:F1}"));
        screen.AppendLine("ahead: " + (ahead.Any() ? string.Join("; ", ahead) : "nothing"));

        AudioSource music = sound.musicSource;
        screen.Append("music " + (music.clip == null ? "none" : music.clip.name + (music.isPlaying ? music.loop ? " (looping)" : " (playing)" : " (stopped)")));
        // A level appears only when GetFloat reports it; when neither does, the mixer part is left
        // off.
        string levels = (mixer.GetFloat("musicVol", out float musicVol) ? Invariant($" music {musicVol} dB") : "")
            + (mixer.GetFloat("sfxVol", out float sfxVol) ? Invariant($" sfx {sfxVol} dB") : "");
        screen.Append(levels == "" ? "" : " | mixer" + levels);
        return screen.ToString();
    }

    /// <summary>The obstacles placed in the tunnel's segments and in use.</summary>
    public IEnumerable<Transform> ObstaclesInTunnel()
    {
        // Walks two levels, from the tunnel to its segments to their children, and leaves out each
        // segment's "Walls" and anything not active in the hierarchy.
        return tunnel.transform.Cast<Transform>().SelectMany(segment => segment.Cast<Transform>())
            .Where(o => o.name != "Walls" && o.gameObject.activeInHierarchy);
    }

    /// <summary>The text a panel shows.</summary>
    public static Text Child(GameObject panel) => panel.transform.GetChild(0).GetComponent<Text>();

    /// <summary>
    /// Formats with the invariant culture so decimals print with a dot on any machine.
    /// </summary>
    static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
}
