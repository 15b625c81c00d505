// The start: plays the part of the Unity engine's player. It builds the scenes that the editor would
// hold, runs the frames, and turns typed commands into clicks, button presses and waits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Static harness: BuildGame fills Director, Board, Ui and Buttons, and Command, Click, Press and
/// Screen read them. Start must run before any of those, because Screen dereferences Director and
/// Board unless an end scene is showing.
/// </summary>
public static class Play
{
    /// <summary>
    /// Command returns this for any line that matches none of its three forms.
    /// </summary>
    const string Usage = "usage: click ROW COLUMN | press move|attack|execute|close|cancel|finish|yes|no | wait SECONDS";
    /// <summary>
    /// Serves twice: as the radius of every tile's trigger collider, and as the ground distance
    /// within which On counts a unit or cursor as standing on a tile.
    /// </summary>
    const float TileRadius = 0.43f;
    /// <summary>
    /// Each tile prefab casts its index here to HexTileController.TileType, so the order of this
    /// array decides which enum value each prefab gets.
    /// </summary>
    static readonly string[] TileTypes = { "None", "River", "Wasteland", "Water", "Desert", "Gold", "Lake", "Coal" };
    // Name, max HP, attack min and max, reach; the index is the type number - 1.
    static readonly (string name, int hp, int min, int max, int reach)[] Units =
    {
        ("Dog", 10, 3, 5, 1), ("Foot", 12, 3, 5, 1), ("Lich", 9, 3, 6, 2), ("Grunt", 14, 4, 6, 1),
        ("Golem", 18, 2, 4, 1), ("Wizard", 8, 4, 7, 3), ("Hero", 15, 4, 7, 1)
    };

    /// <summary>The player's five unit types, then the king's type.</summary>
    public static int[] LineUp = { 1, 2, 3, 4, 7, 7 };
    /// <summary>
    /// Set by BuildGame. Screen reads it only while no EndSceneController is active.
    /// </summary>
    public static GameSceneDirector Director;
    /// <summary>
    /// Command checks this for null before it indexes rows and columns with it.
    /// </summary>
    public static TileMapCreater Board;
    /// <summary>
    /// Every object made through Shown, in creation order, so Screen lists the visible ones in a
    /// stable order.
    /// </summary>
    static readonly List<(string name, GameObject ui)> Ui = new List<(string, GameObject)>();
    /// <summary>
    /// Keyed by the typed name, so a later Button with the same name would replace the earlier
    /// entry. Press invokes the stored method name on the handler by reflection.
    /// </summary>
    static readonly Dictionary<string, (GameObject button, object handler, string method)> Buttons =
        new Dictionary<string, (GameObject, object, string)>();

