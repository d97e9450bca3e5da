/*
 * Hands any collider entering this trigger to worldCreator.DisableObject.
 */
using UnityEngine;

public class GarbageCollector : MonoBehaviour {
    public WorldCreator worldCreator;
    void OnTriggerEnter(Collider c)
    {
        worldCreator.DisableObject(c.gameObject);
    }
}
