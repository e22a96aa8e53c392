/*
 * Keeps a static list of enabled parked cars and answers nearest-car queries through Nearest,
 * which PickableObject also uses for its own list.
 */
using System.Collections.Generic;
using UnityEngine;

// A parked car the player may get into.
public class StayCar : MonoBehaviour
{
    private static readonly List<Transform> _cars = new List<Transform>();

    private void OnEnable()
    {
        _cars.Add(transform);
    }

    private void OnDisable()
    {
        _cars.Remove(transform);
    }

    // The nearest parked car within distance, or null.
    public static Transform CompareDistanceToCar(Vector3 position, float distance)
    {
        return Nearest(_cars, position, distance);
    }

    public static Transform Nearest(List<Transform> list, Vector3 position, float distance)
    {
        Transform nearest = null;
        foreach (Transform t in list)
        {
            if (t == null)
            {
                continue;
            }
            float d = Vector3.Distance(position, t.position);
            if (d <= distance)
            {
                nearest = t;
                // Each match tightens the limit, so the nearest car in range is kept; on equal
                // distances the later entry wins.
                distance = d;
            }
        }
        return nearest;
    }
}
