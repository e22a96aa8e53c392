/*
 * Carries rigidbodies along with this trigger's object. Bodies are tracked from trigger enter to
 * exit, and each frame every tracked body has its velocity zeroed and is moved by the distance
 * this object travelled since the previous frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerMoveRigidBody : MonoBehaviour
{
    Dictionary<Rigidbody, Collider> _bodys = new Dictionary<Rigidbody, Collider>();
    Vector3 _prevPosition = Vector3.zero;

    void Start()
    {
        _bodys = new Dictionary<Rigidbody, Collider>();
        _prevPosition = transform.position;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.GetComponent<Rigidbody>())
        {
            // The dictionary is keyed by rigidbody, so a body with several colliders is stored
            // once, and the exit of any of its colliders removes it.
            _bodys[c.GetComponent<Rigidbody>()] = c;
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.GetComponent<Rigidbody>())
        {
            _bodys.Remove(c.GetComponent<Rigidbody>());
        }
    }

    void Update()
    {
        List<Rigidbody> removeList = new List<Rigidbody>();

        foreach (Rigidbody body in _bodys.Keys)
        {
            Collider c;
            if(_bodys.TryGetValue(body, out c))
            {
                // Destroyed bodies or colliders and disabled colliders are collected and removed
                // after the loop, because the dictionary cannot change while it is being
                // enumerated.
                if (!body || !c || !c.enabled)
                {
                    removeList.Add(body);
                    continue;
                }

                body.velocity = Vector3.zero;
                body.transform.position += transform.position - _prevPosition;
            }
            else
            {
                removeList.Add(body);
            }
        }

        foreach (Rigidbody body in removeList)
        {
            _bodys.Remove(body);
        }

        _prevPosition = transform.position;
	}
}
