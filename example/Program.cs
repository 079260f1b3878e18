// The engine's part for the scripts in src/: builds the scene that the editor would hold, runs frames
// with the keys read from standard input and, as the renderer's stand-in, prints the scene each second.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public static class Program
{
    // Each input line `N [key ...]` runs N frames holding those keys; an optional argument sets the tanks' chase.
    public static void Main(string[] args)
    {
        Build(args.Length > 0 ? int.Parse(args[0]) : 0);
        for (string line; (line = System.Console.ReadLine()) != null;) Step(line);
    }

    static GameObject Body(string name, string tag, float radius)
    {
        var body = new GameObject(name) { tag = tag };
        body.AddComponent<Collider>().radius = radius;
        return body;
    }

    // A point on the ground facing the player's start.
    static Transform Point(float x, float z)
    {
        var point = new GameObject("point").transform;
        point.position = new Vector3(x, 0, z);
        point.rotation = Quaternion.LookRotation(-point.position);
        return point;
    }

    // The player at the origin facing +z, spawn points 20 ahead, goal points beyond 30; prefabs stay out of the scene.
    public static GameManager Build(int chase)
    {
        Engine.Reset();
        var shell = Body("shell", "Shell", 0.25f);
        shell.AddComponent<AudioSource>();
        shell.AddComponent<Shell>();
        var missile = Body("missile", null, 0.5f).AddComponent<homingMissile>();
        missile.rocket = missile.gameObject.AddComponent<Rigidbody>();
        missile.turn = 5;
        var tank = Body("tank", "tanks", 2);
        tank.AddComponent<NavMeshAgent>();
        var enemy = tank.AddComponent<EnemyTank>();
        enemy.goal = new[] { Point(-40, 40), Point(40, 40), Point(0, 60) };
        enemy.prefabBullet = shell.AddComponent<Rigidbody>();
        enemy.shootForce = 1000;
        enemy.shootPosition = tank.transform;
        enemy.chase = chase;
        var player = Body("player", "Player", 1);
        player.AddComponent<PlayerControl>();
        var shoot = player.AddComponent<Shoot>();
        shoot.prefabBullet = enemy.prefabBullet;
        shoot.shootForce = 1000;
        shoot.shootPosition = player.transform;
        shoot.rocket = missile.rocket;
        shoot.player = player.AddComponent<Rigidbody>();
        Object.Instantiate(player, Vector3.Zero, Quaternion.Identity);
        var game = new GameObject("game").AddComponent<GameManager>();
        game.spawnTank = tank;
        game.spawnPt = new[] { Point(0, 20), Point(8, 20) };
        return Object.Instantiate(game, Vector3.Zero, Quaternion.Identity);
    }

    public static void Step(string line)
    {
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        Input.keys = new(words.Skip(1));
        for (int i = int.Parse(words[0]); i > 0; i--)
        {
            Engine.Frame();
            if (Engine.frame % 50 == 0)
                System.Console.WriteLine($"{Engine.frame / 50}s " + string.Join("  ", Engine.objects.Where(g => g.GetComponent<Collider>() != null)
                    .Select(g => $"{g.name} {Vector3.Round(g.transform.position) + Vector3.Zero}"))); // + Zero turns -0 into 0
        }
    }
}
