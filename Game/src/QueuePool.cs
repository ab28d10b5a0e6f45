using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of inactive prefab instances under one parent; it grows by one instance whenever it runs
/// empty.
/// </summary>
public class QueuePool<T> where T: MonoBehaviour
{
    private List<T> poolList;
    private Queue<T> poolQueue;
    private T myPrefab;
    private Transform myParent;

    public QueuePool(T prefab, Transform parent, int count)
    {
        poolList = new List<T>();
        poolQueue = new Queue<T>();
        myPrefab = prefab;
        myParent = parent;
        
        for(int i = 0; i < count; i++)
        {
            CreateNewItemInstance();
        }
    }
    
    public void CreateNewItemInstance()
    {
        T new_item = (T) GameObject.Instantiate(myPrefab);
        new_item.gameObject.SetActive (false);
        // worldPositionStays false keeps the prefab's local layout under the new parent.
        new_item.transform.SetParent (myParent,false);
        poolList.Add(new_item);
        poolQueue.Enqueue(new_item);
    }

    /// <summary>
    /// Items come back active; an empty queue instantiates a new one rather than returning null.
    /// </summary>
    public T GetItemFromPool()
    {
        if(poolQueue.Count == 0)
        {
            CreateNewItemInstance();
        }
            
        T item = poolQueue.Dequeue();
        item.gameObject.SetActive(true);
        return item;
    }

    /// <summary>
    /// Put used item back in the queue for reuse.
    /// </summary>
    public void ReleaseItem(T item)
    {
        // Nothing stops an item from being released twice, which would queue it twice and hand it
        // out to two callers.
        item.gameObject.SetActive(false);
        poolQueue.Enqueue(item);
    }

    /// <summary>
    /// Release all items, could be use to reset the pool. Beware, bad usage cost too much performance (GC).
    /// </summary>
    public void ReleaseAllItems()
    {
        // The queue is rebuilt from poolList, so items released twice are queued only once after
        // this.
        poolQueue.Clear();

        foreach(T item in poolList)
        {
            item.gameObject.SetActive(false);
            poolQueue.Enqueue(item);
        }
    }

    /// <summary>
    /// Clear all items
    /// </summary>
    public void Clear()
    {
        // Only destroys items waiting in the queue; items still handed out stay in poolList and
        // alive.
        while (poolQueue.Count > 0)
        {
            T item = poolQueue.Dequeue();
            poolList.Remove(item);
            GameUtils.DestroyChildrenRecursive(item.transform, true);
            GameObject.Destroy(item.gameObject);
        }
    }
}
