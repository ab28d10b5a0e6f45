/*
 * Tracks caller-supplied GameObjects, each with a free flag. GetFreeObject hands out the first
 * free one and marks it taken, and SetFreeObject marks it free again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool
{
    public class PoolObject
    {
        private GameObject gameObject;

        public bool isFree;

        public PoolObject(GameObject go)
        {
            gameObject = go;
            isFree = true;
        }

        public GameObject Object
        {
            get { return gameObject; }
        }
    }

    public List<PoolObject> pool;
	
    /// <summary>
    /// poolDim is only the list's starting capacity; AddObject can grow the pool past it.
    /// </summary>
    public Pool(int poolDim)
    {
        pool = new List<PoolObject>(poolDim);
    }

    public void AddObject(GameObject go)
    {
        pool.Add(new PoolObject(go));
    }

    public GameObject GetFreeObject()
    {
        foreach(PoolObject obj in pool)
        {
            if(obj.isFree)
            {
                obj.isFree = false;
                return obj.Object;
            }
        }

        // Null means every object is in use, since the pool never creates objects itself.
        return null;
    }

    public void SetFreeObject(GameObject freedObject)
    {
        foreach(PoolObject obj in pool)
        {
            // Matching is by reference and stops at the first hit; an object that is not in the
            // pool is ignored.
            if(obj.Object == freedObject)
            {
                obj.isFree = true;
                return;
            }
        }
    }	
}
