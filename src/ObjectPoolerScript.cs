/*
 * On Start, creates pooledAmount inactive copies of pooledObject and stores them in pooledObjects,
 * which other components read to pick instances; pooledObject must be assigned.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ObjectPoolerScript : NetworkBehaviour 
{
    public GameObject pooledObject;    
    public GameObject[] pooledObjects;    
    public int pooledAmount = 4;       
  
    void Start ()
    {
        pooledObjects = new GameObject[pooledAmount];
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = Instantiate(pooledObject);
            obj.SetActive(false);
            pooledObjects[i] = obj;
        }
    }
}
