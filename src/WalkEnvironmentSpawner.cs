using System.Collections.Generic;

using GalvoNor;
using UnityEngine;

/// <summary>
/// Spawns the environment objects from the list of prefabs in <see cref="m_BackgroundPrefabs" />, <see cref="m_CloudPrefabs" />, <see cref="m_MidgroundPrefabs" />
/// and <see cref="m_ForegroundPrefabs" />. Each object will have its position set between <see cref="m_BackgroundMin" />, <see cref="m_BackgroundMax" />, <see cref="m_CloudMin" />, <see cref="m_CloudMax" />, <see cref="m_MidgroundMin" />, <see cref="m_MidgroundMax" />,
/// <see cref="m_ForegroundMin" /> and <see cref="m_ForegroundMax" />. There is a list of prefabs for each depth. The objects will be parented under
/// <see cref="m_BackgroundRoot" />, <see cref="m_CloudRoot" />, <see cref="m_MidgroundRoot" /> and <see cref="m_ForegroundRoot" />. The spawn rate can also be set for each layer
/// separately.
/// </summary>
public class WalkEnvironmentSpawner : BaseGameObject
{
    /// <summary>
    /// The amount of time to move the objects on start offset by.
    /// </summary>
    [SerializeField]
    private float m_StartEnvironmentTimeOffset;
    #region Variables
    #region Background
    /// <summary>
    /// Each layer has its own timer, interval and speed, and all objects spawn between the layer's
    /// Min and Max transforms.
    /// </summary>
    [Header("Background")]
    /// <summary>
    /// The parent transform to parent the spawned background object under.
    /// </summary>
    [SerializeField]
    private Transform m_BackgroundRoot = null;
    /// <summary>
    /// The minimum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_BackgroundMin = null;
    /// <summary>
    /// The maximum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_BackgroundMax = null;
    /// <summary>
    /// A list of object prefabs to spawn the environment prefabs from.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_BackgroundPrefabs = new List<GameObject>();
    /// <summary>
    /// The amount of time in seconds between spawning background objects.
    /// </summary>
    [SerializeField]
    private float m_BackgroundSpawnInterval = 8.0f;
    /// <summary>
    /// The speed at which the background prefab objects will move in the game.
    /// </summary>
    [SerializeField]
    private float m_BackgroundSpeed = 1.0f;

    /// <summary>
    /// <para>The time elapsed from the last background object spawn.</para>
    /// <para>
    /// The time in seconds for which a new background object has been spawned from the last in the game.
    /// It will only spawn another object when the time since the last background object is greater or equal to <see cref="m_BackgroundSpawnInterval" />.
    /// </para>
    /// </summary>
    private float m_BackgroundSpawnTimer;
    #endregion
    #region Clouds
    [Header("Clouds")]
    /// <summary>
    /// The parent transform to parent the spawned cloud object under.
    /// </summary>
    [SerializeField]
    private Transform m_CloudRoot = null;
    /// <summary>
    /// The minimum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_CloudMin = null;
    /// <summary>
    /// The maximum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_CloudMax = null;
    /// <summary>
    /// A list of object prefabs to spawn the environment prefabs from.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_CloudPrefabs = new List<GameObject>();
    /// <summary>
    /// The amount of time in seconds between spawning clouds objects.
    /// </summary>
    [SerializeField]
    private float m_CloudSpawnInterval = 8.0f;
    /// <summary>
    /// The speed at which the cloud prefab objects will move in the game.
    /// </summary>
    [SerializeField]
    private float m_CloudSpeed = 1.0f;

    /// <summary>
    /// <para>The time elapsed from the last clouds object spawn.</para>
    /// <para>
    /// The time in seconds for which a new clouds object has been spawned from the last in the game.
    /// It will only spawn another object when the time since the last clouds object is greater or equal to <see cref="m_CloudSpawnInterval" />.
    /// </para>
    /// </summary>
    private float m_CloudSpawnTimer;
    #endregion
    #region Midground
    [Header("Midground")]
    /// <summary>
    /// The parent transform to parent the spawned midground object under.
    /// </summary>
    [SerializeField]
    private Transform m_MidgroundRoot = null;
    /// <summary>
    /// The minimum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_MidgroundMin = null;
    /// <summary>
    /// The maximum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_MidgroundMax = null;
    /// <summary>
    /// A list of object prefabs to spawn the environment prefabs from.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_MidgroundPrefabs = new List<GameObject>();
    /// <summary>
    /// A list of object prefabs to spawn at the fixed midground position.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_FixedMidgroundPrefabs = new List<GameObject>();
    /// <summary>
    /// The amount of time in seconds between spawning midground objects.
    /// </summary>
    [SerializeField]
    private float m_MidgroundSpawnInterval = 5.0f;
    /// <summary>
    /// The amount of time in seconds between spawning fixed midground objects.
    /// </summary>
    [SerializeField]
    private float m_FixedMidgroundSpawnInterval = 15.0f;
    /// <summary>
    /// The speed at which the midground prefab objects will move in the game.
    /// </summary>
    [SerializeField]
    private float m_MidgroundSpeed = 1.3f;

