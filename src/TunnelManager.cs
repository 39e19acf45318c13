using System.Linq;
using UnityEngine;

/// <summary>
/// Controls the movement of the tunnel and its prefabs. The DiffModifier property sets the difficulty and speeds up the tunnel.
/// </summary>
public class TunnelManager : MonoBehaviour
{
    private Transform clone;

    private ObstaclesMasterPoolerManager ompmScript;
    private Vector3 baseVelocity;
    private int diffModifier;
    private int prefabCounter;
    private float offsetMagnitude;
    private float timer;
    private Transform[] child;
    private float[] childZ;
    private string objectState = ObjectState.MainMenu;
    private Vector3[] childSpawnPoints;

    public Transform prefabsHost;
    public Vector3 velocity;        //Velocity of the tunnel
    public Vector3 offset;          //Length of a prefab
    public float deathZoneNormal;   //How far is the prefab from the prefabHost before moving to the back
    public float deathZoneRespawn;  //The location in the z-axis where the rewinding tunnel lands on "respawn game"
    public float respawnTime;       //Time for Lerp
    public int treshold;            //Count of prefabs spawned before spawning the back which is empty.
    public string startingState;

    /// <summary>
    /// Public int property for the Tunnelmanager to know which difficulty it is at the moment.
    /// Also changes the velocity of the tunnel.
    /// </summary>
    public int DiffModifier
    {
        get
        {
            return diffModifier;
        }
        set
        {
            // Two difficulty steps make one obstacle tier, capped at the pooler's last tier, so a
            // value of 7 selects tier 3 when diffCount is at least 4.
            var check = value / 2;
            diffModifier = check < ompmScript.diffCount ? check : ompmScript.diffCount - 1;
            // Speed grows from the current velocity, not from the base, so each set adds value *
            // 10% of baseVelocity on top of earlier increases.
            var temp = velocity + baseVelocity * value * 0.1f;
            // The increase is dropped once half the new speed would reach one segment length,
            // which keeps a segment from skipping past the death zone and wrapping twice in a
            // frame.
            if (temp.magnitude * 0.5f < offsetMagnitude)
            {
                velocity = temp;
            }
            
        }
    }

    public int PrefabCounter
    {
        get
        {
            return prefabCounter;
        }
    }

    /// <summary>
    /// Used for checking which state the TunnelManager is on.
    /// </summary>
    /// <returns></returns>
    public string GetState()
    {
        return objectState;
    }

    /// <summary>
    /// Changes the state of objectState, if the tunnel is at a different state the reset function is called. Then the Init and Run functions gets called if the game state is not at mainmenu.
    /// </summary>
    /// <param name="state">String name of the state to change to.</param>
    public void ChangeState(string state)
    {
        // Positions and obstacles are reset only when the state really changes; the same state
        // again keeps the tunnel where it is.
        if (objectState != state)
        {
            Reset();
        }
        objectState = state;

        // Every state other than "mainmenu" ends in "running", since Run overwrites whatever state
        // was passed in.
        if (objectState != ObjectState.MainMenu)
        {
            Init();
            Run();
        }
    }

    /// <summary>
    /// Resets the concatenated tunnel prefabs back to its starting position.
    /// </summary>
    public void Reset()
    {
        // This relies on child still being in child-index order, which Sort changes while
        // respawning, so a child may get another child's spawn point.
        for (int i = 0; i < transform.childCount; i++)
        {
            child[i].localPosition = childSpawnPoints[i];
        }
        Clear();
    }

    /// <summary>
    /// Rotates the game object at 50% chance in the angle of the vectir.
    /// </summary>
    /// <param name="obj">Transform</param>
    /// <param name="rotVect">Vector3</param>
    public void RandomRotateOnVector(Transform obj, Vector3 rotVect)
    {
        var check = Random.Range(0, 2);
        if (check % 2 == 1)
        {
            var temp = obj.localRotation;
            temp.eulerAngles += rotVect;
            obj.localRotation = temp;
        }
    }

    /// <summary>
    /// Calls an object in the pooler with the difficulty
    /// </summary>
    /// <param name="obj">Transform where to insert the said object from the pooler</param>
    /// <param name="zPos">z-pos of the objet to insert</param>
    public void InsertObstacleTo(Transform obj, float zPos)
    {
        clone = ompmScript.GetObstacle(diffModifier, -1).transform;
        clone.parent = obj;
        clone.localPosition = new Vector3(0, 0, zPos);
        RandomRotateOnVector(clone, new Vector3(0, 0, 180));
        RandomRotateOnVector(clone, new Vector3(0, 180, 0));
        clone.gameObject.SetActive(true);
    }

    /// <summary>
    /// Initiates the tunnel by calling an object from the pooler to be inserted in the tunnel for variation
    /// </summary>
    public void Init()
    {
        // Difficulty and speed start over here, so a restart never keeps the previous run's speed.
        prefabCounter = 0;
        diffModifier = 0;
        velocity = baseVelocity;
        for (int i = 0; i < child.Length; i++)
        {
            // Only segments already behind the death zone are moved forward and filled; the rest
            // start empty.
            if (child[i].localPosition.z < deathZoneNormal)
            {
                child[i].localPosition += offset;
                InsertObstacleTo(child[i], -12.5f);
                InsertObstacleTo(child[i], 12.5f);
            }
        }
    }

