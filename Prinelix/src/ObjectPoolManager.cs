using System.Collections.Generic;
using UnityEngine;

// Reuses copies of prefabs: a pooled object is switched off and kept for the next CreatePooled of
// the same prefab instead of being destroyed.
public static class ObjectPoolManager
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> _pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> _prefabs = new Dictionary<GameObject, GameObject>();

    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (_pools.TryGetValue(prefab, out Stack<GameObject> pool))
        {
            while (pool.Count > 0)
            {
                GameObject pooled = pool.Pop();
                // Pooled objects go with their scene.
                if (pooled != null)
                {
                    pooled.transform.position = position;
                    pooled.transform.rotation = rotation;
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }
        GameObject created = Object.Instantiate(prefab, position, rotation);
        _prefabs[created] = prefab;
        return created;
    }

    // Leaves its parent at once (callers count on the parent's children shrinking); an object the
    // pool didn't make is destroyed.
    public static void DestroyPooled(GameObject gameObject)
    {
        gameObject.transform.SetParent(null);
        if (!_prefabs.TryGetValue(gameObject, out GameObject prefab))
        {
            Object.Destroy(gameObject);
            return;
        }
        gameObject.SetActive(false);
        if (!_pools.TryGetValue(prefab, out Stack<GameObject> pool))
        {
            _pools[prefab] = pool = new Stack<GameObject>();
        }
        pool.Push(gameObject);
    }
}
