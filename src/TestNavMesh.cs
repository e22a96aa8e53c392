/*
 * Debug view of the road path builder. Every 3 s from start, it recomputes the path from the car
 * to the target transform and replaces its capsule markers, one per path point, parented under
 * this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TestNavMesh : MonoBehaviour
{

    public Transform _targetPos;
    public Transform _car;
    List<GameObject> pimitives = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("Work", 0, 3);
    }

    void Work()
    {
        Vector3[] path = new Vector3[0];
        StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_car, _targetPos.position, out path);
        ClearPrimitives();
        foreach (Vector3 pos in path)
        {
            CreatePrimitive(pos);
        }
    }

    void ClearPrimitives()
    {
        // Markers from the previous run are destroyed before new ones are created, so only the
        // latest path shows.
        foreach (GameObject obj in pimitives)
        {
            Destroy(obj);
        }
        pimitives.Clear();
    }

    void CreatePrimitive(Vector3 pos)
    {
        GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        pimitives.Add(obj);
        obj.transform.SetParent(transform);
        obj.transform.position = pos;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
