/*
 * Places one obstacle's blocks, hoops and gems in the scene and manages its lifetime relative to
 * the camera. BlockGridManager calls Initialize once. Blocks come from PoolManager and are
 * positioned on a grid where each row up also shifts right, and the extreme X positions are
 * recorded. Each frame after that, Update compares the right edge with the camera: it asks once
 * for the next obstacle and later asks for its own removal, which ends in Deactivate returning the
 * blocks and destroying the hoops and itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    [SerializeField]
    private GameObject HoopPrefab;

    [SerializeField]
    private GameObject NewWorldTriggerPrefab;

    [SerializeField]
    private List<Sprite> WorldBlockSprite;
    
    private int startGridRow;
    private int endGridRow;
    private ObstacleData obstacleData;
    private bool initialized;
    private bool active;
    public bool isAnimating;
    private int visualWorld;

    private List<PooledObject> pooledGameObjects = new List<PooledObject>();
    private List<GameObject> hoops = new List<GameObject>();

    private float minXPosition = Single.MaxValue;
    public float MinXPosition
    {
        get { return minXPosition; }
        set { minXPosition = value; }
    }

    private float maxXPosition = Single.MinValue;
    public float MaxXPosition
    {
        get { return maxXPosition; }
        set { maxXPosition = value; }
    }
    
    public ObstacleData ObstacleData
    {
        get { return obstacleData; }
        set { obstacleData = value; }
    }

    public int EndGridRow
    {
        get { return endGridRow; }
        set { endGridRow = value; }
    }

    private float cameraWidth;
    private bool shouldTriggerNewSpawn = true;

    /// <summary>
    /// Hoops sit one unit right of and three units above their block.
    /// </summary>
    private Vector2 hoopOffset = new Vector2(1.0f, 3.0f);
    
    private void Update()
    {
        if (!initialized || !active)
        {
            return;
        }

        float cameraXPosition = Camera.main.transform.position.x;
        // cameraWidth is half the visible width, so this tests whether the right-most block has
        // fallen more than the offset behind the left edge of the view.
        if (MaxXPosition < cameraXPosition - cameraWidth - Enums.ObstacleGenerationCameraOffset)
        {
            Events.OnDeleteObstacle(this);
        }
        // The next obstacle is requested as soon as this one's right-most block comes within the
        // offset of the view's right edge.
        if (shouldTriggerNewSpawn && MaxXPosition < cameraXPosition + cameraWidth + Enums.ObstacleGenerationCameraOffset)
        {
            Events.OnSpawnNewObstacle(this);
            shouldTriggerNewSpawn = false;
        }
    }

    public void Initialize(Vector3 startPosition, ObstacleData obstacleData, int startRow, int endRow, int visualWorld)
    {
        startGridRow = startRow;
        EndGridRow = endRow;
        ObstacleData = obstacleData;
        this.visualWorld = visualWorld;
        // Needed by Update. initialized and active are set last, so Update does nothing until
        // everything is placed.
        cameraWidth = Camera.main.orthographicSize * Camera.main.aspect;
        SpawnBlocks(startPosition);
        SpawnTriggers(startPosition, obstacleData);
        initialized = true;
        active = true;
    }

    private void SpawnBlocks(Vector3 startPosition)
    {
        BlockData[,] blocks = ObstacleData.Blocks;
        
        // The first index is the row from the top and the second is the column; they are passed on
        // as y and x.
        for (int i = 0; i < blocks.GetLength(0); i++)
        {
            for (int j = 0; j < blocks.GetLength(1); j++)
            {
                BlockData blockData = blocks[i, j];
                if (blockData == null)
                {
                    continue;
                }
                GameObject blockOrSpike = InstantiateBlock(blockData.BlockType, j, i, startPosition);
                if (blockData.HasHoop)
                {
                    InstantiateHoop(blockOrSpike);
                }
                if (blockData.CanHaveGem)
                {
                    InstantiateGem(blockOrSpike, j, i, startPosition);
                }
                // AnimationData may be null when the cell had no animation fields; the controller
                // receives it either way.
                if (blockData.BlockType == Enums.BlockType.Grass ||
                         blockData.BlockType == Enums.BlockType.Spike)
                {
                    BlockAnimationController blockAnimation = blockOrSpike.GetComponent<BlockAnimationController>();
                    blockAnimation.InitializeAnimation(blockData.AnimationData, this);
                }
            }
        }
    }

    private void InstantiateHoop(GameObject ownerBlock)
    {
        GameObject hoop = Instantiate(HoopPrefab, new Vector3(ownerBlock.transform.position.x + hoopOffset.x, ownerBlock.transform.position.y + hoopOffset.y, ownerBlock.transform.position.z),
            HoopPrefab.transform.rotation, ownerBlock.transform);
        hoops.Add(hoop);
    }

    private void InstantiateGem(GameObject ownerBlock, int x, int y, Vector3 startPosition)
    {
        if (UnityEngine.Random.value > Enums.GemProbability)
        {
            return;
        }
        // A gem goes one row above its block (y - 1) and is parented to that block.
        GameObject gem = InstantiateBlock(Enums.BlockType.Gem, x, y-1, startPosition);
        gem.transform.SetParent(ownerBlock.transform);
    }
    
    private GameObject InstantiateBlock(Enums.BlockType blockType, int x, int y, Vector3 startPosition)
    {
        // Rows are flipped so the top row of the text sits highest. With Height 4, y = 0 is lifted
        // 4 rows and y = 3 one row, and each lift also moves the block right by GridXOffset.
        Vector3 instantiationPosition =
            startPosition +
            new Vector3(x * Enums.GridSize.x + (ObstacleData.Height - y) * Enums.GridXOffset,
                (ObstacleData.Height - y) * Enums.GridSize.y, 0);
        if (instantiationPosition.x < MinXPosition)
        {
            MinXPosition = instantiationPosition.x;
        }

        if (instantiationPosition.x > MaxXPosition)
        {
            MaxXPosition = instantiationPosition.x;
        }
        GameObject block = PoolManager.Instance.GetBlockOfType(blockType);
        block.transform.position = instantiationPosition;
        block.transform.rotation = Quaternion.identity;
        // Later columns and lower rows get lower sorting orders: with Width 5, column 2 row 1 gets
        // -11.
        block.SendMessage("SetSortingOrder", -1*(x*obstacleData.Width + y));
        if (blockType == Enums.BlockType.Grass) {
            block.SendMessage("SetSprite", WorldBlockSprite[visualWorld]);
        }
        block.SetActive(true);
        pooledGameObjects.Add(new PooledObject(blockType, block));
        return block;
    }

    private void SpawnTriggers(Vector3 startPosition, ObstacleData obstacleData) {
        // The first world's start obstacle gets no trigger; every other world start places one at
        // the obstacle's start position.
        if (obstacleData.IsWorldStartObstacle && obstacleData.Name != "0Start") {
            Instantiate(NewWorldTriggerPrefab, startPosition, NewWorldTriggerPrefab.transform.rotation);
        }
    }

    public void Deactivate()
    {
        if (!active)
        {
            return;
        }
        // Gems are in this list too; PoolManager destroys them instead of pooling them.
        foreach (PooledObject pooledObject in pooledGameObjects)
        {
            PoolManager.Instance.ReturnBlockOfType(pooledObject.obj, pooledObject.blockType);
        }
        // Hoops are children of pooled blocks, so they are destroyed separately. The null test
        // skips hoops that are already gone.
        foreach(GameObject hoop in hoops) {
            if (hoop != null) {
                Destroy(hoop);
            }
        }
        active = false;
        Destroy(gameObject);
    }

    private class PooledObject
    {
        public Enums.BlockType blockType;
        public GameObject obj;

        public PooledObject(Enums.BlockType blockType, GameObject obj)
        {
            this.blockType = blockType;
            this.obj = obj;
        }
    }
}
