/*
 * Static road helpers on navmesh area 3 (mask 1 << 3): they find spawn points ahead of the main
 * camera, pick far random driving targets, and turn a navmesh path into a driving path.
 * CalculatePathByRoads densifies the navmesh corners and moves each point to a side position found
 * by FindRoadRightSidePosition, using a temporary GameObject as a movable frame. It then adds
 * adjusted intermediate points and thins the result with OptimizePath.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class StaticDrivingByRoadsPathBuilder
{
    /// <summary>
    /// Transforms whose local unit cube is off-limits for spawning; area components add and remove
    /// themselves here.
    /// </summary>
    static List<Transform> areasBlockedForSpawn = new List<Transform>();

    public static List<Transform> AreasBlockedForSpawn { get { return areasBlockedForSpawn; } }

    /// <summary>
    /// With the default of 80, samples a point 40 to 120 m ahead of the main camera and up to 40 m
    /// to either side, and snaps it within 40 m. It then moves to the nearest edge, 3 m along the
    /// edge normal and 1 m up. It returns false with zero outputs when there is no main camera or
    /// sampling fails.
    /// </summary>
    public static bool GetPointForSpawn(out Vector3 position, out Vector3 normal, float distFromEdge = 3, float distFromCamera = 80, int areaMask = 1 << 3)
    {
        float maxDist = distFromCamera;
        position = Vector3.zero;
        normal = Vector3.zero;
        NavMeshHit hit = new NavMeshHit();
        if (Camera.main &&
            NavMesh.SamplePosition(Camera.main.transform.position + Camera.main.transform.forward * maxDist * Random.Range(0.5f, 1.5f)
             + Camera.main.transform.right * Random.Range(-maxDist / 2, maxDist / 2), out hit, maxDist / 2, areaMask) &&
            NavMesh.FindClosestEdge(hit.position, out hit, areaMask))
        {

            position = hit.position + hit.normal * distFromEdge + Vector3.up * 1.0f;
            normal = hit.normal;

            if (AreasBlockedForSpawn.Count > 0)
            {
                foreach (Transform trans in AreasBlockedForSpawn)
                {
                    // Inside test in the area's local space: |x|, |y| and |z| all below 0.5 means
                    // the point is inside the transform's scaled unit cube.
                    Vector3 relativeVector = trans.InverseTransformPoint(position);
                    if (Mathf.Abs(relativeVector.x) < 0.5f && Mathf.Abs(relativeVector.y) < 0.5f && Mathf.Abs(relativeVector.z) < 0.5f)
                    {
                        return false;
                    }
                }
            }

            // The ray runs from 80 m above the point down to 1 m above it; any collider in that
            // column rejects the spot.
            if (Physics.Raycast(position + Vector3.up * maxDist, Vector3.down, maxDist - 1))
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks 1000 m from center along the direction, or in a random horizontal direction when the
    /// direction is zero. It snaps that point to the navmesh within 1000 m and lifts it 2 m along
    /// the hit normal; it returns Vector3.zero on failure.
    /// </summary>
    public static Vector3 GetRandomTargetPosition(Vector3 center, Vector3 dirrection)
    {
        Vector3 randomPointOnLine;
        if (dirrection == Vector3.zero)
        {
            randomPointOnLine = center + new Vector3(UnityEngine.Random.value - .5f, 0, UnityEngine.Random.value - .5f).normalized * 1000;
        }
        else
        {
            randomPointOnLine = center + dirrection.normalized * 1000;
        }
        NavMeshHit mesh;
        if (NavMesh.SamplePosition(randomPointOnLine, out mesh, 1000, 1 << 3))
        {
            return mesh.position + mesh.normal * 2;
        }
        return Vector3.zero;
    }

    public static bool CalculatePathByRoads(Transform carTransform, Vector3 target, out Vector3[] pathForDriving)
    {
        // ------------------------------------------------
        // Get start and end path points
        // ------------------------------------------------
        NavMeshHit targetHit;
        NavMeshHit startHit;
        NavMeshPath tempPath = new NavMeshPath();

        NavMesh.SamplePosition(target, out targetHit, 100, 1 << 3);
        NavMesh.SamplePosition(carTransform.position, out startHit, 100, 1 << 3);
        NavMesh.CalculatePath(startHit.position, targetHit.position, 1 << 3, tempPath);

        // Temporary frame whose position and forward are set before each side lookup; it is
        // destroyed before either return.
        Transform tempTransform = new GameObject().transform;
        tempTransform.position = startHit.position;
        tempTransform.forward = carTransform.forward;

        Vector3[] path = tempPath.corners;

        // ------------------------------------------------
        // Check length between all path points
        // ------------------------------------------------
        Vector3 prevPosition = Vector3.zero;
        List<Vector3> pathList = new List<Vector3>();
        pathList.AddRange(path);

        // Inserts extra points every 15 m along each corner segment, with currentIndex following
        // the growing list. For example, corners 40 m apart gain points at 15 and 30 m, leaving a
        // final 10 m step.
        int currentIndex = 1;
        for (int i = 0; i < path.Length - 1; i++)
        {
            float currentLen = Vector3.Distance(path[i], path[i + 1]);
            while (currentLen > 15.0f)
            {
                currentLen -= 15;
                pathList.Insert(currentIndex, pathList[currentIndex - 1] + (path[i + 1] - path[i]).normalized * 15);
                currentIndex++;
            }
            currentIndex++;
        }
        path = pathList.ToArray();

        // ------------------------------------------------
        // Check current path point relative rigthSideMapPos
        // ------------------------------------------------
        for (int i = 0; i < path.Length; i++)
        {
            Vector3 pointPos = path[i];
            tempTransform.position = pointPos;

            if (prevPosition != Vector3.zero)
            {
                Vector3 dirrection = pointPos - prevPosition;
                dirrection.Normalize();
                tempTransform.forward = dirrection;
            }
            // The lookup is done 2 m behind the point, and the found side point is moved 2 m
            // forward again; prevPosition keeps the moved-back position.
            tempTransform.position = tempTransform.position - tempTransform.forward * 2;

            Vector3 rightSidePoint;
            FindRoadRightSidePosition(tempTransform, out rightSidePoint);
            path[i] = rightSidePoint + tempTransform.forward * 2;

            prevPosition = tempTransform.position;
        }

        pathForDriving = path;
        if (pathForDriving.Length == 0)
        {
            Object.Destroy(tempTransform.gameObject);
            return false;
        }

        // The new path holds the n points plus one intermediate point per gap (2n - 1). It gets
        // one more slot for the raw target when that target lies over 1 m from its navmesh sample.
        int newPathSize = pathForDriving.Length + pathForDriving.Length - 1;
        if (Vector3.Distance(target, targetHit.position) > 1)
        {
            newPathSize++;
        }

        path = new Vector3[newPathSize];
        int addToIndex = 0;
        for (int i = 0; i < path.Length; i++)
        {
            if (i == 0)
            {
                path[i] = pathForDriving[addToIndex];
                addToIndex++;
            }
            else
            {
                if (i == path.Length - 1)
                {
                    if (Vector3.Distance(target, targetHit.position) > 1)
                    {
                        path[i] = target;
                    }
                    else
                    {
                        path[i] = pathForDriving[addToIndex];
                    }
                    break;
                }

                Vector3 dirrection = (pathForDriving[addToIndex] - pathForDriving[addToIndex - 1]).normalized;
                float distanse = Vector3.Distance(pathForDriving[addToIndex], pathForDriving[addToIndex - 1]);
                // The intermediate point sits 10 m past the previous point, or half the gap if
                // that is shorter; for points 12 m apart it lands at 6 m. It is then moved to a
                // side position as well.
                path[i] = pathForDriving[addToIndex - 1] + dirrection * Mathf.Clamp(10, 0, distanse / 2);

                tempTransform.position = path[i];
                tempTransform.forward = dirrection;

                Vector3 rightSidePoint;
                FindRoadRightSidePosition(tempTransform, out rightSidePoint);
                path[i] = rightSidePoint;
                i++;

                path[i] = pathForDriving[addToIndex];
                addToIndex++;
            }
        }
        pathForDriving = OptimizePath(path);
        Object.Destroy(tempTransform.gameObject);
        return true;
    }

    /// <summary>
    /// Two thinning passes. First, a middle point within 2 m of its neighbours' midpoint is
    /// dropped, and the index steps back to recheck; for (0,0,0), (10,0,1), (20,0,0) the deviation
    /// is 1 m, so the middle point goes. Second, consecutive points under 3 m apart are merged into
    /// their midpoint.
    /// </summary>
    static Vector3[] OptimizePath(Vector3[] path)
    {
        List<Vector3> pathList = new List<Vector3>();
        pathList.AddRange(path);

        int i = 0;

        while (i < pathList.Count - 2)
        {
            Vector3 centerOfTwoPoint = pathList[i] + (pathList[i + 2] - pathList[i]) / 2;
            Vector3 dirrection = pathList[i + 1] - centerOfTwoPoint;
            if (dirrection.magnitude < 2)
            {
                pathList.RemoveAt(i + 1);
                if (i > 0)
                {
                    i--;
                }
            }
            else
            {
                i++;
            }
        }

        i = 0;
        for (; i < pathList.Count - 1; i++)
        {
            Vector3 dirrection = pathList[i + 1] - pathList[i];
            if (dirrection.magnitude < 3)
            {
                pathList[i] += dirrection / 2;
                pathList.RemoveAt(i + 1);
            }
        }

        return pathList.ToArray();
    }

    /// <summary>
    /// Finds the navmesh edge closest to the frame and accepts it only when the edge normal points
    /// to the frame's left (negative local x). Otherwise it probes 10 m to the right and retries
    /// from 1 m back toward the frame. An accepted edge gives a point 4 m per lineNum along the
    /// normal; failure returns the frame position and false.
    /// </summary>
    static bool FindRoadRightSidePosition(Transform carTransform, out Vector3 roadRightSide, int lineNum = 1)
    {
        NavMeshHit hit;
        if (NavMesh.FindClosestEdge(carTransform.position, out hit, 1 << 3))
        {
            if (carTransform.InverseTransformDirection(hit.normal).x < 0)
            {
                roadRightSide = hit.position + hit.normal * 4 * lineNum;
                return true;
            }
            else
            {
                if (NavMesh.SamplePosition(carTransform.position + carTransform.right * 10, out hit, 10, 1 << 3) &&
                  NavMesh.FindClosestEdge(hit.position - carTransform.right, out hit, 1 << 3))
                {
                    if (carTransform.InverseTransformDirection(hit.normal).x < 0)
                    {
                        roadRightSide = hit.position + hit.normal * 4 * lineNum;
                        return true;
                    }
                }
            }
            roadRightSide = carTransform.position;
            return false;
        }
        roadRightSide = carTransform.position;
        return false;
    }
}
