/*
 * Keeps a fixed set of pre-made objects per tag and hands them out in rotation instead of creating
 * new ones. Start fills one queue per configured Pool. The spawn methods take the front object,
 * place it and put it straight back at the end of the queue, so objects are reused oldest first.
 * despawnAll deactivates every object of a tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletPool : MonoBehaviour
{
    public static BulletPool Instance;

    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    [SerializeField] public List<Pool> pools; //stored according to unity inspector
    public Dictionary<string, Queue<GameObject>> poolDict;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Queues exist only after Start has run; a repeated tag makes Dictionary.Add throw.
        poolDict = new Dictionary<string, Queue<GameObject>>();
        foreach (Pool p in pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for (int i = 0; i < p.size; i++)
            {
                GameObject obj = Instantiate(p.prefab);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }

            poolDict.Add(p.tag, objectPool);
        }
    }

    public GameObject spawnFromPool(string tag, Vector2 position, Quaternion rotation)
    {
        // An unknown tag throws KeyNotFoundException, and a pool of size 0 makes Dequeue throw.
        GameObject objectToSpawn = poolDict[tag].Dequeue();
        objectToSpawn.SetActive(true);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;

        // The object goes back in the queue while still active, so when more than size objects are
        // needed the oldest live one is moved and reused. For example, with size 3 the fourth
        // spawn returns the first object.
        poolDict[tag].Enqueue(objectToSpawn);

        return objectToSpawn;
    }

    public GameObject spawnFromPool(string tag, Vector2 position, float velocity, Quaternion rotation)
    {
        GameObject objectToSpawn = poolDict[tag].Dequeue();
        objectToSpawn.SetActive(true);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;

        Rigidbody2D rb = objectToSpawn.GetComponent<Rigidbody2D>();
        // Velocity is applied along the object's up direction after the rotation above has been
        // set.
        rb.velocity = (rb.transform.up * velocity);

        poolDict[tag].Enqueue(objectToSpawn);

        return objectToSpawn;
    }

    public void despawnAll(string tag)
    {
        foreach (GameObject obj in poolDict[tag])
        {
            obj.SetActive(false);
        }
    }
}
