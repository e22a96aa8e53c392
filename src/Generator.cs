/*
 * Spawns pooled copies of random prefabs at road points around the main camera. A coroutine loop
 * culls tracked objects, then tops their count back up to limit. Each spawn finds a point through
 * GetSpawnPoint, CheckVisibility and CheckSpaceIsFree, and gets its object from GetObject.
 * GetObject keeps one pool list per prefab index in pollObjects and reuses an inactive member
 * before instantiating; creating and resetting go through the DataObject delegates. A deactivated
 * object leaves spawnedObjects and becomes reusable from its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Generator : MonoBehaviour
{

    public delegate Transform DelegateInstanceGameObect(DataObject dataObject);

    public delegate void DelegateResetGameObect(DataObject dataObject, GameObject spawnedGameObject);

    /// <summary>
    /// Carries a prefab, a target pose and the two callbacks GetObject uses to create and reset an
    /// instance. It is a struct, so each spawn fills its own copy.
    /// </summary>
    public struct DataObject
    {
        public Transform prefab;
        public Vector3 position;
        public Quaternion rotation;

        public DelegateInstanceGameObect functionInstanceGameObect;
        public DelegateResetGameObect functionResetGameObect;
    }

    public Transform[] prefabs;
    public float destroyDistance = 0;
    public bool enableOnStart;
    private List<Transform> spawnPoints = new List<Transform>();
    private List<Transform> spawnedObjects = new List<Transform>();

    public int limit = 7;
    public float spawnDistance = 80.0f;
    private float spawnInterval = 0.5f;

    [SerializeField]
    private int _areaMask = 8;

    [SerializeField]
    private float _distFromAreaEdge = 3f;

    /// <summary>
    /// Pools are keyed by prefab index. A list keeps objects destroyed by DestroyFarObjects as dead
    /// references, which GetNoFirstActiveObject skips.
    /// </summary>
    public Dictionary<int, List<Transform>> pollObjects = new Dictionary<int, List<Transform>>();

    private Coroutine _spawnCoroutine;

    protected virtual void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
            UnityEngine.Object.Destroy(GetComponent<MeshRenderer>());
        spawnPoints.AddRange(GetComponentsInChildren<Transform>());
        spawnPoints.Remove(this.transform);

        foreach (Transform t in spawnPoints)
        {
            if (t.GetComponent<MeshRenderer>() != null)
                UnityEngine.Object.Destroy(t.GetComponent<MeshRenderer>());
        }

        if (enableOnStart)
            StartGenerate();
    }

    protected virtual IEnumerator SpawnObjects()
    {
        while (true)
        {

            this.DestroyFarObjects();

            // Below the limit, the loop waits one frame before spawning. At or above it,
            // spawnCount is zero or less, so the for loop is skipped and only the spawnInterval
            // wait runs; for example, limit 7 with 4 tracked objects gives 3 attempts.
            if (this.spawnedObjects.Count < this.limit)
                yield return null;

            int spawnCount = this.limit - this.spawnedObjects.Count;

            for (int i = 0; i < spawnCount; i++)
            {
                Transform spawnPoint = null;
                if (this.GetSpawnPoint(Camera.main, this.spawnDistance, out spawnPoint))
                {
                    bool isInstance;
                    Transform objectTransform = SpawnNewObject(spawnPoint, out isInstance);

                    Vector3 newPosition = objectTransform.position;

                    if (this.Align(objectTransform, out newPosition))
                    {
                        objectTransform.position = newPosition;
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void DestroyFarObjects()
    {
        for (int i = 0; i < this.spawnedObjects.Count; i++)
        {
            // An inactive object counts as returned to its pool, so it is dropped from tracking
            // and no longer counts toward limit.
            if (this.spawnedObjects[i] == null || !this.spawnedObjects[i].gameObject.activeSelf)
            {
                this.spawnedObjects.RemoveAt(i);
                i--;
            }
            else
            if (Vector3.Distance(this.spawnedObjects[i].position, Camera.main.transform.position) > this.spawnDistance)
            {
                // Far objects are destroyed, not deactivated, so they never return to the pool;
                // the distance limit here is spawnDistance.
                UnityEngine.Object.Destroy(this.spawnedObjects[i].gameObject);
                this.spawnedObjects.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Returns an instance for pool idObject placed at dataObject's pose. isInstance reports
    /// whether a new object had to be instantiated rather than reused.
    /// </summary>
    public Transform GetObject(int idObject, DataObject dataObject, out bool isInstance)
    {
        isInstance = false;
        if (this.pollObjects.ContainsKey(idObject))
        {
            List<Transform> objectArray = this.pollObjects[idObject];

            Transform o = GetNoFirstActiveObject(objectArray);
            if (o)
            {
                // The pose is reset before SetActive(true), so enable callbacks on the object
                // already see its new position and rotation.
                dataObject.functionResetGameObect(dataObject, o.gameObject);
                o.gameObject.SetActive(true);
                return o;
            }
            else
            {
                // The pool grows by one when every member is active or destroyed; the new object
                // keeps the active state it was instantiated with.
                Transform newObject = dataObject.functionInstanceGameObect(dataObject);
                objectArray.Add(newObject);
                dataObject.functionResetGameObect(dataObject, newObject.gameObject);
                isInstance = true;
                return newObject;
            }
        }
        else
        {
            this.pollObjects[idObject] = new List<Transform>();
            Transform newObject = dataObject.functionInstanceGameObect(dataObject);
            this.pollObjects[idObject].Add(newObject);
            dataObject.functionResetGameObect(dataObject, newObject.gameObject);
            newObject.gameObject.SetActive(true);
            isInstance = true;
            return newObject;
        }
    }

    private Transform GetNoFirstActiveObject(List<Transform> listTransform)
    {
        foreach (var pooledObject in listTransform)
        {
            if (pooledObject && pooledObject.gameObject && !pooledObject.gameObject.activeSelf)
                return pooledObject;
        }

        return null;
    }

    private Transform FunctionInstanceGameObect(DataObject dataObject)
    {
        return UnityEngine.Object.Instantiate(dataObject.prefab, dataObject.position, dataObject.rotation);
    }

    /// <summary>
    /// Virtual, so subclasses can extend the reset; the delegate built from it in SpawnNewObject
    /// dispatches to the override.
    /// </summary>
    protected virtual void FunctionResetGameObect(DataObject dataObject, GameObject spawnedGameObject)
    {
        spawnedGameObject.transform.position = dataObject.position;
        spawnedGameObject.transform.rotation = dataObject.rotation;
    }

    protected virtual Transform SpawnNewObject(Vector3 position, Quaternion rotation, out bool isInstance)
    {
        // Random.Range on ints excludes the upper bound, so the index runs from 0 to
        // prefabs.Length - 1 and doubles as the pool id.
        int randomPrefab = UnityEngine.Random.Range(0, this.prefabs.Length);

        DataObject dataObject = new DataObject();
        dataObject.functionInstanceGameObect = FunctionInstanceGameObect;
        dataObject.functionResetGameObect = FunctionResetGameObect;
        dataObject.position = position;
        dataObject.prefab = this.prefabs[randomPrefab];
        dataObject.rotation = rotation;
        Transform newObject = GetObject(randomPrefab, dataObject, out isInstance);

        this.spawnedObjects.Add(newObject);
        return newObject;
    }

    protected virtual Transform SpawnNewObject(Transform point, out bool isInstance)
    {
        int randomPrefab = UnityEngine.Random.Range(0, this.prefabs.Length);

        DataObject dataObject = new DataObject();
        dataObject.functionInstanceGameObect = FunctionInstanceGameObect;
        dataObject.functionResetGameObect = FunctionResetGameObect;
        dataObject.position = point.position;
        dataObject.prefab = this.prefabs[randomPrefab];
        dataObject.rotation = point.rotation;
        Transform newObject = GetObject(randomPrefab, dataObject, out isInstance);

        this.spawnedObjects.Add(newObject);
        return newObject;
    }

    /// <summary>
    /// Prewarms the pools with limit objects per given prefab; for example, 3 prefabs with limit 7
    /// give 21 objects. Deactivation waits until all are obtained, because deactivating inside the
    /// loop would let GetObject hand back the same object each time. Array indices serve as pool
    /// ids, the same ids SpawnNewObject draws from prefabs. The objects go into spawnedObjects but,
    /// being inactive, are dropped at the next cull.
    /// </summary>
    public void SpawnAndHideAllObjects(Transform[] prefabs)
    {
        List<GameObject> gameObjects = new List<GameObject>();
        bool isInstance = false;

        for (int p = 0; p < prefabs.Length; p++)
        {
            for (int i = 0; i < limit; i++)
            {
                DataObject dataObject = new DataObject();
                dataObject.functionInstanceGameObect = FunctionInstanceGameObect;
                dataObject.functionResetGameObect = FunctionResetGameObect;
                dataObject.position = Vector3.zero;
                dataObject.prefab = prefabs[p];
                dataObject.rotation = Quaternion.identity;
                Transform transformObject = GetObject(p, dataObject, out isInstance);

                this.spawnedObjects.Add(transformObject);
                gameObjects.Add(transformObject.gameObject);
            }
        }

        foreach (var gameObject in gameObjects)
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual Transform SpawnNewObject(Transform point, out int id, out bool isInstance)
    {
        id = UnityEngine.Random.Range(0, this.prefabs.Length);

        DataObject dataObject = new DataObject();
        dataObject.functionInstanceGameObect = FunctionInstanceGameObect;
        dataObject.functionResetGameObect = FunctionResetGameObect;
        dataObject.position = point.position;
        dataObject.prefab = this.prefabs[id];
        dataObject.rotation = point.rotation;
        Transform newObject = GetObject(id, dataObject, out isInstance);

        this.spawnedObjects.Add(newObject);
        return newObject;
    }

    /// <summary>
    /// Besides visibility and free space, the candidate must be closer to the camera than
    /// spawnDistance. Free space is tested with a square sized from _distFromAreaEdge (3 gives
    /// 2.5); the marker object destroys itself after 0.2 seconds.
    /// </summary>
    protected bool GetSpawnPoint(Camera relativeTo, float radius, out Transform spawnPoint)
    {
        List<Transform> pointsToSpawn = new List<Transform>();
        spawnPoint = null;
        Vector3 pos, dirToCenter;
        GameObject pointGO = new GameObject();
        Destroy(pointGO, 0.2f);
        if (StaticDrivingByRoadsPathBuilder.GetPointForSpawn(out pos, out dirToCenter, this._distFromAreaEdge, this.spawnDistance, this._areaMask))
        {
            pointGO.transform.position = pos;
            pointGO.transform.right = -dirToCenter;
        }
        else
        {
            return false;
        }

        Transform point = pointGO.transform;
        if (Vector3.Distance(relativeTo.transform.position, point.position) < this.spawnDistance &&
            this.CheckVisibility(relativeTo, point))
        {
            pointsToSpawn.Add(point);
        }

        if (pointsToSpawn.Count > 0)
        {
            spawnPoint = pointsToSpawn[UnityEngine.Random.Range(0, pointsToSpawn.Count)];
            // If _distFromAreaEdge is 0.5 or less in magnitude, the size is zero or negative. The
            // corner loops in CheckSpaceIsFree then never run, the height spread stays infinite
            // and every point is rejected.
            if (CheckSpaceIsFree(spawnPoint.position, Mathf.Abs(_distFromAreaEdge) - 0.5f))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        return false;
    }

    /// <summary>
    /// Checks the four corners of a square 2 × cubeSize wide, centred on the point. The loops only
    /// ever take -cubeSize and +cubeSize, e.g. (±2.5, ±2.5) with the default size.
    /// </summary>
    protected bool CheckSpaceIsFree(Vector3 point, float cubeSize = 2.5f)
    {
        RaycastHit hit;

        float minHitPos = Mathf.Infinity;
        float maxHitPos = Mathf.NegativeInfinity;

        int maskForNod = -1;

        UnityEngine.AI.NavMeshHit navHit = new UnityEngine.AI.NavMeshHit();
        for (float i = -cubeSize; i < cubeSize * 2; i += (cubeSize * 2))
        {
            for (float ii = -cubeSize; ii < cubeSize * 2; ii += (cubeSize * 2))
            {
                // Every corner must land on the NavMesh within 1.5 units, and all corners must
                // share the area mask of the first one found.
                if (UnityEngine.AI.NavMesh.SamplePosition(point + new Vector3(i, 0, ii), out navHit, 1.5f, UnityEngine.AI.NavMesh.AllAreas))
                {
                    if (maskForNod < 0)
                    {
                        maskForNod = navHit.mask;
                    }
                    else
                    {
                        if (maskForNod != navHit.mask)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                // A ray from 1 unit above the point toward each corner reaches cubeSize along the
                // diagonal and rejects the point if it hits anything.
                if (Physics.Raycast(point + Vector3.up, new Vector3(i, 0, ii).normalized, cubeSize))
                {
                    return false;
                }

                // Casting down from 30 units above each corner gives hit.distance - 30. That value
                // is 0 where the ground is level with the point and -1 where the ground is 1 unit
                // higher.
                if (Physics.Raycast(point + Vector3.up * 30 + new Vector3(i, 0, ii), Vector3.down, out hit))
                {
                    var distanceFromGround = hit.distance - 30;
                    if (distanceFromGround > maxHitPos)
                    {
                        maxHitPos = distanceFromGround;
                    }

                    if (distanceFromGround < minHitPos)
                    {
                        minHitPos = distanceFromGround;
                    }
                }
                else
                {
                    // A corner with no ground below makes the spread infinite, and later corners
                    // cannot narrow it, so the point is rejected.
                    minHitPos = -Mathf.Infinity;
                    maxHitPos = Mathf.Infinity;
                }
            }
        }

        // Corner heights may differ by at most 0.3; for example, 0, 0.1 and 0.25 pass, but 0 and
        // 0.4 fail.
        if ((Mathf.Abs(maxHitPos - minHitPos) > 0.3f))
        {
            return false;
        }

        // A Rigidbody on any collider within 10 units, or on that collider's root, blocks the
        // spawn.
        Collider[] cols = Physics.OverlapSphere(point, 10f);
        if (cols.Length == 0)
        {
            return true;
        }

        foreach (Collider col in cols)
        {
            if (col.GetComponent<Rigidbody>() != null)
            {
                return false;
            }

            if (col.transform.root.GetComponent<Rigidbody>() != null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when the point is off screen, or on screen but farther than half of spawnDistance (40
    /// units by default), or on screen with a non-trigger collider between camera and point.
    /// </summary>
    protected bool CheckVisibility(Camera cam, Transform point)
    {
        return (GTAUtility.TransformInViewport(point, cam) &&
                Vector3.Distance(cam.transform.position, point.position) > this.spawnDistance * 0.5f) ||
               (GTAUtility.TransformInViewport(point, cam) &&
                Physics.Linecast(cam.transform.position, point.position, Physics.AllLayers,
                    QueryTriggerInteraction.Ignore)) || (!GTAUtility.TransformInViewport(point, cam));
    }

    protected bool Align(Transform t, out Vector3 newPosition)
    {
        newPosition = t.position;
        RaycastHit hit;
        if (Physics.Raycast(t.position, Vector3.down, out hit, 3f))
        {
            newPosition = hit.point;
            return true;
        }

        return false;
    }

    public virtual void StartGenerate()
    {
        if (this._spawnCoroutine != null)
            StopCoroutine(this._spawnCoroutine);
        this._spawnCoroutine = StartCoroutine(this.SpawnObjects());
    }

    public virtual void StopGenerate()
    {
        if (this._spawnCoroutine != null)
            StopCoroutine(this._spawnCoroutine);
    }

}
