// Stand-in for the RCC car controller asset (RCC_CarControllerV3), outside code that can't be had; written from its callers.
using System.Collections.Generic;
using UnityEngine;

// Drives its Rigidbody from gas/steer/brake inputs: gas speeds up, brake slows down and then reverses,
// handbrake holds the car, steering turns it by its speed; the tyres keep it from sliding sideways.
public partial class RCC_CarControllerV3 : MonoBehaviour
{
    public static List<Transform> listCarControllers = new List<Transform>();

    public float gasInput;
    public float brakeInput;
    public float steerInput;
    public float handbrakeInput;

    public float maxspeed = 30f;        // m/s
    public float maxReverseSpeed = 8f;  // m/s
    public float acceleration = 6f;     // m/s^2 at full gas
    public float brakeDeceleration = 12f;
    public float rollingDeceleration = 1f;
    public float steerSpeed = 60f;      // degrees a second at full steer from 5 m/s

    private Rigidbody _rigid;

    static RCC_CarControllerV3()
    {
        EngineHost.OnReset += () => listCarControllers.Clear();
    }

    private void OnEnable()
    {
        listCarControllers.Add(transform);
    }

    private void OnDisable()
    {
        listCarControllers.Remove(transform);
    }

    // The nearest car within distance, or null.
    public static Transform CompareDistanceToCar(Vector3 position, float distance)
    {
        Transform nearest = null;
        foreach (Transform car in listCarControllers)
        {
            float d = Vector3.Distance(position, car.position);
            if (d <= distance)
            {
                nearest = car;
                distance = d;
            }
        }
        return nearest;
    }

    private void FixedUpdate()
    {
        if (_rigid == null)
        {
            _rigid = GetComponentInParent<Rigidbody>();
        }
        if (_rigid == null || _rigid.isKinematic)
        {
            return;
        }

        Transform body = _rigid.transform;
        float dt = Time.fixedDeltaTime;
        float v = body.InverseTransformDirection(_rigid.velocity).z;
        float gas = Mathf.Clamp01(gasInput);
        float brake = Mathf.Clamp01(brakeInput);

        if (handbrakeInput > 0f)
        {
            v = Mathf.MoveTowards(v, 0f, brakeDeceleration * Mathf.Clamp01(handbrakeInput) * dt);
        }
        else if (gas > 0f || brake > 0f)
        {
            v = Mathf.MoveTowards(v, maxspeed, (v < 0f ? brakeDeceleration : acceleration) * gas * dt);
            v = Mathf.MoveTowards(v, -maxReverseSpeed, (v > 0f ? brakeDeceleration : acceleration) * brake * dt);
        }
        else
        {
            v = Mathf.MoveTowards(v, 0f, rollingDeceleration * dt);
        }

        float yaw = Mathf.Clamp(steerInput, -1f, 1f) * steerSpeed * Mathf.Clamp(v / 5f, -1f, 1f) * dt;
        body.Rotate(0f, yaw, 0f);
        _rigid.velocity = body.forward * v + Vector3.up * _rigid.velocity.y;
    }
}
