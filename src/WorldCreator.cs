/*
 * Builds a course ahead of the player from randomly chosen platform prefabs, each placed a set
 * distance past the front edge of the previous one, alongside a row of floor segments laid end to
 * end, and keeps hearts and currency in reuse pools. Start loads the prefabs, places a first
 * platform at a fixed point, and fills both rows to their target counts. After that, DisableObject
 * destroys objects as they are handed in and spawns replacements at the far end, or returns
 * pickups to their pools. Platform spawning alternates between a Floor and a Lava state, each
 * lasting a random number of platforms, and the state decides gap sizes and where pickups may
 * appear. The z positions where the state switched are collected in stateSwitchTriggerPositions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Spawn floors and spawnplatforms

public class WorldCreator : MonoBehaviour
{

    #region platforms
    private int objectCounter = 0;

    public float objectDistance = 1f;
    public float gapDistance = 2f;
    public float platformStartHeigth = 1.154935f;

    /// <summary>
    /// Platform prefabs loaded from Resources in Start; GetRandomObject instantiates one of them at
    /// random.
    /// </summary>
    private GameObject[] objects;
    private float defaultObjectDistance;
    private GameObject currentObject;
    private float center;

    public float distanceToFirstPlatform;

    [Tooltip("Amount of platforms that are active simultaneously.")]
    public int totalActivePlatforms = 16;
    /// <summary>
    /// Live platforms in spawn order, oldest first; GetObject indexes into this list.
    /// </summary>
    private List<GameObject> activeObjects;
    private List<GameObject> inactiveObjects;

    public int floorRangeMin;
    public int floorRangeMax;
    public int lavaRangeMin;
    public int lavaRangeMax;
    [Tooltip("Chance in %")]
    public float floorGapsChance;
    [Tooltip("Chance in %")]
    public float lavaGapsChance;

    public int startRange;
    private int currentRange;

    public float minLengthToSpawnHearth;
    [Tooltip("Chance in %")]
    public float spawnHearthLongObjectChance;

    [Tooltip("Chance in %")]
    public float spawnHearthFloorChance;

    [Tooltip("Chance in % of heart spawning, rest of chance is Currency.")]
    private float heartCurrencyChance = 100f;

    public float heartHeigth;
    public float heartFloorHeigth;

    public float currencyHeigth;
    private float currencyFloorHeigth;
    public float currencySpawnChance;

    public GameObject heartPrefab;
    public GameObject currencyPrefab;

    #endregion

    private int currentFloor;
    public List<GameObject> floorPrefabs;
    public Vector3 firstFloorPosition;
    public float floorLength;

    /// <summary>
    /// Starts as Floor, the enum's first value, so the first startRange platforms follow the floor
    /// gap rules.
    /// </summary>
    private levelState currentState;

    private List<GameObject> activeFloors;
    /// <summary>
    /// Compared with activeFloors.Count in Init, so a fractional value fills up past it: 3.5 gives
    /// four floors.
    /// </summary>
    public float TotalActiveFloors;
    public List<GameObject> ActiveFloors
    {
        get
        {
            return activeFloors;
        }
    }

    private Vector3 nextFloorPosition;

    /// <summary>
    /// Pickup pools: deactivation moves an object from an active list to its inactive list, and
    /// spawning takes from the inactive list before instantiating a new one.
    /// </summary>
    private List<GameObject> activeHearts;
    private List<GameObject> activeCurrency;
    private List<GameObject> inactiveHearts;
    private List<GameObject> inactiveCurrency;
    private int heartsSpawned = 0;
    private int lavaGapsSpawned = 0;
    public static WorldCreator _;
    public bool wallState = false;
    /// <summary>
    /// Z positions of the platforms at which the level state switched, in spawn order; Start resets
    /// it to an empty list.
    /// </summary>
    [HideInInspector]
    public List<float> stateSwitchTriggerPositions;

    void Awake()
    {
        _ = this;
    }

    // Use this for initialization
    void Start()
    {
        // Must run before SpawnFirstRandomObject, which picks from objects. The first platform
        // must exist before Init, because every later platform is placed relative to
        // currentObject.
        objects = Resources.LoadAll<GameObject>("Prefabs/Platforms");
        activeObjects = new List<GameObject>();
        activeFloors = new List<GameObject>();

        inactiveObjects = new List<GameObject>();
        activeHearts = new List<GameObject>();
        inactiveHearts = new List<GameObject>();
        activeCurrency = new List<GameObject>();
        inactiveCurrency = new List<GameObject>();
        stateSwitchTriggerPositions = new List<float>();
        currentRange = startRange;
        defaultObjectDistance = objectDistance;
        // The int overload excludes the upper bound, so this is a valid index from 0 to Count-1.
        currentFloor = Random.Range(0, floorPrefabs.Count);
        SpawnFirstRandomObject();

        Init();
    }


    /// <summary>
    /// Checks all four lists: platforms and floors are destroyed and replaced at the far end, while
    /// hearts and currency go back to their pools. An object in none of the lists is left as it is.
    /// </summary>
    public void DisableObject(GameObject go)
    {
        if (activeObjects.Contains(go))
        {
            activeObjects.Remove(go);
            Destroy(go);
            if (activeObjects.Count < totalActivePlatforms)
            {
                SpawnNextObject();
            }
        }
        if (activeFloors.Contains(go))
        {
            activeFloors.Remove(go);
            Destroy(go);
            SpawnNextFloor();
        }
        if (activeHearts.Contains(go))
        {
            activeHearts.Remove(go);
            go.SetActive(false);
            inactiveHearts.Add(go);
        }
        if (activeCurrency.Contains(go))
        {
            activeCurrency.Remove(go);
            go.SetActive(false);
            inactiveCurrency.Add(go);
        }
    }

    private void Init()
    {
        while (activeObjects.Count < totalActivePlatforms)
        {
            SpawnNextObject();
        }

        nextFloorPosition = firstFloorPosition;
        while (activeFloors.Count < TotalActiveFloors)
        {
            SpawnNextFloor();
        }
    }

    public void StartRun()
    {
        // The tutorial shows only on the first run, and the flag is cleared either way.
        if (ScoreController._.firstRun)
        {
            Tutorial._.ShowTutorial();
        }
        ScoreController._.firstRun = false;
    }
    void OnApplicationPause(bool value)
    {
    }

    private void SpawnNextFloor()
    {
        // Uses the prefab chosen at Start or at the latest switch back to Floor, so floors spawned
        // between two switches share one prefab.
        GameObject newFloor = Instantiate(floorPrefabs[currentFloor], nextFloorPosition, floorPrefabs[currentFloor].transform.rotation);
        activeFloors.Add(newFloor);
        if (wallState)
        {
            newFloor.GetComponent<FloorScript>().WallsDownInstant();
        }
        // Floors line up end to end: with floorLength 10 and the first at z 0, the next ones go at
        // 10, 20 and so on.
        nextFloorPosition += Vector3.forward * floorLength;
    }


    private void SpawnNextObject()
    {
        #region LevelMechanics
        // Chooses the gap before this platform. Random.Range(0, 100) gives 0 to 99, so a chance of
        // 25 passes on 25 of the 100 values.
        if (currentState == levelState.Floor)
        {
            if (Random.Range(0, 100) < floorGapsChance)
            {
                objectDistance = gapDistance;
            }
            else
            {
                objectDistance = defaultObjectDistance;
            }
        }
        else if (currentState == levelState.Lava)
        {
            if (Random.Range(0, 100) < lavaGapsChance)
            {
                // A lava gap is allowed only while lava gaps are fewer than the pickups spawned so
                // far; otherwise the normal distance is used.
                if (lavaGapsSpawned < heartsSpawned)
                {
                    objectDistance = gapDistance;
                    lavaGapsSpawned++;
                }
                else
                {
                    objectDistance = defaultObjectDistance;
                }
            }
            else
            {
                objectDistance = defaultObjectDistance;
            }
        }
        #endregion

        SpawnRandomObject();

        // currentRange must start at 1 or more, because from 0 the decrement skips past zero and
        // the state never switches.
        currentRange--;
        if (currentRange == 0)
        {
            if (currentState == levelState.Floor)
            {
                currentState = levelState.Lava;
                // The max is exclusive here: lavaRangeMin 3 and lavaRangeMax 6 give a stretch of
                // 3, 4 or 5 platforms.
                currentRange = Random.Range(lavaRangeMin, lavaRangeMax);
            }
            else
            {
                currentFloor = Random.Range(0, floorPrefabs.Count);
                currentState = levelState.Floor;
                currentRange = Random.Range(floorRangeMin, floorRangeMax);
            }
            // Records the platform just spawned, which SpawnRandomObject has already made
            // currentObject.
            AddStateSwitchTrigger();
        }
    }

    private void AddStateSwitchTrigger()
    {
        stateSwitchTriggerPositions.Add(currentObject.transform.position.z);
    }

    private GameObject GetRandomObject()
    {
        return Instantiate(objects[Random.Range(0, objects.Length)]);
    }

    public int GetIncremental()
    {
        // Post-increment, so the first call returns 0 and the next returns 1.
        return objectCounter++;
    }

    private void SpawnRandomObject()
    {
        BoxCollider currentObjectBoxCollider = currentObject.GetComponent<BoxCollider>();
        Vector3 currentCenter = getCenter(currentObjectBoxCollider);

        GameObject objectToSpawn = GetRandomObject();
        BoxCollider objectToSpawnBoxCollider = objectToSpawn.GetComponent<BoxCollider>();
        // Scaled height of the collider's top above the pivot; subtracting it puts the new
        // platform's top at the height of the previous edge point.
        float ySize = (objectToSpawnBoxCollider.center.y + objectToSpawnBoxCollider.size.y / 2f) * objectToSpawn.transform.localScale.y;

        float xSize = 0f;
        float zSize = 0f;
        // With a yaw near 90 or 270 degrees the collider's local x axis lies along world z, so its
        // x size gives the length along the course.
        if ((objectToSpawn.transform.eulerAngles.y > 45 && objectToSpawn.transform.eulerAngles.y < 135) ||
            (objectToSpawn.transform.eulerAngles.y < -45 && objectToSpawn.transform.eulerAngles.y > -135) ||
             ((objectToSpawn.transform.eulerAngles.y > 225 && objectToSpawn.transform.eulerAngles.y < 315)))
        {
            zSize = objectToSpawnBoxCollider.size.x / 2f + objectToSpawnBoxCollider.center.x;
        }
        else
        {
            zSize = objectToSpawnBoxCollider.size.z / 2f + objectToSpawnBoxCollider.center.z;
        }
        xSize = objectToSpawnBoxCollider.center.z / 2f;

        // Example with no rotation and scale 1: previous edge at z 10, collider size z 4, center z
        // 0 and objectDistance 1 give zSize 2. The pivot goes to z 13 and the back face to z 11,
        // leaving a gap of 1.
        objectToSpawn.transform.position = currentCenter - (Vector3.up * ySize) -
                                            (Vector3.right * xSize) +
                                            (Vector3.forward * (zSize + objectDistance));

        Vector3 newCenter = getCenter(objectToSpawnBoxCollider);

        bool isHeart = Random.Range(0, 100) < heartCurrencyChance;

        // A distance different from the default means a gap was chosen, and only in the Floor
        // state may a pickup appear at the middle of that gap.
        if (objectDistance != defaultObjectDistance)
        {
            if (currentState == levelState.Floor && Random.Range(0, 100) < spawnHearthFloorChance)
            {
                Vector3 spawnPosition = currentCenter + (Vector3.up * heartFloorHeigth) + objectDistance / 2f * Vector3.forward;
                if (!isHeart)
                {
                    spawnPosition.y = currencyHeigth;
                }
                SpawnPickup(spawnPosition, isHeart);

            }
        }
        // Spawn the heart/currency
        if (zSize > minLengthToSpawnHearth)
        {
            // A long platform may get a pickup halfway between the end of the gap and its front
            // edge. Otherwise, and on short platforms, TrySpawnCurrency may place a coin there.
            if (Random.Range(0, 100) < spawnHearthLongObjectChance)
            {
                Vector3 spawnPosition = Vector3.Lerp(currentCenter + objectDistance * Vector3.forward, newCenter, 0.5f) + (Vector3.up * heartHeigth);
                if (!isHeart)
                {
                    spawnPosition.y = currencyFloorHeigth;
                }
                SpawnPickup(spawnPosition, isHeart);
            }
            else
            {
                TrySpawnCurrency(currentCenter, newCenter);
            }

        }
        else
        {
            TrySpawnCurrency(currentCenter, newCenter);
        }


        // Reports the new front-edge z before the new platform becomes currentObject for the next
        // placement.
        ScoreController._.AddPosition(newCenter.z);
        currentObject = objectToSpawn;
        activeObjects.Add(currentObject);
    }

    private void TrySpawnCurrency(Vector3 startPos, Vector3 endpos)
    {
        if (Random.Range(0, 100) < currencySpawnChance)
        {
            Vector3 currencySpawnPosition = Vector3.Lerp(startPos + objectDistance * Vector3.forward, endpos, 0.5f) + (Vector3.up * heartHeigth);
            currencySpawnPosition.y = currencyHeigth;
            // Reuses the first pooled coin if there is one. Either way the coin is given this
            // creator so it can hand itself back through DeactivateCurrency.
            if (inactiveCurrency.Count > 0)
            {
                GameObject c = inactiveCurrency[0];
                inactiveCurrency.Remove(c);
                activeCurrency.Add(c);
                c.SetActive(true);
                c.transform.position = currencySpawnPosition;
                c.GetComponent<CurrencyScript>().SetCreator(this);
            }
            else
            {
                GameObject c = Instantiate(currencyPrefab, currencySpawnPosition, new Quaternion());
                c.GetComponent<CurrencyScript>().SetCreator(this);
                activeCurrency.Add(c);
            }
        }
    }

    private void SpawnFirstRandomObject()
    {
        // Placed like later platforms, but from this fixed point instead of a previous edge, and
        // with no pickups and no reported position.
        Vector3 firstObjectpos = new Vector3(0, platformStartHeigth, distanceToFirstPlatform);
        GameObject firstObjectToSpawn = GetRandomObject();
        BoxCollider firstColl = firstObjectToSpawn.GetComponent<BoxCollider>();
        float ySize = (firstColl.center.y + firstColl.size.y / 2f) * firstObjectToSpawn.transform.localScale.y;

        float xSize = 0f;
        float zSize = 0f;
        if ((firstObjectToSpawn.transform.eulerAngles.y > 45 && firstObjectToSpawn.transform.eulerAngles.y < 135) ||
            (firstObjectToSpawn.transform.eulerAngles.y < -45 && firstObjectToSpawn.transform.eulerAngles.y > -135) ||
             ((firstObjectToSpawn.transform.eulerAngles.y > 225 && firstObjectToSpawn.transform.eulerAngles.y < 315)))
        {
            zSize = firstColl.size.x / 2f + firstColl.center.x;
        }
        else
        {
            zSize = firstColl.size.z / 2f + firstColl.center.z;
        }
        xSize = firstColl.center.z / 2f;

        firstObjectToSpawn.transform.position = firstObjectpos - (Vector3.up * ySize) -
                                            (Vector3.right * xSize) +
                                            (Vector3.forward * (zSize + objectDistance));

        currentObject = firstObjectToSpawn;
        activeObjects.Add(currentObject);
    }

    #region Spawn/Deactive Pickups

    private void SpawnPickup(Vector3 position, bool hearts)
    {
        if (inactiveHearts.Count > 0)
        {
            GameObject h = inactiveHearts[0];
            inactiveHearts.Remove(h);
            activeHearts.Add(h);
            h.SetActive(true);
            h.transform.position = position;
            h.GetComponent<heartScript>().SetCreator(this);
        }
        else
        {
            GameObject h = Instantiate(heartPrefab, position, new Quaternion());
            h.GetComponent<heartScript>().SetCreator(this);
            activeHearts.Add(h);
        }
        // Each pickup counted here allows one more lava gap in SpawnNextObject.
        heartsSpawned++;
    }

    /// <summary>
    /// Returns a heart to the pool for SpawnPickup to reuse.
    /// </summary>
    public void DeactivateHeart(GameObject go)
    {
        activeHearts.Remove(go);
        go.SetActive(false);
        inactiveHearts.Add(go);
    }

    public void DeactivateCurrency(GameObject go)
    {
        activeCurrency.Remove(go);
        go.SetActive(false);
        inactiveCurrency.Add(go);
    }
    #endregion

    /// <summary>
    /// Index 0 is the oldest live platform; an index past the end throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public GameObject GetObject(int number)
    {
        return activeObjects[number];
    }

    /// <summary>
    /// Returns the point on the collider's bounds closest to a target 100 units ahead, at x =
    /// center and height platformStartHeigth. That point lies on the front face, clamped into the
    /// bounds' x and y extent.
    /// </summary>
    public Vector3 getCenter(BoxCollider BoxColliderObject)
    {

        Vector3 otherPos = BoxColliderObject.transform.position + Vector3.forward * 100;

        otherPos = new Vector3(center, platformStartHeigth, otherPos.z);

        return BoxColliderObject.ClosestPointOnBounds(otherPos);
    }

    // Update is called once per frame
    void Update()
    {
        // Holding Space spawns one platform per frame, and pressing R reloads the active scene.
        if (Input.GetKey(KeyCode.Space))
        {
            SpawnNextObject();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Same length rule as the placement code, half the size along the course plus the center
    /// offset: size z 4 and center z 0.5 give 2.5.
    /// </summary>
    public float GetLengthOnCourse(BoxCollider objectToSpawn)
    {
        float offsetLergth = 0f;
        if ((objectToSpawn.transform.eulerAngles.y > 45 && objectToSpawn.transform.eulerAngles.y < 135) ||
            (objectToSpawn.transform.eulerAngles.y < -45 && objectToSpawn.transform.eulerAngles.y > -135) ||
             ((objectToSpawn.transform.eulerAngles.y > 225 && objectToSpawn.transform.eulerAngles.y < 315)))
        {
            offsetLergth = objectToSpawn.size.x / 2f + objectToSpawn.center.x;
        }
        else
        {
            offsetLergth = objectToSpawn.size.z / 2f + objectToSpawn.center.z;
        }
        return offsetLergth;

    }

    public enum levelState { Floor, Lava };
}