    /// <summary>
    /// <para>The time elapsed from the last midground object spawn.</para>
    /// <para>
    /// The time in seconds for which a new midground object has been spawned from the last in the game.
    /// It will only spawn another object when the time since the last midground object is greater or equal to <see cref="m_MidgroundSpawnInterval" />.
    /// </para>
    /// </summary>
    private float m_MidgroundSpawnTimer;

    /// <summary>
    /// <para>The time elapsed from the last fixed midground object spawn.</para>
    /// <para>
    /// The time in seconds for which a new fixed midground object has been spawned from the last in the game.
    /// It will only spawn another object when the time since the last fixed midground object is greater or equal to <see cref="m_FixedMidgroundSpawnInterval" />.
    /// </para>
    /// </summary>
    private float m_FixedMidgroundSpawnTimer;

    #endregion
    #region Foreground
    /// <summary>
    /// The parent transform to parent the spawned foreground object under.
    /// </summary>
    [Header("Foreground")]
    [SerializeField]
    private Transform m_ForegroundRoot = null;
    /// <summary>
    /// The minimum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_ForegroundMin = null;
    /// <summary>
    /// The maximum position to spawn an object at.
    /// </summary>
    [SerializeField]
    private Transform m_ForegroundMax = null;
    /// <summary>
    /// A list of object prefabs to spawn the environment prefabs from.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_ForegroundPrefabs = new List<GameObject>();
    /// <summary>
    /// The amount of time in seconds between spawning foreground objects.
    /// </summary>
    [SerializeField]
    private float m_ForegroundSpawnInterval = 3.0f;
    /// <summary>
    /// The speed at which the foreground prefab objects will move in the game.
    /// </summary>
    [SerializeField]
    private float m_ForegroundSpeed = 2.0f;

    /// <summary>
    /// <para>The time elapsed from the last foreground object spawn.</para>
    /// <para>
    /// The time in seconds for which a new foreground object has been spawned from the last in the game.
    /// It will only spawn another object when the time since the last foreground object is greater or equal to <see cref="m_ForegroundSpawnInterval" />.
    /// </para>
    /// </summary>
    private float m_ForegroundSpawnTimer;
    #endregion
    #endregion

    protected override void Start()
    {
        base.Start();

        FillWithStartObjects();
    }

    /// <summary>
    /// Each timer subtracts its interval instead of resetting, so overshoot carries over; at 3 s
    /// and a 3.2 s frame, 0.2 s carries into the next cycle. At most one object per layer spawns
    /// per frame.
    /// </summary>
    void Update()
    {
        m_BackgroundSpawnTimer += Time.deltaTime;
        if (m_BackgroundSpawnTimer >= m_BackgroundSpawnInterval)
        {
            m_BackgroundSpawnTimer -= m_BackgroundSpawnInterval;
            SpawnBackgroundObject();
        }

        m_MidgroundSpawnTimer += Time.deltaTime;
        if (m_MidgroundSpawnTimer >= m_MidgroundSpawnInterval)
        {
            m_MidgroundSpawnTimer -= m_MidgroundSpawnInterval;
            SpawnMidgroundObject();
        }

        m_FixedMidgroundSpawnTimer += Time.deltaTime;
        if (m_FixedMidgroundSpawnTimer >= m_FixedMidgroundSpawnInterval)
        {
            m_FixedMidgroundSpawnTimer -= m_FixedMidgroundSpawnInterval;
            SpawnFixedMidgroundObject();
        }

        m_ForegroundSpawnTimer += Time.deltaTime;
        if (m_ForegroundSpawnTimer >= m_ForegroundSpawnInterval)
        {
            m_ForegroundSpawnTimer -= m_ForegroundSpawnInterval;
            SpawnForegroundObject();
        }

        m_CloudSpawnTimer += Time.deltaTime;
        if (m_CloudSpawnTimer >= m_CloudSpawnInterval)
        {
            m_CloudSpawnTimer -= m_CloudSpawnInterval;
            SpawnCloudsObject();
        }

        // Pressing E spawns an extra foreground object on top of the timed ones.
        if (Input.GetKeyDown(KeyCode.E))
        {
            SpawnForegroundObject();
        }
    }

    private void SpawnForegroundObject()
    {
        SpawnObject(m_ForegroundPrefabs, m_ForegroundRoot, m_ForegroundMin, m_ForegroundMax, m_ForegroundSpeed);
    }

    private void SpawnMidgroundObject()
    {
        SpawnObject(m_MidgroundPrefabs, m_MidgroundRoot, m_MidgroundMin, m_MidgroundMax, m_MidgroundSpeed);
    }
    private void SpawnFixedMidgroundObject()
    {
        // The fixed spawn always uses the Max position, with zero time offset.
        SpawnObject(m_FixedMidgroundPrefabs, m_MidgroundRoot, m_MidgroundMin, m_MidgroundMax, m_MidgroundSpeed, 0,true);
    }