    /// <summary>
    /// Starts movement of the tunnel
    /// </summary>
    public void Run()
    {
        objectState = ObjectState.Running;
    }

    /// <summary>
    /// Stops the movement of the tunnel
    /// </summary>
    public void Freeze()
    {
        objectState = ObjectState.Frozen;
    }

    /// <summary>
    /// Rewinds the tunnel. It is used by GameManager to make space for "respawn game" on the transition screen between Respawn game and Play
    /// </summary>
    public void Respawn()
    {
        timer = 0;
        objectState = ObjectState.Respawning;
    }

    /// <summary>
    /// Sorts the array of z-pos of the speific tunnel pages in order to get the min for filling in which only specific values are destroyed
    /// </summary>
    public void Sort()
    {
        for (int i = 0; i < child.Length; i++)
        {
            childZ[i] = child[i].localPosition.z;
        }
        // Sorts child along with childZ, so afterwards index i is the i-th nearest segment and the
        // Lerp targets keep the segments in order.
        System.Array.Sort(childZ, child);
    }
    /// <summary>
    /// Clears the tunnel page filling which are the obstacles
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < child.Length; i++)
        {
            foreach (var tunnelChild in child[i].Cast<Transform>().Where(tunnelChild => tunnelChild.gameObject.name != "Walls"))
            {
                tunnelChild.gameObject.SetActive(false);
            }
        }
    }

    private void Start()
    {
        // The inspector velocity becomes the base that Init returns to and that DiffModifier
        // multiplies.
        baseVelocity = velocity;
        offsetMagnitude = offset.magnitude;
        child = new Transform[transform.childCount];
        childZ = new float[transform.childCount];
        childSpawnPoints = new Vector3[transform.childCount];
        ompmScript = prefabsHost.GetComponent<ObstaclesMasterPoolerManager>();
        for (int i = 0; i < transform.childCount; i++)
        {
            child[i] = transform.GetChild(i).transform;
            childSpawnPoints[i] = child[i].localPosition;
            childZ[i] = childSpawnPoints[i].z;
        }

        ChangeState(startingState);
    }


    private void Update()
    {
        switch (objectState)
        {
            case ObjectState.Frozen:
                break;
            case ObjectState.Respawning:
                Sort();
                // Time is clamped to respawnTime so the Lerp factor ends at exactly 1 and the
                // equality check below can finish the rewind.
                timer += Time.deltaTime;

                if (timer > respawnTime)
                {
                    timer = respawnTime;
                }

                for (int i = 0; i < child.Length; i++)
                {
                    // Lerp from the current position with a growing factor eases toward 50 * i + 1
                    // and lands on it when the factor reaches 1.
                    child[i].localPosition = Vector3.Lerp(child[i].localPosition, new Vector3(0, 0, 50 * i + 1), timer / respawnTime);

                    // A segment pushed past deathZoneRespawn is emptied and moved back one segment
                    // length, the reverse of the wrap used while running.
                    if (child[i].localPosition.z > deathZoneRespawn)
                    {
                        foreach (var tunnelChild in child[i].Cast<Transform>().Where(tunnelChild => tunnelChild.gameObject.name != "Walls"))
                        {
                            tunnelChild.gameObject.SetActive(false);
                        }
                        child[i].localPosition -= offset;
                    }
                }

                // The rewind ends frozen, so the tunnel stays still until a state change starts it
                // again.
                if (timer == respawnTime)
                {
                    objectState = ObjectState.Frozen;
                }
                break;
            case ObjectState.Running:
                for (int i = 0; i < child.Length; i++)
                {
                    // Translate moves in the child's own space, so a rotated segment would move
                    // along its own axes.
                    child[i].Translate(velocity * Time.deltaTime);

                    if (child[i].localPosition.z < deathZoneNormal)
                    {
                        // Everything except the "Walls" child is deactivated, which puts pooled
                        // obstacles out of use before new ones are placed.
                        foreach (var tunnelChild in child[i].Cast<Transform>().Where(tunnelChild => tunnelChild.gameObject.name != "Walls"))
                        {
                            tunnelChild.gameObject.SetActive(false);
                        }
                        child[i].localPosition += offset;
                        // Every treshold-th recycled segment, starting with the first, stays
                        // empty, giving the player a clear stretch.
                        if (prefabCounter % treshold != 0)
                        {
                            InsertObstacleTo(child[i], -12.5f);
                            InsertObstacleTo(child[i], 12.5f);
                        }

                        prefabCounter++;
                    }
                }
                break;
            case ObjectState.MainMenu:
                for (int i = 0; i < child.Length; i++)
                {
                    child[i].Translate(velocity * Time.deltaTime);

                    // The menu drift wraps segments but never adds obstacles or counts them.
                    if (child[i].localPosition.z < deathZoneNormal)
                    {
                        child[i].localPosition += offset;
                    }
                }
                break;
        }
    }
}
