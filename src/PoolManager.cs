/*
 * Hands out and takes back blocks of three kinds, each kind served by its own ObjectPool component
 * that Awake adds to this object. Grass and spike blocks go back into their pools. Gems are
 * destroyed on return, so nothing is returned to the gem pool from here.
 */
using UnityEngine;

public class PoolManager : Singleton<PoolManager> {
    private ObjectPool blockPool;
    private ObjectPool spikePool;
    private ObjectPool gemPool;

    public GameObject blockPrefab;
    public GameObject spikePrefab;
    public GameObject gemPrefab;

	private void Awake()
    {
        // Each pool is created once and filled from its prefab.
        if (blockPool == null)
        {
            blockPool = gameObject.AddComponent<ObjectPool>();
            blockPool.InitPool(blockPrefab);
        }

        if (spikePool == null)
        {
            spikePool = gameObject.AddComponent<ObjectPool>();
            spikePool.InitPool(spikePrefab);
        }
        
        if (gemPool == null)
        {
            gemPool = gameObject.AddComponent<ObjectPool>();
            gemPool.InitPool(gemPrefab);
        }
    }

    public GameObject GetBlockOfType(Enums.BlockType blockType)
    {
        return GetPoolForType(blockType).GetPooledObject();
    }

    public void ReturnBlockOfType(GameObject block, Enums.BlockType blockType)
    {
        if (blockType == Enums.BlockType.Gem) {
            Destroy(block);
            return;
            
        }
        GetPoolForType(blockType).ReturnPooledObject(block);
    }

    private ObjectPool GetPoolForType(Enums.BlockType blockType) {
        // An unknown type is logged and falls back to the grass block pool.
        ObjectPool pool = blockPool;
        switch (blockType)
        {
            case Enums.BlockType.Grass:
                pool = blockPool;
                break;
            case Enums.BlockType.Spike:
                pool = spikePool;
                break;
            case Enums.BlockType.Gem:
                pool = gemPool;
                break;
            default:
                Debug.LogError("Wrong block pool requested!");
                break;
        }

        return pool;
    }
}
