using System.Collections.Generic;
using UnityEngine;

// An object a strong character can lift and throw (its Rigidbody is on it or a parent).
public class PickableObject : MonoBehaviour
{
    private static readonly List<Transform> _objects = new List<Transform>();

    private void OnEnable()
    {
        _objects.Add(transform);
    }

    private void OnDisable()
    {
        _objects.Remove(transform);
    }

    // The nearest pickable object within distance, or null.
    public static Transform CompareDistanceToPickableObjects(Vector3 position, float distance)
    {
        return StayCar.Nearest(_objects, position, distance);
    }
}
