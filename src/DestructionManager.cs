/*
 * Controls a set of child rigidbody pieces that form a broken model and can be put back together.
 * Start caches each child, its Rigidbody and its local position, and takes the first child's local
 * rotation as the shared rest rotation. Setting Rebuild to true makes the pieces kinematic and
 * snapshots where they lie, and Update then interpolates them back to rest over rebuildTime
 * seconds. Setting Rebuild to false, or calling Reset, snaps the pieces home and turns physics
 * back on. ToggleRigidbody flips the flags on every piece, so callers check the first piece's
 * isKinematic before calling it.
 */
using UnityEngine;

public class DestructionManager : MonoBehaviour
{
    public float rebuildTime;

    Vector3[] oPosition;
    Quaternion oRotation;

    Vector3[] nPosition;
    Quaternion[] nRotation;

    Transform[] child;
    Rigidbody[] childRB;

    int count;
    float timer;
    bool rebuild;

    public bool Rebuild
    {
        get
        {
            return rebuild;
        }
        set
        {
            rebuild = value;
            if (rebuild)
            {
                // Kinematic pieces are no longer moved by physics while they are being
                // interpolated.
                if (!childRB[0].isKinematic)
                {
                    ToggleRigidbody();
                }

                timer = 0;

                // The snapshot taken here is where each piece's interpolation in Update begins.
                SetCurrentState();
            }
            else
            {
                Reset();
            }
        }
    }

    public void Reset()
    {
        for (int i = 0; i < count; i++)
        {
            child[i].localRotation = oRotation;
            child[i].localPosition = oPosition[i];
        }

        // Turning physics back on lets the pieces fall apart again the next time the model is
        // shown.
        if (childRB[0].isKinematic)
        {
            ToggleRigidbody();
        }

        rebuild = false;
    }

    public void ToggleRigidbody()
    {
        for (int i = 0; i < count; i++)
        {
            childRB[i].useGravity = !childRB[i].useGravity;
            childRB[i].detectCollisions = !childRB[i].detectCollisions;
            childRB[i].isKinematic = !childRB[i].isKinematic;
        }
    }

    public void SetCurrentState()
    {
        for (int i = 0; i < count; i++)
        {
            nPosition[i] = child[i].localPosition;
            nRotation[i] = child[i].localRotation;
        }
    }

    public void AddForce(Vector3 force)
    {
        for (int i = 0; i < count; i++)
        {
            // Velocity is assigned directly, so every piece ends up with the same velocity instead
            // of receiving an added impulse.
            childRB[i].velocity = force;
        }
    }

    void Start()
    {
        count = transform.childCount;

        oPosition = new Vector3[count];
        nPosition = new Vector3[count];
        nRotation = new Quaternion[count];
        child = new Transform[count];
        childRB = new Rigidbody[count];

        for (int i = 0; i < count; i++)
        {
            child[i] = transform.GetChild(i);
            childRB[i] = child[i].GetComponent<Rigidbody>();

            oPosition[i] = transform.GetChild(i).transform.localPosition;

        }

        oRotation = child[0].localRotation;
    }

    void Update()
    {
        if (rebuild)
        {
            timer += Time.deltaTime;
            // The clamp makes the lerp below land exactly on rest (t = 1) on the last frame;
            // setting Rebuild to false also calls Reset.
            if (timer > rebuildTime)
            {
                timer = rebuildTime;
                Rebuild = false;
            }

            for (int i = 0; i < count; i++)
            {
                child[i].localRotation = Quaternion.Lerp(nRotation[i], oRotation, timer / rebuildTime);
                child[i].localPosition = Vector3.Lerp(nPosition[i], oPosition[i], timer / rebuildTime);
            }
        }
    }

}
