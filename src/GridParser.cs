/*
 * Loads obstacle layouts from text resources on first use and serves them per world. Regular
 * obstacles are grouped by world and handed out one after another in a shuffled order. Each
 * world's starting obstacle is kept apart and returned on request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridParser {
    private static string ObstaclesPath = Application.streamingAssetsPath + "/Obstacles";

    private static List<ObstacleData>[] Obstacles = new List<ObstacleData>[Enums.WorldCount];

    private static int[] currentObstacle = new int[Enums.WorldCount];

    private static ObstacleData[] startingObstacles = new ObstacleData[Enums.WorldCount+1];

    /// <summary>
    /// Advances the index, and on wrap the list is reshuffled so each pass uses a new order.
    /// </summary>
    private static void IncrementObstacleIndex(int world)
    {
        currentObstacle[world] += 1;
        if (currentObstacle[world] >= Obstacles[world].Count)
        {
            currentObstacle[world] = 0;
            Obstacles[world].Shuffle();
        }
    }

    public static ObstacleData GetRandomObstacle(int world)
    {
        // Lazy load: both public getters check the first world's list, so loading happens once, on
        // whichever call comes first.
        if (Obstacles[0] == null)
        {
            GenerateObstacles();
        }

        // Past the last world, each call draws from a randomly chosen world.
        if (world >= Enums.WorldCount)
        {
            world = UnityEngine.Random.Range(0, Enums.WorldCount);
        }
        List<ObstacleData> obstacles = Obstacles[world];
        // Read before advancing, since a wrap reshuffles the list.
        ObstacleData obstacle = obstacles[currentObstacle[world]];
        IncrementObstacleIndex(world);
        return obstacle;
    }

    public static ObstacleData GetStartingObstacle(int world) {
        if (Obstacles[0] == null)
        {
            GenerateObstacles();
        }

        return startingObstacles[world];
    }

    private static void GenerateObstacles()
    {
        TextAsset[] grids = Resources.LoadAll<TextAsset>("Obstacles");
        List<ObstacleData> generatedObstacles = new List<ObstacleData>();
        foreach (TextAsset grid in grids)
        {
            ObstacleData obstacle = new ObstacleData(grid.text);
            if (obstacle.IsWorldStartObstacle)
            {
                // The first character of the name is the world index, so "2Start" becomes the
                // starting obstacle of world 2.
                startingObstacles[Convert.ToInt32(obstacle.Name.Substring(0, 1))] = obstacle;
                continue;
            }
            if (Obstacles[obstacle.World] == null)
            {
                Obstacles[obstacle.World] = new List<ObstacleData>();
            }
            Obstacles[obstacle.World].Add(obstacle);
        }

        // Every world from 0 to WorldCount - 1 needs at least one regular obstacle file, because
        // each list is shuffled here.
        foreach (List<ObstacleData> worldObstacles in Obstacles)
        {
            worldObstacles.Shuffle();
        }
    }
}
