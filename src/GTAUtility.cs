/*
 * Static helpers used by the spawners: one tests whether a transform is on screen, the other
 * whether any transform in a list lies within a radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class GTAUtility : MonoBehaviour
{

    public static bool TransformInViewport(Transform t, Camera cam)
    {
        Vector3 viewPos = cam.WorldToScreenPoint(t.position);
        if (viewPos.z > 0 && viewPos.x > 0 && viewPos.x < Screen.width && viewPos.y > 0 && viewPos.y < Screen.height)
        {
            return true;
        }

        return false;
    }

    public static bool CheckSpaceIsOccupied(Vector3 targetPoint, float radiuse, List<Transform> listTransform)
    {
        float sqrRadiuse = radiuse*radiuse;
        for (int i = 0, iLen = listTransform.Count; i < iLen; i++)
        {
            // Squared lengths avoid a square root per item; a transform exactly on the radius
            // counts as occupying the space.
            if ((targetPoint - listTransform[i].position).sqrMagnitude <= sqrRadiuse)
            {
                return true;
            }
        }

        return false;
    }

    
}
