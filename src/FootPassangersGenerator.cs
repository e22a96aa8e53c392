/*
 * Keeps pedestrians, criminals and cops spawning around the main camera. A coroutine started by
 * StartGenerate loops forever: it culls tracked NPCs that are too far away, waits, then tries a
 * batch of spawns. For each spawn it asks the road path builder for a point, rejects points that
 * are visible and close or that are crowded, picks a random NPC prefab and drops it to the ground.
 * Spawned NPCs and externally added ones share the spawnedObjects list, which DestroyFarObjects
 * keeps trimmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FootPassangersGenerator : MonoBehaviour
{
    #region Original standart script generator

    public static FootPassangersGenerator Instance = null;
    public bool enableOnStart;
    private System.Collections.Generic.List<Transform> spawnPoints = new System.Collections.Generic.List<Transform>();
    private System.Collections.Generic.List<Transform> spawnedObjects = new System.Collections.Generic.List<Transform>();

    public int limit = 6;
    public float spawnDistance = 100.0f;
    public float destroyDistance = 120.0f;
    private float spawnInterval = 0.5f;

    [SerializeField]
    private int _areaMask = 8;

    [SerializeField]
    private float _distFromAreaEdge = -2f;
    [SerializeField] private float _criminalLevel = 0.4f;
    [SerializeField]private float _copsLevel = 0.2f;

    private System.Collections.Generic.List<Transform> pointsToSpawn = new System.Collections.Generic.List<Transform>();

    private Coroutine _spawnCoroutine;

    public float CriminalLevel
    {
        get => _criminalLevel;
        set => _criminalLevel = value;
    }

    protected virtual void Start()
    {
        Instance = this;
        // Mesh renderers on this object and on each child are removed at start, so none of them is
        // drawn during play.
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

            DestroyFarObjects();

            yield return new WaitForSeconds(3f);

            // Batch size depends on how many characters already exist and on the quality level.
            // For example, limit 6, 3 registered characters and quality level 2 give 6 - 3 - 1 + 2
            // = 4 attempts; a zero or negative result skips the batch.
            int spawnCount = (limit - CharLife.charlifes.Count - 1) + QualitySettings.GetQualityLevel();

            // The camera and its position are read once per batch, so every attempt is judged from
            // the same viewpoint even though attempts are 0.1 seconds apart.
            Camera mainCamera = Camera.main;

            Vector3 cameraPosition = mainCamera.transform.position;

            for (int i = 0; i < spawnCount; i++)
            {
                Transform spawnPoint = null;
                if (this.GetSpawnPoint(mainCamera, this.spawnDistance, out spawnPoint, cameraPosition))
                {
                    Transform objectTransform = SpawnNewObject(spawnPoint);

                    if (NPCEventMaster.Instance.OnNPCSpawned != null)
                    {
                        NPCEventMaster.Instance.OnNPCSpawned(objectTransform.GetComponent<CharLife>());
                    }

                    Vector3 newPosition = objectTransform.position;

                    // Align drops the NPC onto a surface up to 3 units below; if nothing is hit,
                    // it stays where it spawned.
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
        // RemoveAt shifts later entries down, so i is decremented to revisit the same index.
        // Entries destroyed elsewhere compare equal to null and are dropped without a Destroy
        // call; with the defaults, live NPCs are destroyed only beyond 120 units, 20 more than
        // spawnDistance.
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            if (spawnedObjects[i] == null)
            {
                spawnedObjects.RemoveAt(i);
                i--;
            }
            else
            if (Vector3.Distance(spawnedObjects[i].position, Camera.main.transform.position) > destroyDistance)
            {
                if (spawnedObjects[i] != null)
                    UnityEngine.Object.Destroy(spawnedObjects[i].gameObject);
                spawnedObjects.RemoveAt(i);
                i--;
            }
        }
    }
    
    protected virtual Transform SpawnNewObject(Vector3 position, Quaternion rotation)
    {
        Transform prefab = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers);
        Transform newObject = UnityEngine.Object.Instantiate(prefab, position, rotation);
        this.spawnedObjects.Add(newObject);
        return newObject;
    }

    protected virtual Transform SpawnNewObject(Transform point)
    {
        Transform prefab;

        // Two separate Random.value draws make the cop chance conditional. With the defaults 0.4
        // and 0.2, criminals come out 40% of the time, cops 0.6 × 0.6 = 36% and foot passengers
        // 0.6 × 0.4 = 24%.
        if (Random.value < _criminalLevel)
        {
            prefab = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.criminals);
        }
        else if (Random.value < _criminalLevel+_copsLevel)
        {
            prefab = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.cops);
        }
        else
        {
            prefab = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers);
        }

        Transform newObject = UnityEngine.Object.Instantiate(prefab, point.position, point.rotation);
        this.spawnedObjects.Add(newObject);
        return newObject;
    }

    /// <summary>
    /// Registers an NPC created elsewhere so that DestroyFarObjects also culls it once it strays
    /// too far from the camera.
    /// </summary>
    public void AddExternalNPC(Transform npc)
    {
        this.spawnedObjects.Add(npc);
    }

    /// <summary>
    /// Builds a one-off marker transform at a path-builder point and returns it only if it passes
    /// the visibility and free-space checks. The marker destroys itself after 0.2 seconds, which is
    /// long enough because the caller copies its pose into the new NPC in the same frame.
    /// </summary>
    protected bool GetSpawnPoint(Camera relativeTo, float radius, out Transform spawnPoint, Vector3 cameraPosition)
    {
        pointsToSpawn.Clear();
        spawnPoint = null;
        Vector3 pos, dirToCenter;
        GameObject pointGO = new GameObject();
        Destroy(pointGO, 0.2f);

        if (StaticDrivingByRoadsPathBuilder.GetPointForSpawn(out pos, out dirToCenter, _distFromAreaEdge, spawnDistance, _areaMask))
        {
            pointGO.transform.position = pos;
            pointGO.transform.right = -dirToCenter;
        }
        else
        {
            return false;
        }

        Transform point = pointGO.transform;
        if (this.CheckVisibility(relativeTo, point, cameraPosition))
        {
            this.pointsToSpawn.Add(point);
        }

        if (this.pointsToSpawn.Count > 0)
        {
            spawnPoint = pointsToSpawn[Random.Range(0, pointsToSpawn.Count)];
            if (CheckSpaceIsFree(spawnPoint.position))
            {
                return true;
            }
        }

        return false;
    }

    protected bool CheckSpaceIsFree(Vector3 targetPoint)
    {
        // A point counts as free only when no car controller and no tracked character is within 5
        // units of it.
        var isOccupiedByCar = GTAUtility.CheckSpaceIsOccupied(targetPoint, 5, RCC_CarControllerV3.listCarControllers);
        if (isOccupiedByCar)
        {
            return false;
        }

        var isOccupiedByNpc = GTAUtility.CheckSpaceIsOccupied(targetPoint, 5, CharLife.charls);
        if (isOccupiedByNpc)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when a spawn at the point would go unseen: the point is off screen, or on
    /// screen but beyond half of spawnDistance (50 units by default, compared as squared lengths,
    /// 2500), or on screen with a non-trigger collider blocking the line from the camera.
    /// </summary>
    protected bool CheckVisibility(Camera cam, Transform point, Vector3 cameraPosition)
    {
        bool inViewport = GTAUtility.TransformInViewport(point, cam);
        if (!inViewport)
            return true;

        Vector3 dist = point.position - cameraPosition;
        bool outsideDist = dist.sqrMagnitude > spawnDistance * 0.5f * (spawnDistance * 0.5f);

        if (inViewport && outsideDist)
        {
            return true;
        }

        bool blocked = Physics.Linecast(cameraPosition, point.position, Physics.AllLayers, QueryTriggerInteraction.Ignore);
        if (inViewport && blocked)
        {
            return true;
        }

        return false;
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
        if (_spawnCoroutine != null)
            StopCoroutine(_spawnCoroutine);
        _spawnCoroutine = StartCoroutine(SpawnObjects());
    }

    public virtual void StopGenerate()
    {
        if (_spawnCoroutine != null)
            StopCoroutine(_spawnCoroutine);
    }
    #endregion
}
