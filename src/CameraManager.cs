/*
 * Moves and rolls the camera to follow a target that runs around the inside of a rectangular
 * tunnel. Start records the starting offset from the target and the spawn pose, and turns off
 * image effects at low quality levels. Each frame outside the main menu, Update eases the camera
 * toward the target plus an offset, and slerps its rotation toward a roll that matches the
 * target's side. The offset and roll are rewritten whenever the target's PlayerManager reports a
 * side change. Reset restores the spawn pose and recomputes the offsets, so Start must have run
 * first.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraManager : MonoBehaviour
{

    public float vectorSpeed;               
    public float rotationSpeed;             
    public Transform followTarget;         
    /// <summary>
    /// Half-extents of the box that FixedPosition clamps the camera position into.
    /// </summary>
    readonly float locX = 9.2f;         
    readonly float locY = 3.77f;


    /// <summary>
    /// offset is the starting camera-to-target offset; activeOffset is offset with x and y swapped
    /// or negated to suit the current side.
    /// </summary>
    Vector3 offset, activeOffset;
    Quaternion newRot;
    PlayerManager pmScript;

    private Vector3 spawnPoint;
    private Quaternion spawnRotation;

    public void Reset()
    {
        transform.position = spawnPoint;
        transform.rotation = spawnRotation;
        // Recomputing from the restored spawn position gives the offset Start measured, provided
        // the target is also back at its spawn point.
        activeOffset = offset = transform.position - followTarget.position;
        newRot = Quaternion.identity;
    }

    Vector3 FixedPosition()
    {
        Vector3 cameraPosition = followTarget.position + activeOffset;
        // Clamping keeps the camera within ±9.2 by ±3.77 however far the target goes; for example,
        // an x of 11 becomes 9.2.
        cameraPosition.x = Mathf.Clamp(cameraPosition.x, -locX, locX);
        cameraPosition.y = Mathf.Clamp(cameraPosition.y, -locY, locY);
        return cameraPosition;
    }

    void Start()
    {
        pmScript = followTarget.GetComponent<PlayerManager>();
        newRot = Quaternion.identity;
        activeOffset = offset = transform.position - followTarget.position;

        switch (QualitySettings.GetQualityLevel())
        {
            case 0:
                GetComponent<Bloom>().enabled = false;
                GetComponent<Antialiasing>().enabled = false;
                break;
            case 1:
                GetComponent<Antialiasing>().enabled = false;
                break;
            default:
                break;
        }

        spawnPoint = transform.position;
        spawnRotation = transform.rotation;
    }

    void Update()
    {
        if (GameState.CurrState != GameState.MainMenu)
        {
            // A lerp factor of deltaTime times vectorSpeed covers a fraction of the remaining
            // distance each frame, so the camera closes in smoothly instead of snapping.
            transform.position = Vector3.Lerp(transform.position, FixedPosition(), Time.deltaTime * vectorSpeed);

            // The target roll and offset are rewritten only on the frame a side change is
            // reported; the Slerp below keeps easing toward them on every frame.
            if (pmScript.LocationChanged)
            {
                switch (pmScript.Location)
                {
                    case "Bottom":
                        newRot.eulerAngles = new Vector3(0, 0, 0);
                        activeOffset.x = offset.x;
                        activeOffset.y = offset.y;
                        break;
                    case "Left":
                        newRot.eulerAngles = new Vector3(0, 0, 270);
                        // On Left, x and y are swapped; Right also negates the new x, and Top
                        // negates y.
                        activeOffset.x = offset.y;
                        activeOffset.y = offset.x;
                        break;
                    case "Right":
                        newRot.eulerAngles = new Vector3(0, 0, 90);
                        activeOffset.x = -offset.y;
                        activeOffset.y = offset.x;
                        break;
                    case "Top":
                        newRot.eulerAngles = new Vector3(0, 0, 180);
                        activeOffset.x = offset.x;
                        activeOffset.y = -offset.y;
                        break;
                    default:
                        break;
                }
            }

            transform.rotation = Quaternion.Slerp(transform.rotation, newRot, Time.deltaTime * rotationSpeed);
        }
    }
}