    private void SpawnBackgroundObject()
    {
        SpawnObject(m_BackgroundPrefabs, m_BackgroundRoot, m_BackgroundMin, m_BackgroundMax, m_BackgroundSpeed);
    }

    private void SpawnCloudsObject()
    {
        SpawnObject(m_CloudPrefabs, m_CloudRoot, m_CloudMin, m_CloudMax, m_CloudSpeed);
    }

    /// <summary>
    /// Spawns random prefabs from the list into the scene at intervals appropiate to m_StartEnvironmentTimeOffset
    /// </summary>
    private void FillWithStartObjects()
    {
        float offset = m_StartEnvironmentTimeOffset;
        // With an offset of 10 and an interval of 3, spawns happen at offsets 7, 4, 1 and -2; the
        // last gets no shift because SpawnObject ignores offsets that are not positive. An
        // interval of 0 or less would loop forever, so it is skipped.
        while (offset > 0 && m_ForegroundSpawnInterval > 0)
        {
            offset -= m_ForegroundSpawnInterval;
            SpawnObject(m_ForegroundPrefabs, m_ForegroundRoot, m_ForegroundMin, m_ForegroundMax, m_ForegroundSpeed, offset);
        }

        offset = m_StartEnvironmentTimeOffset;
        while (offset > 0 && m_MidgroundSpawnInterval > 0)
        {
            offset -= m_MidgroundSpawnInterval;
            SpawnObject(m_MidgroundPrefabs, m_MidgroundRoot, m_MidgroundMin, m_MidgroundMax, m_MidgroundSpeed, offset);
        }

        offset = m_StartEnvironmentTimeOffset;
        while (offset > 0 && m_FixedMidgroundSpawnInterval > 0)
        {
            offset -= m_FixedMidgroundSpawnInterval;
            SpawnObject(m_FixedMidgroundPrefabs, m_MidgroundRoot, m_MidgroundMin, m_MidgroundMax, m_MidgroundSpeed, offset, true);
        }

        offset = m_StartEnvironmentTimeOffset;
        while (offset > 0 && m_BackgroundSpawnInterval > 0)
        {
            offset -= m_BackgroundSpawnInterval;
            SpawnObject(m_BackgroundPrefabs, m_BackgroundRoot, m_BackgroundMin, m_BackgroundMax, m_BackgroundSpeed, offset);
        }

        offset = m_StartEnvironmentTimeOffset;
        while (offset > 0 && m_CloudSpawnInterval > 0)
        {
            offset -= m_CloudSpawnInterval;
            SpawnObject(m_CloudPrefabs, m_CloudRoot, m_CloudMin, m_CloudMax, m_CloudSpeed, offset);
        }
    }

    /// <summary>
    /// Spawns the the object randomly from one of the prefabs with the set parent and within the min and max.
    /// </summary>
    /// <param name="prefabs">The list of prefabs to spawn from.</param>
    /// <param name="parent">The parent to set.</param>
    /// <param name="min">The minimum position to spawn at.</param>
    /// <param name="max">The maximum position to spawn at.</param>
    /// <param name="speed">The speed to move how fast the object will move.</param>
    private void SpawnObject(List<GameObject> prefabs, Transform parent, Transform min, Transform max, float speed, float timeOffset = 0.0f, bool spawnFixed=false)
    {
        // An empty list for a layer simply spawns nothing.
        if (prefabs.Count <= 0)
        {
            return;
        }
        
        // The integer Random.Range excludes the count, so every index is valid.
        GameObject environmentInstance = Instantiate(prefabs[UnityEngine.Random.Range(0, prefabs.Count)]);
        environmentInstance.transform.SetParent(parent);
        // Random.value is in [0,1], which places the object on the straight line from Min to Max.
        environmentInstance.transform.position = spawnFixed ? min.position + (max.position - min.position) : min.position + (max.position - min.position) * UnityEngine.Random.value;
        Collider spawnInstanceCollider = environmentInstance.GetComponent<Collider>();
        if (spawnInstanceCollider == null)
        {
            // Every spawned object needs a collider; a trigger is added when none exists so it
            // does not push other physics objects.
            BoxCollider envBox = environmentInstance.AddComponent<BoxCollider>();
            envBox.isTrigger = true; // Dont want to break the game because of environment.
        }
        TranslateOnAxis translateOnAxis = environmentInstance.AddComponent<TranslateOnAxis>();
        translateOnAxis.Initialise(speed, Vector3.left, false, true, 100f);

        //Shuffle time offset to spawn on position; Only needed to fill with objects at the start
        if (timeOffset > 0)
        {
            // Shifts the object left by the distance it would have covered in timeOffset seconds;
            // offset 4 at speed 2 moves it 8 units.
            environmentInstance.transform.position += Vector3.left * timeOffset * speed;
        }
    }
}
