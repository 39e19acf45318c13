/*
 * Indexes pooled obstacle branches so that an obstacle can be fetched by difficulty level and
 * number. Start reads the pooled objects of the ObjectPoolerScript on the same object, which must
 * have run first. From their child hierarchy it builds a branch, level and obstacle table, with
 * the obstacle count per level taken from the first branch. GetObstacle picks a random or
 * requested obstacle and looks through the branch copies for one that is inactive, moving on to
 * the next number when all copies are in use.
 */
using UnityEngine;


struct Level
{
    public GameObject[] Obstacles;
}

struct Branch
{
    public Level[] Levels;
}

class ObstaclesMasterPoolerManager : MonoBehaviour {

    ObjectPoolerScript objPool;

    GameObject[] branchObjs;
    Branch[] branches;

    public int diffCount;

    int[] obstNum;

    string lastPooledID;

    public void Start()
    {
        objPool = gameObject.GetComponent<ObjectPoolerScript>();
        branchObjs = objPool.pooledObjects;

        diffCount = branchObjs[0].transform.childCount;
        obstNum = new int[diffCount];
        for (int i = 0; i < diffCount; i++)
        {
            // Stores the highest valid obstacle index for each level, so a level with 5 children
            // stores 4.
            obstNum[i] = branchObjs[0].transform.GetChild(i).childCount - 1;
        }

        branches = new Branch[objPool.pooledAmount];

        for (int i = 0; i < objPool.pooledAmount; i++)
        {
            branches[i].Levels = new Level[branchObjs[i].transform.childCount];

            for (int j = 0; j < branchObjs[i].transform.childCount; j++)
            {
                branches[i].Levels[j].Obstacles = new GameObject[branchObjs[i].transform.GetChild(j).childCount];

                for (int k = 0; k < branchObjs[i].transform.GetChild(j).childCount; k++)
                {
                    branches[i].Levels[j].Obstacles[k] = branchObjs[i].transform.GetChild(j).GetChild(k).gameObject;
                }
            }
        }
    }

    public GameObject GetObstacle(int diff, int num)
    {
        if (num == -1)
        {
            // A num of -1 asks for a random pick: a level from 0 to diff inclusive, then an
            // obstacle within that level.
            diff = Random.Range(0, diff + 1);
            num = Random.Range(0, obstNum[diff] + 1);
        }
        else if (num > obstNum[diff])
        {
            num = 0;
        }

        GameObject pooledObject = branches[0].Levels[diff].Obstacles[num];

        // If the chosen name matches the previous call's pick, the search moves on to the next
        // number.
        if (lastPooledID != pooledObject.name)
        {
            lastPooledID = pooledObject.name;
            // Walks the copies in branch 1 onward until it finds one that is inactive in the
            // hierarchy.
            for (int i = 1; pooledObject.activeInHierarchy && i < objPool.pooledAmount; i++)
            {
                pooledObject = branches[i].Levels[diff].Obstacles[num];
            }
            if (pooledObject.activeInHierarchy)
                pooledObject = GetObstacle(diff, num + 1);
        }
        else
            pooledObject = GetObstacle(diff, num + 1);

        return pooledObject;
    }
}
