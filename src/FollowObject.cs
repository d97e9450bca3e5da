/*
 * Keeps the starting offset to objectToFollow on X and Z in LateUpdate, while its own height stays
 * unchanged.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
    public Transform objectToFollow;
    private Vector3 offset;

    void Start()
    {
        offset = transform.position - objectToFollow.position;
    }

    void LateUpdate()
    {
        transform.position = new Vector3(objectToFollow.position.x, transform.position.y - offset.y, objectToFollow.position.z) + offset;
    }
}
