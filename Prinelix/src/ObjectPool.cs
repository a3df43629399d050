/*
 * Reuses GameObjects instead of creating new ones: Recycle deactivates an object and queues it
 * under the pool, and Instanciate hands queued objects back in FIFO order, cloning Prefab only
 * when the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    private GameObject prefab;
    private Queue<GameObject> pool;

    public GameObject Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

    public int Count
    {
        get { return pool.Count; }
    }

    public void Awake()
    {
        // The queue exists only after Awake, so Count, Instanciate and Recycle need Awake to have
        // run first.
        pool = new Queue<GameObject>();
    }

    public GameObject Instanciate(Vector3 position, Quaternion rotation)
    {
        GameObject obj;
        if (pool.Count < 1)
        {
            // Prefab must be assigned before this first call on an empty pool.
            obj = Instantiate(prefab, position, rotation);
        }
        else
        {
            obj = pool.Dequeue();
            obj.transform.parent = null;
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            // Unity runs Start only once per component, so reused objects get it again by message;
            // fresh instances get it naturally.
            obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        }

        return obj;
    }

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        // Parked under the pool's own GameObject until handed out again, which sets its parent
        // back to null.
        obj.transform.parent = gameObject.transform;
        pool.Enqueue(obj);
    }
}
