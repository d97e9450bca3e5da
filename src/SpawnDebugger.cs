using UnityEngine;

/// <summary>
/// Tags each platform with a spawn order number and the time it was spawned.
/// </summary>
public class SpawnDebugger : MonoBehaviour
{
    public int id;
    public string time;
    // Use this for initialization
    void Start()
    {
        // WorldCreator._ must already be set, which Awake does before any Start runs.
        id = WorldCreator._.GetIncremental();
        time = Time.time.ToString();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
