/*
 * Moves this transform onto a target. With speed zero or less it copies position and rotation
 * outright; otherwise it eases toward them each frame.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{

    public Transform target;
    public float speed;

    public bool matchPosition = true;
    public bool matchRotation = true;

    void Start()
    {
        if (speed <= 0)
        {
            FollowTarget();
        }
    }

    void Update()
    {
        FollowTarget();
    }

    void FollowTarget()
    {
        if (speed <= 0)
        {
            if (matchPosition)
            {
                transform.position = target.position;
            }

            if (matchRotation)
            {
                transform.rotation = target.rotation;
            }
        }
        else
        {
            if (matchPosition)
            {
                // Lerp with speed * deltaTime covers that fraction of the remaining gap each
                // frame, so it approaches without landing exactly; a factor of 1 or more snaps,
                // since Lerp and Slerp clamp t.
                transform.position = Vector3.Lerp(transform.position, target.position, speed * Time.deltaTime);
            }

            if (matchRotation)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, speed * Time.deltaTime);
            }
        }
    }
}
