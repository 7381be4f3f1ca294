/*
 * Builds the endless level by placing obstacles one after another on a skewed grid. Start places
 * world 0's starting obstacle. After that, each Obstacle raises the spawn event once when its
 * right edge nears the camera, and SpawnNewObstacle places the next one a random jump beyond the
 * column and row where the previous one ended. A world change only sets a flag, so the next spawn
 * uses that world's starting obstacle and later spawns draw random obstacles from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockGridManager : MonoBehaviour {
    [SerializeField]
    private GameObject ObstaclePrefab;
    [SerializeField]
    private Vector3 GridStartPosition = Vector3.zero;
    
    /// <summary>
    /// Candidate gaps between obstacles, in columns (x) and rows (y). Set in the inspector; the
    /// list needs at least one entry.
    /// </summary>
    public List<IntVector2> PossibleJumps;

    private Obstacle lastObstacle;
    private int lastObstacleBlockRow;
    private int lastObstacleBlockColumn;
    private int currentWorld;
    private int currentVisualWorld;
    private bool worldChanged;

    void OnEnable ()
    {
        Events.deleteObstacle += DeleteObstacle;
        Events.spawnNewObstacle += SpawnNewObstacle;
        Events.changeWorld += ChangeWorld;
    }

    void OnDisable ()
    {
        Events.deleteObstacle -= DeleteObstacle;
        Events.spawnNewObstacle -= SpawnNewObstacle;
        Events.changeWorld -= ChangeWorld;
    }
	// Use this for initialization
	void Start ()
    {
        SpawnObstacle(GridParser.GetStartingObstacle(0),0,0);
    }

    private void SpawnObstacle(ObstacleData obstacleData, int xPosition, int row)
    {
        Debug.Log("row: " + row + "start: " + obstacleData.StartOffset + "end: " + obstacleData.EndOffset);
        GameObject obstacle = Instantiate(ObstaclePrefab, transform);
        Obstacle obstacleScript = obstacle.GetComponent<Obstacle>();
        // Shifting by StartOffset puts the first filled row of the obstacle's left column on the
        // requested row. EndOffset then gives the row of its right column for the next placement.
        row += obstacleData.StartOffset;
        obstacleScript.Initialize(new Vector3(xPosition * Enums.GridSize.x + row * Enums.GridXOffset+GridStartPosition.x,
                row*Enums.GridSize.y + GridStartPosition.y, GridStartPosition.z),
            obstacleData, 0, 0, currentVisualWorld);
        lastObstacle = obstacleScript;
        lastObstacleBlockRow = row - obstacleData.EndOffset;
        lastObstacleBlockColumn = xPosition + obstacleData.Width;
    }

    private void DeleteObstacle(Obstacle obstacle)
    {
        obstacle.Deactivate();
    }

    private void SpawnNewObstacle(Obstacle prevObstacle)
    {
        ObstacleData nextObstacle;
        if (worldChanged)
        {
            nextObstacle = GridParser.GetStartingObstacle(currentWorld);
            worldChanged = false;
        }
        else
        {
            nextObstacle = GridParser.GetRandomObstacle(currentWorld);
        }
        IntVector2 randomJump = PossibleJumps[Random.Range(0, PossibleJumps.Count)];
        // The upper bound of Random.Range is exclusive for ints: with last row 3 and jump y 1 the
        // result is 0 to 3, then capped at GridRowCount.
        int randomYOffset = Mathf.Min(Enums.GridRowCount, Random.Range(0, lastObstacleBlockRow+randomJump.y));
        SpawnObstacle(nextObstacle, lastObstacleBlockColumn+randomJump.x, 
            randomYOffset+getObstacleHeightDifference(prevObstacle.ObstacleData, nextObstacle));
    }

    private int getObstacleHeightDifference(ObstacleData prevObstacle, ObstacleData nextObstacle)
    {
        return prevObstacle.Height - prevObstacle.EndOffset - (nextObstacle.Height - nextObstacle.StartOffset);
    }

    private void ChangeWorld(int world, int visualWorld)
    {
        currentWorld = world;
        currentVisualWorld = visualWorld;
        worldChanged = true;
    }
    
    [System.Serializable]
    public class IntVector2
    {
        public int x;
        public int y;
    }
}
