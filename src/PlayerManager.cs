/*
 * Moves the player around the four inner sides of a rectangular tunnel and runs its flip, death
 * and respawn animations. In Running, horizontal mouse movement moves the player along its current
 * side. When a limit is passed, LocationCheck switches to the adjacent side and sets matching
 * gravity. A right click starts a flip to the opposite side, played out over flipTime in Flipping.
 * Hitting an obstacle sets Hit and Frozen; Respawn then rebuilds the broken model through
 * DestructionManager while easing the player back to spawn over respawnTime, ending in Frozen.
 * GameManager and CameraManager read Hit, Location and LocationChanged every frame.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    #region public attributes

    //arbitrary value add for obstacles collision
    public Vector3 force;
    public float sensitivity;

    public float flipTime;
    public float respawnTime;

    public float gravityStrength;
    public string startingState;

    #endregion

    #region private attributes

    /// <summary>
    /// Limits at which the player switches side, with slightly wider clamp bounds so a position
    /// past a limit is still detected after clamping.
    /// </summary>
    const float locX = 9.5f, locX_DZ = 9.6f;
    const float locY = 4.07f, locY_DZ = 4.08f;

    GameObject whole, destroyed;
    bool destroy;
    DestructionManager dmScript;

    string objectState = ObjectState.MainMenu;
    Vector3 velocity;
    Vector3 prevPosition, newPosition;
    float simulatedAngle;//simulated rotation z component
    Quaternion prevRotation, newRotation;
    float timer;

    bool hit;
    public string prevLocation;
    public string location;
    public bool locationChanged;

    Vector3 spawnPoint;
    string spawnLocation;
    Quaternion spawnRotation;

    /// <summary>
    /// Movement direction for each side; Top and Left are the reverse of Bottom and Right, so a
    /// flip only has to negate velocity.
    /// </summary>
    readonly Vector3 velBottom = new Vector3(1f, 0f, 0f),
        velTop = new Vector3(-1f, 0f, 0f),
        velLeft = new Vector3(0f, -1f, 0f),
        velRight = new Vector3(0f, 1f, 0f);

    Rigidbody rb;

    SoundManager soundManager;

    #endregion

    public bool Hit
    {
        get
        {
            return hit;
        }
        set
        {
            hit = value;
            // Setting Hit swaps which model is visible: the broken one while hit, the whole one
            // otherwise.
            destroyed.SetActive(hit);
            whole.SetActive(!hit);
        }
    }

    public string Location
    {
        get
        {
            return location;
        }
    }

    public string PrevLocation
    {
        get
        {
            return prevLocation;
        }
    }

    public bool LocationChanged
    {
        get
        {
            return locationChanged;
        }
    }

    public string GetState()
    {
        return objectState;
    }

    public void ChangeState(string state)
    {
        // Reset runs only when the state actually changes; for any state other than MainMenu, the
        // player is then reinitialised and set to Running.
        if (objectState != state)
        {
            Reset();
        }

        objectState = state;
        if(objectState != ObjectState.MainMenu)
        {
            Init();
            Run();
        }
    }

    public void Reset()
    {
        transform.position = spawnPoint;
        transform.rotation = spawnRotation;
        prevLocation = location = spawnLocation;
        locationChanged = false;
        // Gravity points down again, which matches the Bottom spawn side.
        Physics.gravity = new Vector3(0, -gravityStrength, 0);

        dmScript.Reset();

        whole.SetActive(true);
        destroyed.SetActive(false);
    }

    public void Init()
    {
        Hit = false;
        prevLocation = location = spawnLocation;
        transform.rotation = newRotation = prevRotation = spawnRotation;
        transform.position = spawnPoint;
        // The spawn side is Bottom, so movement starts along +x.
        velocity = velBottom;
        simulatedAngle = 0;
    }

    public void Run()
    {
        objectState = ObjectState.Running;
    }

    public void Respawn()
    {
        dmScript.rebuildTime = respawnTime;
        dmScript.Rebuild = true;

        timer = 0;
        prevPosition = transform.position;
        newPosition = spawnPoint;

        // The return starts from a pure roll of simulatedAngle, the total turn built up by side
        // changes and flips, and lerps toward the spawn rotation.
        prevRotation.eulerAngles = new Vector3(0, 0, simulatedAngle);
        transform.rotation = prevRotation;
        newRotation = spawnRotation;

        prevLocation = location = spawnLocation;
        // Marked as changed so that CameraManager aims at the Bottom side on its next Update.
        locationChanged = true;
        Physics.gravity = new Vector3(0, -gravityStrength, 0);

        soundManager.PlayEffect(3);

        objectState = ObjectState.Respawning;
    }

    public void LocationCheck(float modifier)
    {
        // Cleared first so the flag is true only on the frame a switch happens.
        locationChanged = false;

        Vector3 clampPos = transform.position;
        clampPos.x = Mathf.Clamp(clampPos.x, -locX_DZ, locX_DZ);
        clampPos.y = Mathf.Clamp(clampPos.y, -locY_DZ, locY_DZ);

        // The current side is taken from velocity, not from the stored location: positive x is
        // Bottom, negative x is Top, and with no x component, positive y is Right and anything
        // else is Left.
        prevLocation = location = velocity.x > 0 ? "Bottom" : "Top";
        if (Mathf.Abs(velocity.x) <= 0)
        {
            prevLocation = location = velocity.y > 0 ? "Right" : "Left";
        }

        switch (location)
        {
            case "Bottom":
            case "Top":
                // Example: on Bottom at x = -9.55, clamping keeps -9.55, which is below -9.5, so
                // the player moves to Left, is pinned at x = -9.5, and gravity turns toward -x.
                if (clampPos.x < -locX)
                {
                    velocity = velLeft;
                    location = "Left";
                    clampPos.x = -locX;

                    Physics.gravity = new Vector3(-gravityStrength, 0, 0);
                }
                else if (clampPos.x > locX)
                {
                    velocity = velRight;
                    location = "Right";
                    clampPos.x = locX;

                    Physics.gravity = new Vector3(gravityStrength, 0, 0);
                }
                break;

            case "Right":
            case "Left":
                if (clampPos.y < -locY)
                {
                    velocity = velBottom;
                    location = "Bottom";
                    clampPos.y = -locY;

                    Physics.gravity = new Vector3(0, -gravityStrength, 0);
                }
                else if (clampPos.y > locY)
                {
                    velocity = velTop;
                    location = "Top";
                    clampPos.y = locY;

                    Physics.gravity = new Vector3(0, gravityStrength, 0);
                }
                break;
        }

        if (prevLocation != location)
        {
            locationChanged = true;
            soundManager.PlayEffect(4);

            // modifier is ±1 depending on mouse direction, so each side switch adds or removes a
            // quarter turn from the tracked angle.
            simulatedAngle += 90 * modifier;
            // The pinned position is applied only when the side changes; otherwise the translated
            // position stays.
            transform.position = clampPos;
        }
    }

    public void Destroy()
    {
        soundManager.PlayEffect(2);
        timer = 0;
        // destroy is consumed only in MainMenu state, where Update then hides the whole model
        // once.
        destroy = true;
        destroyed.SetActive(true);
    }

    void Start()
    {
        #region name changes = mess
        // The children are found by this object's name plus a suffix, so renaming the object
        // breaks these lookups.
        whole = transform.FindChild(name + "_Whole").gameObject;
        destroyed = transform.FindChild(name + "_Destroyed").gameObject;
        dmScript = destroyed.GetComponent<DestructionManager>();
        #endregion

        // The spawn pose is captured before ChangeState, whose Reset and Init move the player back
        // to it.
        spawnPoint = transform.position;
        spawnLocation = "Bottom";
        spawnRotation = transform.rotation;

        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        rb = GetComponent<Rigidbody>();   

        ChangeState(startingState);
    }

    void Update()
    {
        switch (objectState)
        {
            case ObjectState.MainMenu:
                if (destroy)
                {
                    destroy = false;
                    whole.SetActive(false);
                }
                break;

            case ObjectState.Running:
                // A sleeping rigidbody is woken each frame so it stays simulated while its
                // transform is moved directly.
                if (rb.IsSleeping())
                {
                    rb.WakeUp();
                }

                float modifier = Input.GetAxis("Mouse X");
                // Restoring prevRotation before Translate makes the move follow the local axes of
                // the last settled rotation.
                transform.rotation = prevRotation;
                // Distance is direction times sensitivity times mouse delta times frame time, so
                // moving the mouse left runs the player backwards along its side.
                transform.Translate(velocity * sensitivity * modifier * Time.deltaTime);

                LocationCheck(modifier < 0 ? -1 : 1);

                if (Input.GetMouseButtonDown(1))
                {
                    soundManager.PlayEffect(1);
                    soundManager.PlayEffect(4);

                    timer = 0;
                    // The flip starts and ends at the current pose; the switch below then mirrors
                    // the end position across the tunnel centre.
                    prevPosition = newPosition = transform.position;
                    prevRotation = newRotation = transform.rotation;
                    locationChanged = true;

                    newRotation.eulerAngles += new Vector3(0, 0, 180);
                    velocity *= -1;
                    // Velocity, gravity and target roll all invert together, so the player is
                    // pulled toward the opposite side, where it lands.
                    Physics.gravity *= -1;

                    simulatedAngle += 180;
                    switch (location)
                    {
                        case "Bottom":
                            newPosition.y *= -1;
                            // Example: flipping on Bottom at y = -4.07 sets the target to y = 4.07
                            // and the side to Top.
                            prevLocation = location = "Top";
                            break;

                        case "Top":
                            newPosition.y *= -1;
                            prevLocation = location = "Bottom";
                            break;

                        case "Right":
                            newPosition.x *= -1;
                            prevLocation = location = "Left";
                            break;

                        case "Left":
                            newPosition.x *= -1;
                            prevLocation = location = "Right";
                            break;
                    }

                    objectState = ObjectState.Flipping;
                }
                break;

            case ObjectState.Respawning:
                timer += Time.deltaTime;
                // When the time is up, the broken model is hidden, the pieces snap back through
                // Rebuild = false, and the player waits in Frozen until GameManager restarts it.
                if (timer > respawnTime)
                {
                    timer = respawnTime;
                    Hit = false;
                    dmScript.Rebuild = false;
                    objectState = ObjectState.Frozen;
                }
                // timer / respawnTime runs from 0 to 1, reaching exactly 1 on the last frame
                // because of the clamp above.
                transform.position = Vector3.Lerp(prevPosition, newPosition, timer / respawnTime);
                transform.rotation = Quaternion.Lerp(prevRotation, newRotation, timer / respawnTime);
                break;

            case ObjectState.Flipping:
                timer += Time.deltaTime;
                if (timer > flipTime)
                {
                    timer = flipTime;
                    objectState = ObjectState.Running;
                }
                transform.position = Vector3.Lerp(prevPosition, newPosition, timer / flipTime);
                transform.rotation = Quaternion.Lerp(prevRotation, newRotation, timer / flipTime);
                break;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        switch (other.gameObject.tag)
        {
            case "Obstacle":
                Hit = true;
                // Freezing stops movement in Update; the pieces of the now visible broken model
                // receive the force scaled by frame time.
                objectState = ObjectState.Frozen;
                dmScript.AddForce(force * Time.deltaTime);
                break;
        }
    }
}
