/*
 * Checks the game end to end with xUnit. Each test's constructor seeds Random, builds the scene
 * through Program.BuildScene and runs two frames; the test then drives keys and frames with
 * Program.Command and inspects objects found by tag. Frames are 0.02 s, so 150 frames are 3 s, 250
 * are 5 s and 700 are 14 s. Parallel runs are turned off because the engine, input and resources
 * are static and shared by all tests, and each new scene clears what the last test left.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scene that play builds, through play's commands and the stand-in's frames.
public class GameTests {
    private GameManager game;

    public GameTests() {
        UnityEngine.Random.InitState(7);
        game = Program.BuildScene();
        Program.Command("wait 2");
    }

    /// <summary>
    /// Looked up on each use, so it finds the tank now in play and not one that was destroyed.
    /// </summary>
    private static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    private static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    /// <summary>
    /// Counts the characters of the map file that are any of marks: "1*" counts each 1 and each *.
    /// </summary>
    private static int Tiles(string stage, string marks) {
        return File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources/Maps", stage + ".txt")).Count(marks.Contains);
    }

    private static GameObject Place(string prefab, float x, float z) {
        // Height 2.26 is the height the player's tank starts at; Awake runs now and Start on the
        // next frame.
        return Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + prefab), new Vector3(x, 2.26f, z), Quaternion.identity);
    }

    private static GameObject[] Bullets(bool enemy) {
        return GameObject.FindGameObjectsWithTag("Bullet").Where(b => b.GetComponent<BulletMenager>().enemy == enemy).ToArray();
    }

    /// <summary>
    /// The extra frame lets the physics find the pick-up overlapping the tank.
    /// </summary>
    private static void PickUp(string kind) {
        Program.Command("pickup " + kind);
        Program.Command("wait 1");
    }

    [Fact]
    public void StartBuildsStageOneAndTheHud() {
        Assert.Equal(Tiles("stage01", "1*"), Count("Wall"));
        Assert.Equal(Tiles("stage01", "2"), Count("Steel"));
        Assert.Equal(Tiles("stage01", "3"), Count("Water"));
        Assert.Equal(1, Count("Base"));
        Assert.Equal(new Vector3(80f, 2.26f, -32f), Player.transform.position);
        Assert.Equal(("3", "20", "Level: ___"), (game.lifeTable.text, game.scoreTable.text, game.levelTable.text));
    }

    [Theory]
    [InlineData("left", 0f, -2.1f, -90f)]
    [InlineData("right", 0f, 2.1f, 90f)]
    [InlineData("up", -2.1f, 0f, 0f)]
    [InlineData("down", 2.1f, 0f, -180f)]
    public void ArrowKeysTurnAndMoveTheTank(string key, float x, float z, float yaw) {
        // Three frames of 0.7 each make the 2.1; up lowers x and left lowers z.
        Program.Command(key + " 3");
        Assert.Equal(80f + x, Player.transform.position.x, 3);
        Assert.Equal(-32f + z, Player.transform.position.z, 3);
        Assert.Equal(yaw, Player.transform.rotation.yaw, 3);
    }

    [Fact]
    public void BrickStopsTheTank() {
        // Unblocked, 20 frames would carry the tank 14, to x 66; a brick stops it between 75 and
        // 73.75.
        Program.Command("up 20");
        Assert.InRange(Player.transform.position.x, 73.75f, 75f);
    }

    [Fact]
    public void SecondBulletFromLevelTwoAndPiercingAtThree() {
        Program.Command("z");
        Program.Command("z");
        Assert.Single(Bullets(false));
        Program.Command("wait 10");
        Assert.Empty(Bullets(false));
        // Steel in the line of fire: bullets after two stars leave it standing, and one after a
        // third star breaks it.
        GameObject steel = Place("Steel", 71f, -31f);
        PickUp("Star");
        PickUp("Star");
        Program.Command("z");
        Program.Command("z");
        Assert.Equal(2, Bullets(false).Length);
        Program.Command("wait 10");
        Assert.True(steel && Bullets(false).Length == 0);
        PickUp("Star");
        Program.Command("z");
        Program.Command("wait 10");
        Assert.False(steel);
    }

    [Fact]
    public void BulletsBreakBricksAndPlayersBulletsAloneKillEnemies() {
        int walls = Count("Wall");
        Program.Command("z");
        Program.Command("wait 10");
        Assert.Equal(walls - 1, Count("Wall"));
        GameObject enemy = Place("EnemyNormal", 6.5f, 0f), enemyBullet = Place("Bullet", 6.5f, 0f);
        enemyBullet.GetComponent<BulletMenager>().enemy = true;
        Program.Command("wait 1");
        Assert.True(enemy && enemyBullet);
        GameObject bullet = Place("Bullet", enemy.transform.position.x, enemy.transform.position.z);
        // The player's bullet on the enemy and three loose bullets, two of them 0.3 apart, must
        // all be gone within three frames.
        GameObject[] crossing = { Place("Bullet", 6.5f, 30f), Place("Bullet", 6.5f, 30.3f), Place("Bullet", -96f, 40f) };
        Program.Command("wait 3");
        Assert.False(enemy || bullet || crossing.Any(b => b));
        Assert.Equal("19", game.scoreTable.text);
    }

    [Fact]
    public void EnemiesArriveOneEveryThreeSecondsAtMostFourInTheTopRows() {
        var seen = GameObject.FindGameObjectsWithTag("Tank").ToHashSet();
        for (int frame = 3; frame <= 600; frame++) {
            Program.Command("wait 1");
            GameObject[] tanks = GameObject.FindGameObjectsWithTag("Tank");
            // Below frame 150 (3 s) only the first tank is out, then at most four at once;
            // seen.Add is true only for a tank not met before, which must be at x -93.
            Assert.InRange(tanks.Length, 1, frame < 150 ? 1 : 4);
            Assert.All(tanks.Where(seen.Add), tank => Assert.Equal(-93f, tank.transform.position.x));
        }
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void EnemiesMoveFireAndFreezeForFiveSeconds() {
        GameObject enemy = GameObject.FindGameObjectWithTag("Tank");
        Assert.NotEqual(-93f, enemy.transform.position.x);
        Assert.Single(Bullets(true));
        Program.Command("wait 50");
        PickUp("Stoper");
        Vector3 frozen = enemy.transform.position;
        // Frozen for 249 more frames, then moving again within the next 20.
        for (int frame = 1; frame < 250; frame++) {
            Program.Command("wait 1");
            Assert.Equal(frozen, enemy.transform.position);
        }
        Program.Command("wait 20");
        Assert.NotEqual(frozen, enemy.transform.position);
    }

    [Fact]
    public void TwentyKillsLoadStageTwoAndFortyTheWinScreen() {
        int kills = 0, marked = 0, full = 0;
        while (Engine.ended == null && kills < 41) {
            GameObject[] tanks = GameObject.FindGameObjectsWithTag("Tank");
            // Enemies still to kill in the current stage: 20 at 0 or 20 kills, 17 at 23.
            int left = 20 - kills % 20;
            Assert.InRange(tanks.Length, 0, left);
            // full counts the frames in a row in which every remaining enemy is on the field.
            full = tanks.Length == left ? full + 1 : 0;
            // While more than three remain, each tank is destroyed as it appears; with three or
            // fewer, only after more than 200 such frames in a row.
            foreach (GameObject tank in tanks.Where(tank => left > 3 || full > 200)) {
                if (left > 3) {
                    Assert.Equal(kills < 20 ? Tiles("stage01", "1*") : Tiles("stage02", "1*"), Count("Wall"));
                }
                // Totals the children the destroyed tanks carried, which must come to between 1
                // and 39.
                marked += tank.transform.childCount;
                Object.Destroy(tank);
                kills++;
            }
            Program.Command("wait 1");
        }
        Assert.Equal(("WinScreen", 40), (Engine.ended, kills));
        Assert.InRange(marked, 1, 39);
    }

    [Fact]
    public void LostTankComesBackWithALifeLessUntilNoneAreLeft() {
        Program.Command("down 3");
        // "down 3" moved the tank to x 82.1, so the enemy bullet is put on it there.
        Place("Bullet", Player.transform.position.x, -32f).GetComponent<BulletMenager>().enemy = true;
        Program.Command("wait 2");
        Assert.Equal((new Vector3(80f, 2.26f, -32f), "2"), (Player.transform.position, game.lifeTable.text));
        for (int i = 0; i < 3; i++) {
            // Three more losses take the lives from 2 to 0 and load LoseScreen.
            Object.Destroy(Player);
            Program.Command("wait 2");
        }
        Assert.Equal(("LoseScreen", "0"), (Engine.ended, game.lifeTable.text));
    }

    [Fact]
    public void DestroyedBaseLoadsLoseScreen() {
        Place("Bullet", 81.5f, 6.5f);
        Program.Command("wait 2");
        Assert.Equal("LoseScreen", Engine.ended);
    }

    [Fact]
    public void PickUpsTakeEffectWhenTheTankTouchesThem() {
        Program.Command("wait 500");
        PickUp("Bomb");
        // The bomb leaves no tank on the field and takes the Enemies text from 20 to 16.
        Assert.Equal((0, "16"), (Count("Tank"), game.scoreTable.text));
        PickUp("Shield");
        Assert.Equal(1, Player.transform.childCount);
        PickUp("Tank");
        Assert.Equal("4", game.lifeTable.text);
        PickUp("Star");
        Program.Command("up 1");
        // At the new level one frame moves the tank 1 instead of 0.7, from x 80 to 79.
        Assert.Equal(("Level: __*", 79f), (game.levelTable.text, Player.transform.position.x));
        int steel = Count("Steel");
        PickUp("Shovel");
        // The 12 extra steel blocks last exactly 250 frames (5 s), counted from the frame the
        // shovel was taken.
        Assert.Equal(steel + 12, Count("Steel"));
        Program.Command("wait 249");
        Assert.Equal(steel + 12, Count("Steel"));
        Program.Command("wait 1");
        Assert.Equal(steel, Count("Steel"));
    }

    [Fact]
    public void UntouchedPickUpSpinsAndVanishesAfterFourteenSeconds() {
        Program.Command("pickup Tank");
        GameObject pickUp = GameObject.FindGameObjectWithTag("PickUp");
        // Moved 10 along z, so the tank never touches it.
        pickUp.transform.position += new Vector3(0f, 0f, 10f);
        Program.Command("wait 699");
        Assert.True(pickUp && pickUp.transform.rotation.yaw > 0f);
        // The 700th frame after it appeared, 14 s, removes it, and the lives stay at 3.
        Program.Command("wait 1");
        Assert.Equal((false, "3"), ((bool)pickUp, game.lifeTable.text));
    }

    [Fact]
    public void CameraFollowsTheTank() {
        Program.Command("down 3");
        Assert.Equal(Player.transform.position + game.Camera.GetComponent<CameraMovment>().offset, game.Camera.transform.position);
    }

    [Fact]
    public void EscapeQuits() {
        Program.Command("escape");
        Assert.Equal("quit", Engine.ended);
    }
}
