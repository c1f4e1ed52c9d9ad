/*
 * Runs a level-based tank game as a scene-wide singleton. It loads a text tile map from Resources,
 * builds the walls, water, cage and borders, and places the player and base. Each frame, Update
 * keeps up to four enemy tanks alive out of a per-level quota of 20, respawns the player while
 * lives remain, and moves to the next map once the quota is used up. Enemy tanks report their own
 * destruction by decrementing enemyCount and currentEnemyCount, which drive both the spawn gate
 * and the level switch. Pick-up scripts call back through instance, and a lost base or last life
 * loads the lose scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    public TextMeshProUGUI scoreTable;
    public TextMeshProUGUI lifeTable;
    public TextMeshProUGUI levelTable;
    public GameObject parentForWall;
    public GameObject parentForBorder;
    public GameObject baseSurroundings;
    public GameObject parentForPickUp;
    public GameObject Camera;
    /// <summary>
    /// Set in Awake. Enemy tanks and pick-ups read it in their callbacks to reach the manager.
    /// </summary>
    public static GameManager instance = null;
    private GameObject Base;
    private GameObject Border;
    private GameObject Wall;
    private GameObject Steel;
    private GameObject Water;

    private GameObject Cage_Wall;
    private GameObject Cage_Roof;
    private GameObject playerTank;
    private GameObject enemyTankNormal;

    private GameObject Indicator;

    /// <summary>
    /// These are the four enemy slots. A slot compares equal to null once its tank is destroyed,
    /// and that is what lets Update refill it.
    /// </summary>
    private GameObject enemy1;
    private GameObject enemy2;
    private GameObject enemy3;
    private GameObject enemy4;

    private GameObject player;
    private GameObject PlayerBase;

    /// <summary>
    /// Indexed by map column. An entry is true where a tank may appear.
    /// </summary>
    private bool[] possibleSpawn;
    private TextAsset mapFile;
    /// <summary>
    /// Rows map to world x and columns to world z, three units per tile.
    /// </summary>
    private char[,] tileMap;
    private int possibleSpawnPosition;
    private int currentLevel;
    private int size = 66;

    private int maxLevel = 2;

    private string path = "Maps/stage";

    private bool canSpawn = true;
    /// <summary>
    /// Counts respawns left. The first tank of each map is placed by LoadMap without spending a
    /// life.
    /// </summary>
    public int life { get; set; }

    /// <summary>
    /// Counts the tanks still to be destroyed this level and is shown in scoreTable. When it
    /// reaches 0, Update loads the next map.
    /// </summary>
    public int enemyCount { get; set; }

    /// <summary>
    /// Counts the tanks currently alive. Update keeps it below both 4 and enemyCount.
    /// </summary>
    public int currentEnemyCount { get; set; }

    /// <summary>
    /// StartCoroutine is called on the manager, so each five-second freeze runs on the manager
    /// rather than on the tank. Empty slots are skipped.
    /// </summary>
    public void StoperPickedUp() {
        if (enemy1) {
            StartCoroutine(enemy1.GetComponent<EnemyNormalMovment>().freezeTime());
        }

        if (enemy2) {
            StartCoroutine(enemy2.GetComponent<EnemyNormalMovment>().freezeTime());
        }

        if (enemy3) {
            StartCoroutine(enemy3.GetComponent<EnemyNormalMovment>().freezeTime());
        }

        if (enemy4) {
            StartCoroutine(enemy4.GetComponent<EnemyNormalMovment>().freezeTime());
        }
    }

    /// <summary>
    /// Destroying the tanks fires their OnDestroy, so each one counts as a kill against enemyCount.
    /// </summary>
    public void BombPickedUp() {
        Destroy(enemy1);
        Destroy(enemy2);
        Destroy(enemy3);
        Destroy(enemy4);
    }

    void Awake() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
        }

        // Prefabs are loaded by path from a Resources folder. LoadMap, Update, SpawnEnemyTank and
        // AddPickUp instantiate them later.
        Border = Resources.Load<GameObject>("Prefabs/Border");
        Wall = Resources.Load<GameObject>("Prefabs/Wall");
        Steel = Resources.Load<GameObject>("Prefabs/Steel");
        Water = Resources.Load<GameObject>("Prefabs/Water");
        Cage_Wall = Resources.Load<GameObject>("Prefabs/Cage_Wall");
        Cage_Roof = Resources.Load<GameObject>("Prefabs/Cage_Roof");
        playerTank = Resources.Load<GameObject>("Prefabs/Tank");
        Base = Resources.Load<GameObject>("Prefabs/Base");
        enemyTankNormal = Resources.Load<GameObject>("Prefabs/EnemyNormal");
        Indicator = Resources.Load<GameObject>("Prefabs/Indicator");
    }

    void Start() {
        // life is set before LoadMap so that the life label shows 3 at the start.
        life = 3;
        LoadMap(MakePath());
    }

    void Update() {
        if (enemyCount > 0) {
            // At most one tank spawns per frame, after which spawnDelay blocks further spawns for
            // three real-time seconds. Comparing against enemyCount stops overshooting the quota:
            // with 2 tanks left to kill, at most 2 are alive at once.
            if (canSpawn && currentEnemyCount < 4 && currentEnemyCount < enemyCount) {
                // The range gives 0 to 99, so the values 70 to 99 give a 30 percent chance that
                // the new tank carries an Indicator.
                int random = Random.Range(0, 100);
                // Slots fill in order, and the first empty one wins.
                if (enemy1 == null) {
                    SpawnEnemyTank(out enemy1);
                    if (random >= 70) {
                        AddPickUp(enemy1);
                    }

                    StartCoroutine(spawnDelay());
                } else if (enemy2 == null) {
                    SpawnEnemyTank(out enemy2);
                    if (random >= 70) {
                        AddPickUp(enemy2);
                    }

                    StartCoroutine(spawnDelay());
                } else if (enemy3 == null) {
                    SpawnEnemyTank(out enemy3);
                    if (random >= 70) {
                        AddPickUp(enemy3);
                    }
                    
                    StartCoroutine(spawnDelay());
                } else if (enemy4 == null) {
                    SpawnEnemyTank(out enemy4);
                    if (random >= 70) {
                        AddPickUp(enemy4);
                    }
                    
                    StartCoroutine(spawnDelay());
                }
            }
        } else {
            // The quota is used up, so the level is cleared and the next map is loaded. MakePath
            // may switch to the win scene instead.
            CleanUp();
            LoadMap(MakePath());
        }

        if (!player) {
            if (life > 0) {
                // The player respawns at the same point LoadMap uses, the camera is pointed at the
                // new tank, and one life is spent.
                player = Instantiate(playerTank, new Vector3(80f, 2.26f, -32f), Quaternion.identity);
                Camera.GetComponent<CameraMovment>().player = player;
                life--;
                lifeTable.text = life.ToString();
            } else {
                CleanUp();
                SceneManager.LoadScene("LoseScreen");
            }
        }

        // A destroyed base ends the game regardless of lives left.
        if (!PlayerBase) {
            CleanUp();
            SceneManager.LoadScene("LoseScreen");
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame. Counting the children first and then deleting
    /// them by index therefore still reaches every child.
    /// </summary>
    private void CleanUp() {
        Destroy(enemy1);
        Destroy(enemy2);
        Destroy(enemy3);
        Destroy(enemy4);
        Destroy(PlayerBase);
        Destroy(player);

        int borderCount = parentForBorder.transform.childCount;
        for (int i = 0; i < borderCount; i++) {
            Destroy(parentForBorder.transform.GetChild(i).gameObject);
        }

        int wallCount = parentForWall.transform.childCount;
        for (int i = 0; i < wallCount; i++) {
            Destroy(parentForWall.transform.GetChild(i).gameObject);
        }

        int pickUpCount = parentForPickUp.transform.childCount;
        for (int i = 0; i < pickUpCount; i++) {
            Destroy(parentForPickUp.transform.GetChild(i).gameObject);
        }

        int surroundingCount = baseSurroundings.transform.childCount;
        for (int i = 0; i < surroundingCount; i++) {
            Destroy(baseSurroundings.transform.GetChild(i).gameObject);
        }
    }

    private void LoadMap(string file) {
        CleanUp();
        // Fresh arrays are made on each load, so spawn columns and tiles from the previous map do
        // not carry over.
        possibleSpawn = new bool[size];
        tileMap = new char[size, size];
        mapFile = null;
        enemyCount = 20;
        player = Instantiate(playerTank, new Vector3(80f, 2.26f, -32f), Quaternion.identity);
        Camera.GetComponent<CameraMovment>().player = player;
        PlayerBase = Instantiate(Base, new Vector3(0f, 0f, 0f), Quaternion.identity);
        PlayerBase.transform.Rotate(0f, 90f, 0f);
        PlayerBase.transform.position = new Vector3(81.5f, 1f, 6.5f);
        // The cage walls, roofs and borders are parented under parentForBorder so that CleanUp
        // removes them with the level.
        Instantiate(Cage_Wall, new Vector3(110f, 2f, 0f), Quaternion.identity, parentForBorder.transform);
        Instantiate(Cage_Wall, new Vector3(-110f, 2f, 0f), Quaternion.identity, parentForBorder.transform);
        Instantiate(Cage_Wall, new Vector3(0f, 2f, 110f), Quaternion.identity, parentForBorder.transform).transform.Rotate(0f, 90f, 0f);
        Instantiate(Cage_Wall, new Vector3(0f, 2f, -110f), Quaternion.identity, parentForBorder.transform).transform.Rotate(0f, 90f, 0f);

        Instantiate(Cage_Roof, new Vector3(0f, 6f, 0f), Quaternion.identity, parentForBorder.transform);
        Instantiate(Cage_Roof, new Vector3(0f, -11f, 0f), Quaternion.identity, parentForBorder.transform);

        Instantiate(Border, new Vector3(97.27f, 5f, 0f), Quaternion.identity, parentForBorder.transform);
        Instantiate(Border, new Vector3(-99.27f, 5f, 0f), Quaternion.identity, parentForBorder.transform);

        Instantiate(Border, new Vector3(0f, 5f, 97.27f), Quaternion.identity, parentForBorder.transform).transform.Rotate(0f, 90f, 0f);
        Instantiate(Border, new Vector3(0f, 5f, -99f), Quaternion.identity, parentForBorder.transform).transform.Rotate(0f, 90f, 0f);

        mapFile = Resources.Load<TextAsset>(file);
        var mapText = mapFile.text;

        // Each text row holds 65 tile characters plus two line-break characters, so row i starts
        // at i * 67. For example, i = 2 and j = 10 reads index 144. Only indices 0 to 64 are
        // filled, so row and column 65 keep '\0' and match no tile case below.
        for (int i = 0; i < size - 1; i++) {
            for (int j = 0; j < size - 1; j++) {
                tileMap[i, j] = mapText[(i * 65 + j) + 2 * i];
            }
        }

        // Tile (i, j) goes to world x = -97 + 3i and z = -97 + 3j, so (2, 10) lands at x -91, z
        // -67. '0' is empty, '1' is Wall, '*' is Wall under baseSurroundings, '2' is Steel and '3'
        // is Water, which sits lower at y 0.1.
        for (int i = 0; i < size; i++) {
            for (int j = 0; j < size; j++) {
                if (tileMap[i, j] == '0') {
                    continue;
                }

                if (tileMap[i, j] == '1') {
                    Instantiate(Wall, new Vector3(-97f + 3 * i, 1.5f, -97f + 3 * j), Quaternion.identity, parentForWall.transform);
                } else if (tileMap[i, j] == '*') {
                    Instantiate(Wall, new Vector3(-97f + 3 * i, 1.5f, -97f + 3 * j), Quaternion.identity, baseSurroundings.transform);
                } else if (tileMap[i, j] == '2') {
                    Instantiate(Steel, new Vector3(-97f + 3 * i, 1.5f, -97f + 3 * j), Quaternion.identity, parentForWall.transform);
                } else if (tileMap[i, j] == '3') {
                    Instantiate(Water, new Vector3(-97f + 3 * i, 0.1f, -97f + 3 * j), Quaternion.identity, parentForWall.transform);
                }
            }
        }

        // A column can host a spawn only if rows 0 and 1 are both empty there, so column 65, which
        // holds '\0', never qualifies.
        for (int i = 0; i < size; i++) {
            if (tileMap[0, i] == '0' && tileMap[1, i] == '0') {
                possibleSpawn[i] = true;
            }
        }

        lifeTable.text = life.ToString();
        scoreTable.text = enemyCount.ToString();
    }

    /// <summary>
    /// Counts the tank as alive before placing it, then retries random columns 0 to 65 until a
    /// flagged one comes up. The loop only ends if the map has at least one spawnable column. Tanks
    /// appear at x = -93 beside row 0, so column 10 gives z = -67.
    /// </summary>
    private void SpawnEnemyTank(out GameObject place) {
        currentEnemyCount++;
        do {
            possibleSpawnPosition = Random.Range(0, size);
        } while (!possibleSpawn[possibleSpawnPosition]);

        place = Instantiate(enemyTankNormal, new Vector3(-93f, 2.5f, -97f + 3 * possibleSpawnPosition), Quaternion.identity);
    }

    /// <summary>
    /// An empty holder becomes a child of the tank and the Indicator a child of the holder, so the
    /// Indicator follows the tank and is destroyed with it. The offset is added in world space
    /// after the Indicator is spawned at the tank's pose.
    /// </summary>
    private void AddPickUp(GameObject parent) {
        GameObject holder = new GameObject();
        holder.transform.parent = parent.transform;

        GameObject pickUp = Instantiate(Indicator, parent.transform.position, parent.transform.rotation);
        pickUp.transform.parent = holder.transform;
        pickUp.transform.position += new Vector3(0f, 1.6f, -0.5f);
    }

    /// <summary>
    /// currentLevel starts at 0, so the first call returns Maps/stage01 and the second returns
    /// Maps/stage02. Once maxLevel is reached, it loads the win scene and still returns the stage02
    /// path to the caller.
    /// </summary>
    private string MakePath() {
        if (currentLevel == maxLevel) {
            SceneManager.LoadScene("WinScreen");
            return path + "02";
        }

        currentLevel++;

        return path + '0'+currentLevel; 
    }

    /// <summary>
    /// This is a real-time wait, so it ignores Time.timeScale.
    /// </summary>
    private IEnumerator spawnDelay() {
        canSpawn = false;

        yield return new WaitForSecondsRealtime(3);

        canSpawn = true;
    }
}
