using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools instances per prefab: an inactive instance is reused before a new one is made. An instance goes
/// back to the pool by being deactivated.
/// </summary>
public class Recycler
{
    private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pools.Add(prefab, pool);
        }

        pool.RemoveAll(instance => !instance);
        GameObject reused = pool.Find(instance => !instance.activeSelf);
        if (reused == null)
        {
            GameObject created = Object.Instantiate(prefab, position, rotation);
            pool.Add(created);
            return created;
        }

        reused.transform.position = position;
        reused.transform.rotation = rotation;
        reused.SetActive(true);
        return reused;
    }
}
