/*
 * Tests that build the example scene, drive it frame by frame through Program.Step and check
 * positions, tagged objects and printed lines. The constructor sends standard output into a
 * StringWriter, so Count can find what AudioSource.Play, Debug.Log and the engine's error reports
 * print. One frame is 0.02 s, so 50 frames make a second. The checks on shells, tanks and the
 * player rely on a destroyed object comparing equal to null.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// The engine's state is static: one class, so the tests run one at a time, each on a new scene.
public class Jobs
{
    readonly StringWriter log = new();
    GameManager game;
    GameObject player;

    public Jobs() => Build(0);
    void Build(int chase) { System.Console.SetOut(log); game = Program.Build(chase); player = GameObject.FindWithTag("Player"); }
    /// <summary>
    /// Prefabs are never added to Engine.objects, so only instances in the scene count here.
    /// </summary>
    static GameObject[] Tagged(string tag) => Engine.objects.Where(g => g.tag == tag).ToArray();
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, actual.ToString());
    int Count(string text) => log.ToString().Split('\n').Count(line => line.Contains(text));
    NavMeshAgent Tank() => Tagged("tanks").Single().GetComponent<NavMeshAgent>();

    [Fact]
    public void PlayerDrivesAndTurns()
    {
        // The expected speed is 3 units a second, since 50 frames make one second; 25 frames in
        // reverse take back half of that.
        Program.Step("50 Vertical");
        Near(new(0, 0, 3), player.transform.position);
        Program.Step("25 -Vertical");
        Near(new(0, 0, 1.5f), player.transform.position);
        // After these 45 frames of turning, the next second of driving is expected to go along +x.
        Program.Step("45 Horizontal");
        Program.Step("50 Vertical");
        Near(new(3, 0, 1.5f), player.transform.position);
    }

    [Fact]
    public void ShellFliesSoundsOnImpactAndThirtyHitsRemoveTank()
    {
        // With both spawn points the same, the tank stands at (0,0,20) whichever point is picked.
        game.spawnPt[1] = game.spawnPt[0];
        game.enemyTotal = 1;
        Program.Step("1");
        var tank = Tank();
        tank.isStopped = true;
        tank.transform.rotation = Quaternion.Identity; // stands facing away: it neither sees nor fires
        Program.Step("1 Fire1");
        var shell = Tagged("Shell").Single();
        Program.Step("48");
        // The value 19.2 fits 48 frames at 20 units a second, the speed that a force of 1000 gives
        // in ForceMode.Force (1000 × 0.02).
        Near(new(0, 2, 19.2f), shell.transform.position);
        Assert.Equal(1, Count("shell plays its sound"));
        Program.Step("14");
        Assert.True(shell != null);
        // The shell still exists on the 63rd frame after the shot and is gone on the 64th.
        Program.Step("1");
        Assert.True(shell == null);
        // The empty frame between shots is needed because GetButtonDown sees Fire1 again only
        // after a frame without it.
        for (int i = 0; i < 28; i++) { Program.Step("1 Fire1"); Program.Step("1"); }
        Program.Step("60");
        Assert.Equal(29, Count("shell plays its sound"));
        Assert.True(tank != null);
        // Holding Fire1 for 75 frames counts as a single press, so this gives the 30th hit.
        Program.Step("75 Fire1");
        Assert.True(tank == null);
    }

    [Fact]
    public void PlayerLosesAtThirtiethHit()
    {
        game.enemyTotal = 1; // two tanks on one spawn point shoot each other's shells down
        var control = player.GetComponent<PlayerControl>();
        // These loops are capped so that a failure cannot run forever.
        for (int i = 0; i < 2000 && control.lifePoint > 10; i++) Program.Step("1");
        Assert.Equal(0, Count("you lose"));
        for (int i = 0; i < 500 && control.lifePoint > 0; i++) Program.Step("1");
        Assert.Equal(1, Count("you lose"));
        Program.Step("24");
        Assert.True(player != null);
        Program.Step("1");
        Assert.True(player == null);
        Program.Step("50");
        // Engine.Report prints the type name of the exception, so any exception that gets reported
        // would show up here.
        Assert.Equal(0, Count("Exception"));
        Assert.All(Tagged("tanks"), tank => Assert.False(tank.GetComponent<NavMeshAgent>().isStopped));
    }

    [Fact]
    public void TanksSpawnEveryFiveSecondsUpToEnemyTotal()
    {
        game.enemyTotal = 2;
        Program.Step("1");
        Assert.Contains(Tank().transform.position, game.spawnPt.Select(p => p.position));
        // The first tank appears on frame 1 and the second on frame 251, exactly 250 frames (5 s)
        // later; the next 10 s bring no third tank.
        Program.Step("249");
        Assert.Single(Tagged("tanks"));
        Program.Step("1");
        Assert.Equal(2, Tagged("tanks").Length);
        Program.Step("500");
        Assert.Equal(2, Tagged("tanks").Length);
    }

    [Fact]
    public void TankPatrolsFromGoalToGoal()
    {
        // Putting the player far behind the tank keeps it out of sight, so the tank only patrols.
        player.transform.position = new(0, 0, -100);
        Program.Step("1");
        var tank = Tank();
        var goals = game.spawnTank.GetComponent<EnemyTank>().goal.Select(g => g.position).ToList();
        var headed = new System.Collections.Generic.HashSet<Vector3>();
        for (int i = 0; i < 1000; i++)
        {
            Program.Step("1");
            Assert.Contains(tank.destination, goals);
            headed.Add(tank.destination);
        }
        Assert.True(headed.Count > 1);
    }

    [Fact]
    public void TankSpotsStopsFiresOnceASecondAndPatrolsWhenPlayerLeaves()
    {
        game.enemyTotal = 1;
        Program.Step("275");
        var tank = Tank();
        Assert.Equal(1, Count("player within range and angle"));
        Assert.True(tank.isStopped);
        Assert.Equal(250, player.GetComponent<PlayerControl>().lifePoint);
        // Backing away for 5 s at 3 units a second moves the player 15 units further off.
        Program.Step("250 -Vertical");
        Assert.Equal(1, Count("player without range"));
        var at = tank.transform.position;
        Program.Step("50");
        Assert.True(Vector3.Distance(at, tank.transform.position) > 3);
    }

    [Fact]
    public void TankDoesNotSeePlayerOffAngleOrHidden()
    {
        game.spawnPt[1] = game.spawnPt[0];
        Program.Step("1");
        Tank().isStopped = true;
        // From the tank at (0,0,20), this position lies 90° to the side of its facing.
        player.transform.position = new(20, 0, 20);
        Program.Step("1");
        player.transform.position = Vector3.Zero;
        // The wall joins the scene only through Instantiate, which places it between the tank and
        // the player.
        var wall = new GameObject("wall");
        wall.AddComponent<Collider>();
        wall = Object.Instantiate(wall, new(0, 0, 10), Quaternion.Identity);
        Program.Step("1");
        Assert.Equal(0, Count("within"));
        Object.Destroy(wall);
        // Destroy resumes its coroutine only at the end of the next frame, after Update, so the
        // wall still blocks the first of these two frames.
        Program.Step("2");
        Assert.Equal(1, Count("within"));
    }

    [Fact]
    public void ChasingTankKeepsDrivingTowardPlayer()
    {
        // Engine.Reset inside Build throws away the scene that the constructor made.
        Build(1);
        game.enemyTotal = 1;
        Program.Step("100");
        Assert.Equal(player.transform.position, Tank().destination);
        Assert.True(Vector3.Distance(player.transform.position, Tank().transform.position) < 16);
    }

    [Fact]
    public void MissileRisesThenDestroysTankWithinScanRangeOnly()
    {
        game.enemyTotal = 0;
        // With no tank in the scene, this press launches no missile.
        Program.Step("1 Mouse1");
        Assert.DoesNotContain(Engine.objects, g => g.name == "missile");
        var near = Object.Instantiate(game.spawnTank, new(0, 0, 20), Quaternion.Identity);
        var far = Object.Instantiate(game.spawnTank, new(0, 0, 70), Quaternion.Identity);
        // A frame without Mouse1 is needed so that the next press counts as new.
        Program.Step("1");
        Program.Step("1 Mouse1");
        var missile = Engine.objects.Single(g => g.name == "missile");
        Program.Step("50");
        Assert.True(missile.transform.position.Y > 15);
        Assert.Equal(0, Count("Success"));
        Program.Step("250");
        Assert.Equal(1, Count("Success"));
        Assert.True(near == null && far != null);
    }
}
