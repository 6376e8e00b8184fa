/*
 * Builds one queue of inactive prefab instances per tag in Start, each created as a child of this
 * object from the pools list. SpawnFromPool takes an instance off its queue, places it and
 * activates it; ReturnToPool deactivates it and queues it again. The first instance to Awake
 * becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public List<Pool> pools;
    public Dictionary<string, Queue<GameObject>> poolDictionary;

    public static FishPooler instance;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    void Start()
    {
        poolDictionary = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool pool in pools)
        {
            Queue<GameObject> fishQueue = new Queue<GameObject>();

            for (int i = 0; i < pool.size; i++)
            {
                GameObject spawnFish = Instantiate(pool.prefab, transform);
                spawnFish.SetActive(false);
                fishQueue.Enqueue(spawnFish);
            }

            // Dictionary.Add throws if two pools share a tag.
            poolDictionary.Add(pool.tag, fishQueue);

        }
    }

    public GameObject SpawnFromPool(string poolTag, Vector3 position)
    {
        // Returns null for an unknown tag or when all instances of that tag are out.
        if (!poolDictionary.ContainsKey(poolTag) || IsQueueEmpty(poolTag))
        {
            return null;
        }

        GameObject objectToSpawn = poolDictionary[poolTag].Dequeue();
        objectToSpawn.transform.position = position;
        objectToSpawn.SetActive(true);

        return objectToSpawn;
    }

    /// <summary>
    /// For an unknown tag, the object stays active and goes back to no queue.
    /// </summary>
    public void ReturnToPool(ref GameObject objectToReturn, string poolTag)
    {
        if (poolDictionary.ContainsKey(poolTag))
        {
            poolDictionary[poolTag].Enqueue(objectToReturn);
            objectToReturn.SetActive(false);
        }
    }

    public bool IsQueueEmpty(string poolQueueTag)
    {
        return poolDictionary[poolQueueTag].Count <= 0;
    }


}
