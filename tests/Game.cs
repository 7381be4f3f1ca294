using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scene on a fresh engine and acts as the player does.</summary>
public static class Game
{
    public static GameScene Load(bool keyboard = false, Action saved = null,
        NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork)
    {
        Engine.Reset();
        Engine.Echo = false;
        UnityEngine.Random.InitState(7);
        Application.internetReachability = network;
        saved?.Invoke();
        GameScene.Register(keyboard);
        SceneManager.LoadScene(GameScene.Name);
        return GameScene.Current;
    }

    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.True(Program.Run(command), command);
        }
    }

    public static int Count(string text) => Engine.Printed.Count(line => line.Contains(text));

    public static object Get(object target, string field) => Program.Field(target, field);

    public static void Set(object target, string field, object value) => GameScene.Set(target, field, value);

    public static Vector3 At(this GameObject gameObject) => gameObject.transform.position;

    /// <summary>Lifts the ball, still, 1.5 above a new hoop, so that it drops through it.</summary>
    public static GameObject HoopUnderBall(GameScene scene)
    {
        var ball = scene.Player.At();
        var hoop = UnityEngine.Object.Instantiate(scene.HoopPrefab, new Vector3(ball.x, ball.y + 1.5f, 0), Quaternion.identity);
        scene.Player.transform.position = new Vector3(ball.x, ball.y + 3, 0);
        scene.Player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        return hoop;
    }

    /// <summary>Carries the ball high over the course, distance to the right, as the camera follows.</summary>
    public static void Travel(GameScene scene, float distance)
    {
        scene.Player.GetComponent<Rigidbody2D>().isKinematic = true;
        for (float moved = 0; moved < distance; moved += 0.2f)
        {
            scene.Player.transform.position = new Vector3(scene.Player.At().x + 0.2f, 8, 0);
            Engine.Frame();
        }
    }

    /// <summary>The blocks, spikes and gems that a layout took from the pools.</summary>
    public static GameObject[] Blocks(Obstacle obstacle) =>
        ((IEnumerable)Get(obstacle, "pooledGameObjects")).Cast<object>().Select(p => (GameObject)Get(p, "obj")).ToArray();
}