    public static void Main(string[] args)
    {
        // Any arguments at all must be exactly six integers from 1 to 7, and the sixth must be one
        // of the first five. For example, "1 2 3 4 5 3" passes, while "1 2 3 4 5 6" fails because
        // 6 is not among the first five.
        if (args.Length > 0 && (args.Length != 6 || !args.All(a => int.TryParse(a, out var t) && t >= 1 && t <= 7) || !args.Take(5).Contains(args[5])))
        {
            Console.WriteLine("usage: dotnet run --project play [-- TYPE TYPE TYPE TYPE TYPE KING], types 1 to 7, the king one of the five");
            return;
        }
        if (args.Length > 0)
        {
            // Parsing cannot fail here because the check above already parsed every argument.
            LineUp = args.Select(int.Parse).ToArray();
        }
        Start();
        Console.WriteLine(Screen());
        string line;
        // The quit flag is tested before reading, so no further line is consumed once a script has
        // requested quit. End of input also ends the loop.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(line));
        }
        if (Application.quitRequested)
        {
            Console.WriteLine("Application.Quit: the game has ended.");
        }
    }

    /// <summary>Registers the scene builders, loads GameScene and runs its first frame.</summary>
    public static void Start()
    {
        // Both end scenes share one builder, so the scene name in Screen's header is what tells
        // them apart.
        SceneManager.builders["GameScene"] = BuildGame;
        SceneManager.builders["WinScene"] = SceneManager.builders["LoseScene"] = BuildEnd;
        // Frame awakens and starts scripts at its beginning and calls SceneManager.LoadPending
        // only at its end. Two frames therefore run before the first Screen is printed.
        SceneManager.LoadScene("GameScene");
        Engine.Frame();
        Engine.Frame();
    }

    public static string Command(string line)
    {
        // Empty entries are dropped, so repeated spaces between words still parse.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // An out-of-range row or column falls through to Usage instead of reaching Board.GetTile.
        if (w.Length == 3 && w[0] == "click" && int.TryParse(w[1], out var r) && int.TryParse(w[2], out var c) && Board != null
            && r >= 0 && r < Board.GetLength0() && c >= 0 && c < Board.GetLength1())
        {
            Click(r, c);
        }
        else if (w.Length == 2 && w[0] == "press")
        {
            // A hidden or unknown button runs no frame and leaves the game unchanged.
            if (!Press(w[1]))
            {
                return $"{w[1]} is not shown.";
            }
        }
        else if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s >= 0)
        {
            Engine.Run(s);
        }
        else
        {
            return Usage;
        }
        // Every accepted command answers with the screen as it stands after its frames.
        return Screen();
    }

    /// <summary>A mouse click, for one frame, on the screen point over sorted board tile (r, c).</summary>
    public static void Click(int r, int c)
    {
        // Engine.Click holds the mouse down for exactly one frame at the camera projection of the
        // tile's world position.
        Engine.Click(Camera.main.WorldToScreenPoint(Board.GetTile(r, c).transform.position));
    }

    /// <summary>Presses a button that is shown, calling its handler; false when it is not shown.</summary>
    public static bool Press(string name)
    {
        // Uses Unity-style equality, so a destroyed button counts as null. A button under an
        // inactive parent, such as move inside the hidden info panel, also counts as not shown.
        if (!Buttons.TryGetValue(name, out var b) || b.button == null || !b.button.activeInHierarchy)
        {
            return false;
        }
        // The handler is called directly and not through a click. One frame then follows so that
        // Update and any coroutines the handler started get to run.
        Engine.Send(b.handler, b.method);
        Engine.Frame();
        return true;
    }

    /// <summary>
    /// Builds the text the player sees: a header with the time and scene name, then either the
    /// match result or the board rows and the visible UI.
    /// </summary>
    public static string Screen()
    {
        var s = new StringBuilder($"time {Time.time:0.00}s, scene {SceneManager.GetActiveScene().name}\n");
        // Once an end scene is active, Screen reports the result and returns before touching the
        // board.
        var end = Object.FindObjectsOfType<EndSceneController>().FirstOrDefault();
        if (end != null)
        {
            return s.Append($"result: {(end._isWin ? "win" : "lose")}, your line-up {string.Join(" ", end._unitTypeNumbers)}").ToString();
        }
        s.AppendLine($"turns: player {Director.GetPlayerTurn()}, opponent {Director.GetOpponentTurn()}");
        for (int r = 0; r < Board.GetLength0(); r++)
        {
            var row = new StringBuilder();
            for (int c = 0; c < Board.GetLength1(); c++)
            {
                var tile = Board.GetTile(r, c);
                // Slots holding the _rabbish placeholder are not tiles and are skipped. A row with
                // no real tile is left out entirely.
                if (tile != Board._rabbish)
                {
                    // Example of one cell: " 3:Desert    you:Hero 15hp*     |", with the name
                    // padded to 9 characters and the standing padded to 15.
                    row.Append($" {c}:{tile.name,-9} {Standing(tile),-15}|");
                }
            }
            if (row.Length > 0)
            {
                s.AppendLine($"{r}:{row}");
            }
        }
        s.Append("shown:");
        // Each entry shows its name, plus its text, fill amount or texture name when it has the
        // matching component.
        foreach (var (name, ui) in Ui.Where(u => u.ui.activeInHierarchy))
        {
            var text = ui.GetComponent<Text>();
            var bar = ui.GetComponent<Image>();
            var picture = ui.GetComponent<RawImage>();
            s.Append($" [{name}{(text != null ? $" '{text.text}'" : "")}{(bar != null ? $" {bar.fillAmount:0.00}" : "")}{(picture != null ? $" {picture.texture?.name}" : "")}]");
        }
        return s.ToString();
    }

    /// <summary>
    /// A unit on the tile wins over a cursor. Player 1 shows as "you", any other player as "cpu",
    /// and "*" marks a king. Only active objects are searched, so the prefabs under the inactive
    /// Prefabs object never appear.
    /// </summary>
    static string Standing(GameObject tile)
    {
        var unit = Object.FindObjectsOfType<UnitController>().FirstOrDefault(u => On(u, tile));
        if (unit != null)
        {
            var b = unit.GetComponent<BattleController>();
            return $"{(unit.GetPlayer() == 1 ? "you" : "cpu")}:{b.Name()} {b.HP()}hp{(b._isKing ? "*" : "")}";
        }
        return Object.FindObjectsOfType<Collider>().Any(c => c.tag == "Cursor" && On(c, tile)) ? "cursor" : "";
    }

    /// <summary>
    /// Compares only the x and z offsets and ignores height. Example: an offset of (0.3, 5, 0.3)
    /// gives 0.18, which is below 0.43² = 0.1849, so the component is on the tile.
    /// </summary>
    static bool On(Component c, GameObject tile)
    {
        var d = c.transform.position - tile.transform.position;
        return d.x * d.x + d.z * d.z < TileRadius * TileRadius;
    }

    static void BuildGame()
    {
        // Clearing first keeps the lists of a previous scene from being shown or pressed.
        Ui.Clear();
        Buttons.Clear();
        var prefabs = new GameObject("Prefabs");
        // Inactive, so its children are never awakened, updated or found. Instantiate copies keep
        // their own active flag and have no parent, so they are active.
        prefabs.SetActive(false);
        // MainCamera is the tag by which Unity's Camera.main finds the camera that Click projects
        // through.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);

        var tiles = TileTypes.Select((type, i) =>
        {
            var tile = Child(type, prefabs, "Tile");
            var collider = tile.AddComponent<Collider>();
            collider.radius = TileRadius;
            collider.isTrigger = true;
            Set(tile.AddComponent<HexTileController>(), "_tileType", (HexTileController.TileType)i);
            return tile;
        }).ToArray();
        var units = Units.Select((u, i) =>
        {
            var unit = Child(u.name, prefabs, "Unit");
            // Type i + 1 matches the rule that a type number minus one is its index in Units.
            unit.AddComponent<UnitController>()._type = (UnitController.TYPE)(i + 1);
            Set(unit.AddComponent<BattleController>(), "_name", u.name, "_maxHp", u.hp, "_attackMin", u.min, "_attackMax", u.max, "_reach", u.reach);
            // This is the body the engine's Triggers pairs with tile triggers. A unit touches a
            // tile while their ground distance is below 0.3 + 0.43 = 0.73.
            var body = unit.AddComponent<CharacterController>();
            body.radius = 0.3f;
            body.height = 1;
            unit.AddComponent<Animator>();
            // CPUController.DeleteRenderTextureOverlap finds these two children by the names
            // "Body" and "Camera".
            Child("Body", unit);
            Child("Camera", unit);
            return unit;
        }).ToArray();
        // The "Cursor" tag is how Standing recognises a cursor on a tile.
        var cursor = Child("Cursor", prefabs, "Cursor");
        cursor.AddComponent<Collider>().radius = 0.4f;

        var director = new GameObject("GameSceneDirector");
        Board = director.AddComponent<TileMapCreater>();
        Set(Board, "_hexTilePrefab", tiles, "_parent", new GameObject("Board"), "_mapHeight", 12f);
        // A placeholder object that Screen and CursorCreater compare slots against in order to
        // skip them.
        Board._rabbish = new GameObject("Rabbish");
        Board._rabbish.transform.position = new Vector3(-10, 0, -10);
        // AddComponent does not awaken anything in this engine; Awake runs on the next Frame. The
        // sibling components fetched with GetComponent inside Awake therefore all exist by then,
        // whatever order they are added in.
        director.AddComponent<TileGetter>();
        Set(director.AddComponent<CursorCreater>(), "_cursorPrefab", cursor);
        var cpu = director.AddComponent<CPUController>();
        Set(cpu, "_unitPrefabs", units);
        // The opponent's line-up is fixed, with its king of type 7. CreateCPUUnits places these
        // units on rows 0, 2, 4, 6 and 8 of column 6.
        cpu._cpuUnitTypes = new[] { 2, 3, 5, 6, 7 };
        cpu._kingNumber = 7;
        Director = director.AddComponent<GameSceneDirector>();
        // The first five LineUp entries are the player's units, and the sixth names the king.
        Director._myUnitTypes = LineUp.Take(5).ToArray();
        Director._kingNumber = LineUp[5];

        var canvas = new GameObject("Canvas");
        var ui = canvas.AddComponent<UIController>();
        Set(Director, "_unitPrefabs", units, "_UIController", ui, "_infoSoundObject", Sound("info sound"),
            "_actionButtonSoundObject", Sound("action sound"), "_cancelSoundObject", Sound("cancel sound"));
        // The panel starts hidden, so its children are inactive in hierarchy even though Shown
        // marks them active. Until the panel opens, Screen omits them and Press refuses move,
        // attack and close.
        var info = Shown("info", canvas, false);
        Set(ui, "_sceneDrectorObject", director, "_characterInfomation", info,
            "_characterNameText", Shown("name", info).AddComponent<Text>(),
            "_characterImage", Shown("picture", info).AddComponent<RawImage>(),
            "_hpBarImage", Shown("hp bar", info).AddComponent<Image>(),
            "_hpBarText", Shown("hp text", info).AddComponent<Text>(),
            "_attackBarImage", Shown("attack bar", info).AddComponent<Image>(),
            "_attackBarText", Shown("attack text", info).AddComponent<Text>(),
            "_kingImage", Shown("crown", info, false),
            "_moveButton", Button("move", info, Director, "MoveButtonClicked"),
            "_attackButton", Button("attack", info, Director, "AttackButtonClicked"));
        // Registered for Press only and not handed to UIController. It shows and hides with the
        // info panel.
        Button("close", info, Director, "CancelButtonClicked");
        Set(ui, "_exceptionButton", Button("execute", canvas, Director, "ExceptionButtonClicked", false),
            "_cancelButton", Button("cancel", canvas, Director, "ActionCancelButtonClicked", false),
            "_playerTurnDisplay", Shown("player turn", canvas, false),
            "_opponentTurnDisplay", Shown("opponent turn", canvas, false),
            "_blackCurtain", Shown("curtain", canvas, false),
            "_finished", Shown("finished", canvas, false),
            "_finishIcon", Button("finish", canvas, ui, "ClickFinishIcon"),
            "_renderTexture", Units.Select(u => new RenderTexture { name = u.name }).ToArray());
        // Starts hidden. The yes and no buttons inside it become pressable only when it is shown.
        var message = Shown("finish message", canvas, false);
        Set(ui, "_finishMessage", message, "_finishYesButton", Button("yes", message, ui, "ClickFinishYesButton"),
            "_finishNoButton", Button("no", message, ui, "ClickFinishNoButton"));
    }

    static void BuildEnd()
    {
        // Screen finds this controller once the end scene is active and reads the result fields
        // set on it.
        new GameObject("EndSceneController") { tag = "EndSceneController" }.AddComponent<EndSceneController>();
    }

    static GameObject Child(string name, GameObject parent, string tag = "Untagged")
    {
        var child = new GameObject(name) { tag = tag };
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Sound(string name)
    {
        var sound = new GameObject(name);
        sound.AddComponent<AudioSource>();
        return sound;
    }

    /// <summary>
    /// Every UI object passes through here, which is how Screen knows what to list.
    /// </summary>
    static GameObject Shown(string name, GameObject parent, bool shown = true)
    {
        var ui = Child(name, parent);
        ui.SetActive(shown);
        Ui.Add((name, ui));
        return ui;
    }

    /// <summary>
    /// Button objects are ordinary shown objects, also entered in Buttons under the same name.
    /// </summary>
    static GameObject Button(string name, GameObject parent, object handler, string method, bool shown = true)
    {
        var button = Shown(name, parent, shown);
        Buttons[name] = (button, handler, method);
        return button;
    }

    /// <summary>Sets a script's fields by name, as Unity's scene loader sets [SerializeField] fields.</summary>
    static void Set(object target, params object[] fieldsAndValues)
    {
        // Reads the arguments as name and value pairs. Each name is looked up on the target's
        // runtime type, including private fields, so private serialized fields can be set the way
        // the scene loader sets them.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, fieldsAndValues[i + 1]);
        }
    }
}
