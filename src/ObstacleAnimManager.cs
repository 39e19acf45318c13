/*
 * Spins an obstacle continuously and glides it back and forth between its start position and
 * positionTo, taking moveTime seconds per leg.
 */
using UnityEngine;

public class ObstacleAnimManager : MonoBehaviour
{
    public Vector3 positionTo;
    public float moveTime;

    public Vector3 rotationVector;
    public float rotationSpeed;

    Quaternion rot;
    Vector3 initPos;

    float timer;

    void Start()
    {
        initPos = transform.localPosition;
        rot = transform.localRotation;
        timer = 0;
    }

	void Update()
    {
        timer += Time.deltaTime;
        if (timer >= moveTime)
        {
            timer = moveTime;
        }

        rot.eulerAngles += rotationVector * rotationSpeed * Time.deltaTime;
        transform.localRotation = rot;
        transform.localPosition = Vector3.Lerp(initPos, positionTo, timer / moveTime);

        // At each end the two positions swap and the timer restarts, so the next leg runs in
        // reverse.
        if(timer >= moveTime)
        {
            Vector3 temp = positionTo;
            positionTo = initPos;
            initPos = temp;

            timer = 0;
        }
    }

}
