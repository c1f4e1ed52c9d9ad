// The start: the host's part that Unity would do. It builds the prefabs and the scene in code,
// holds the keys that the player types and shows the field.
using System;
using System.Linq;
using TMPro;
using UnityEngine;

public static class Program {
    public static void Main() {
        BuildScene();
        Command("wait 2"); // the first frame loads the stage, the second starts the player's tank
        string line;
        // Engine.ended becomes non-null once a scene is loaded or the game quits; reading stops
        // then, or at the end of standard input.
        while (Engine.ended == null && (line = Console.ReadLine()) != null) {
            Command(line);
        }
    }

    /// <summary>
    /// Each prefab is registered in Resources under "Prefabs/&lt;name&gt;", which takes it out of
    /// the live object list. It then gets no Start or Update, isn't found by tag and doesn't
    /// collide; only copies made with Instantiate play. The tests call this too and keep the
    /// returned GameManager.
    /// </summary>
    public static GameManager BuildScene() {
        // Comes first because it destroys whatever the last scene or test left and releases all
        // keys.
        Engine.NewScene();
        GameObject bullet = Prefab("Bullet", "Bullet", 0.5f, true);
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<BulletMenager>().bulletSpeed = 3000f;
        BrickToSteelAndBack wall = Prefab("Wall", "Wall", 3f).AddComponent<BrickToSteelAndBack>();
        // The wall's renderer and its brick field hold the same Material object; steel is a second
        // one.
        wall.brick = wall.gameObject.AddComponent<Renderer>().material = new Material { name = "brick" };
        wall.steel = new Material { name = "steel" };
        Prefab("Steel", "Steel", 3f).AddComponent<Renderer>();
        Prefab("Water", "Water", 3f);
        Prefab("Border", "Border", 1f).transform.localScale = new Vector3(1f, 10f, 200f);
        Prefab("Cage_Wall", "Untagged", 1f).transform.localScale = new Vector3(1f, 20f, 220f);
        Prefab("Cage_Roof", "Untagged", 1f).transform.localScale = new Vector3(220f, 1f, 220f);
        Prefab("Base", "Base", 4f);
        // PickUp and Show find the tank by the tag Player; the enemy's tag Tank is drawn as E.
        PlayerMovment player = Prefab("Tank", "Player", 2.5f).AddComponent<PlayerMovment>();
        player.bullet = bullet;
        player.bulletOffset = 2.5f;
        EnemyNormalMovment enemy = Prefab("EnemyNormal", "Tank", 2.5f).AddComponent<EnemyNormalMovment>();
        enemy.bullet = bullet;
        enemy.bulletOffset = 2.5f;
        // Engine's physics moves only objects with a Rigidbody and pushes them back from solid
        // colliders; walls, water and the base have none and stay put.
        player.gameObject.AddComponent<Rigidbody>();
        enemy.gameObject.AddComponent<Rigidbody>();
        Resources.Add("Prefabs/Indicator", new GameObject { name = "Indicator" });

        var manager = new GameObject { name = "GameManager" };
        GameManager game = manager.AddComponent<GameManager>();
        manager.AddComponent<QuitingMachine>();
        // Each text prints "[Enemies] ...", "[Lives] ..." or "[Level] ..." whenever its value
        // changes, taking the label from the object's name.
        game.scoreTable = new GameObject { name = "Enemies" }.AddComponent<TextMeshProUGUI>();
        game.lifeTable = new GameObject { name = "Lives" }.AddComponent<TextMeshProUGUI>();
        game.levelTable = new GameObject { name = "Level" }.AddComponent<TextMeshProUGUI>();
        game.parentForWall = new GameObject { name = "Walls" };
        game.parentForBorder = new GameObject { name = "Borders" };
        game.parentForPickUp = new GameObject { name = "PickUps" };
        game.baseSurroundings = new GameObject { name = "BaseSurroundings", tag = "Surrounding" };
        game.Camera = new GameObject { name = "Camera" };
        game.Camera.AddComponent<CameraMovment>().offset = new Vector3(0f, 60f, 0f);
        return game;
    }

    /// <summary>
    /// The first word picks the action and the second is a frame count. "up 20" holds up for 20
    /// frames and "z" holds z for one. A missing or unreadable count gives 1, and a blank line does
    /// nothing.
    /// </summary>
    public static void Command(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = words.Length > 1 && int.TryParse(words[1], out int count) ? count : 1;
        switch (words.FirstOrDefault()) {
            case "left": case "right": case "up": case "down": case "z": case "escape":
                // The key stays held for every frame of the count, but GetKeyDown sees it only in
                // the first.
                Input.Hold(words[0]);
                Run(frames);
                // Releasing all keys keeps later waits from still holding this one.
                Input.Hold();
                break;
            case "wait":
                Run(frames);
                break;
            case "pickup" when words.Length > 1:
                PickUp(words[1]);
                break;
            case "show":
                Show();
                break;
            case null:
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    private static void Run(int frames) {
        // Stops early once a scene load or quit sets Engine.ended, so no frame runs after it.
        for (int i = 0; i < frames && Engine.ended == null; i++) {
            Engine.Frame();
        }
    }

    private static GameObject Prefab(string name, string tag, float scale, bool trigger = false) {
        return Resources.Add("Prefabs/" + name, Box(name, tag, scale, trigger));
    }

    private static GameObject Box(string name, string tag, float scale, bool trigger) {
        var box = new GameObject { name = name, tag = tag };
        box.transform.localScale = new Vector3(scale, scale, scale);
        box.AddComponent<Collider>().isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// kind names the script, so "Star" looks up the type PickUpStar, with the case as typed. The
    /// trigger box sits on the tank, so the next frame's physics finds the overlap and calls
    /// OnTriggerEnter on both objects.
    /// </summary>
    private static void PickUp(string kind) {
        Type script = typeof(GameManager).Assembly.GetType("PickUp" + kind);
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (script == null || !player) {
            Console.WriteLine($"no pick-up {kind}, or no tank to put it on");
            return;
        }
        GameObject pickUp = Box(kind, "PickUp", 2f, true);
        pickUp.transform.parent = GameManager.instance.parentForPickUp.transform;
        pickUp.transform.position = player.transform.position;
        pickUp.AddComponent<RotatePickUp>();
        pickUp.AddComponent(script);
    }

    // Line i is x = -97 + 3i, column j is z = -97 + 3j; tanks, bullets and pick-ups are drawn over the ground.
    private static void Show() {
        Console.WriteLine($"camera {GameManager.instance.Camera.transform.position}");
        char[][] field = Enumerable.Range(0, 65).Select(i => new string('.', 65).ToCharArray()).ToArray();
        string[] tags = { "Wall", "Steel", "Water", "Base", "PickUp", "Bullet", "Tank", "Player" };
        for (int k = 0; k < tags.Length; k++) {
            foreach (GameObject g in GameObject.FindGameObjectsWithTag(tags[k])) {
                // Example: the start at x 80, z -32 gives i = round(177 / 3) = 59 and j = round(65
                // / 3) = round(21.7) = 22.
                int i = (int)Math.Round((g.transform.position.x + 97f) / 3f), j = (int)Math.Round((g.transform.position.z + 97f) / 3f);
                if (i >= 0 && i < 65 && j >= 0 && j < 65) {
                    // Marks are drawn in list order, so a later one overwrites an earlier one in
                    // the same cell and the player's P stays on top.
                    field[i][j] = "#S~B+*EP"[k];
                }
            }
        }
        Array.ForEach(field, row => Console.WriteLine(new string(row)));
    }
}
