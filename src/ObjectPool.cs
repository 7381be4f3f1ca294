/*
 * Keeps reusable copies of one prefab so callers can borrow and hand back instances instead of
 * creating new ones each time. InitPool must run before the other methods; it fills the list with
 * 40 free copies. GetPooledObject hands out the first free entry and marks it taken.
 * ReturnPooledObject only sets the flag back; it neither deactivates nor moves the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    public GameObject pooledObject;
    private int pooledAmount = 40;
    private bool willGrow = true;
    private bool initialized = false;

    private List<PoolObject> pooledObjects;

    private class PoolObject
    {
        public bool available;
        public GameObject poolObject;

        public PoolObject(GameObject poolObject, bool available)
        {
            this.available = available;
            this.poolObject = poolObject;
        }
    }

    void Start()
    {
		
    }
    public void InitPool(GameObject pooledObject)
    {
        if (initialized)
        {
            // else the projectile pool is initialized repeatedly when chaging scenes
            // and accumulating unused projectiles takes too much memory
            return;
        }
        this.pooledObject = pooledObject;
        pooledObjects = new List<PoolObject>();
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = Instantiate(pooledObject, new Vector3(-100, -100, -100), Quaternion.identity);
            pooledObjects.Add(new PoolObject(obj, true));
        }
        initialized = true;
    }
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // A null slot is refilled with a fresh, inactive instance, which is handed out at
            // once.
            if (pooledObjects[i] == null) 
            {
                GameObject obj = Instantiate(pooledObject);
                obj.SetActive(false);
                pooledObjects[i] = new PoolObject(obj, false);
                return pooledObjects[i].poolObject;
            }
            else if (pooledObjects[i].available)
            {
                pooledObjects[i].available = false;
                return pooledObjects[i].poolObject;
            }
        }
        // When every entry is taken, a new copy is appended and returned already marked in use;
        // with willGrow false the caller gets null.
        if (willGrow)
        {
            GameObject obj = Instantiate(pooledObject);
            pooledObjects.Add(new PoolObject(obj, false));
            return obj;
        }
        return null;
    }
    /// <summary>
    /// Objects not in the pool are ignored, and returning one twice just sets the flag again.
    /// </summary>
    public void ReturnPooledObject(GameObject obj)
    {
        foreach (PoolObject item in pooledObjects)
        {
            if (obj == item.poolObject)
            {
                item.available = true;
            }
        }
    }
}
