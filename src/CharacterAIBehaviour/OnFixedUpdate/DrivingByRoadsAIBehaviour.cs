/*
 * Drives the character's current car along road paths from StaticDrivingByRoadsPathBuilder,
 * writing steering, throttle and brake axes to the vehicle adapter on every physics tick. Path
 * points are consumed in order, and progress -1 means a new path is needed. Throttle and brake
 * follow the estimated time to reach the next point. A forward ray scan, refreshed at most every
 * 0.5 s, overrides them.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class DrivingByRoadsAIBehaviour : AIBehaviour
    {
        Transform _carTransform;
        Rigidbody _carRigidbody;
        GTAVehicleAdapter _vehicle;

        Transform _currentWayPoint;

        Vector3[] currentPath = new Vector3[0];
        /// <summary>
        /// Index of the next point in currentPath, or -1 when a new path must be built.
        /// </summary>
        int currentPathProgress = -1;
        /// <summary>
        /// Last obstacle scan result: negative infinity when the way is clear, positive infinity
        /// when a body with a Rigidbody is ahead, otherwise a value in [-1, 1] taken from the last
        /// clear ray's side offset.
        /// </summary>
        float _ostacleDetected = float.NegativeInfinity;
        float _driverSitPlaceOffsetByZ;

        const float _obstacleDetectInterval = 0.5f;
        float _nextDetectOstacleTime = 0f;

        public DrivingByRoadsAIBehaviour(AICharacter character) : base(character)
        {
        }

        public override void OnFixedUpdate()
        {
            if (_characterController.SitInCarController == null)
            {
                return;
            }

            if (_characterController.SitInCarController.Vehicle == null)
            {
                return;
            }

            if(_characterController.SitInCarController.Vehicle != _vehicle)
            {
                _vehicle = _characterController.SitInCarController.Vehicle;
                _carTransform = _vehicle.transform;
                _carRigidbody = _vehicle.GetComponent<Rigidbody>();
                _currentWayPoint = null;
                currentPathProgress = -1;
                _driverSitPlaceOffsetByZ = _characterController.SitInCarController.CurrentCar.DriverSeatPlace.localPosition.z;
            }

            if(currentPathProgress < 0)
            {
                Vector3 targetPos = StaticDrivingByRoadsPathBuilder.GetRandomTargetPosition(_carTransform.position, _carTransform.forward);
                Vector3[] tempPath = new Vector3[0];
                StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_carTransform, targetPos, out tempPath);
                currentPath = tempPath;
                if (currentPath.Length > 0)
                {
                    // A path ending within 30 m of the car is replaced by one built toward a
                    // target in the opposite direction.
                    if (Vector3.Distance(currentPath[currentPath.Length - 1], _carTransform.position) < 30f)
                    {
                        Vector3 newTargetPos = StaticDrivingByRoadsPathBuilder.GetRandomTargetPosition(_carTransform.position, - _carTransform.forward);
                        Vector3[] newTempPath = new Vector3[0];
                        StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_carTransform, newTargetPos, out newTempPath);
                        currentPath = newTempPath;
                    }
                    if(currentPath.Length > 0)
                    {
                        currentPathProgress = 0;
                    }
                }
            }

            // A point counts as reached within 4 m; passing the last one sets progress to -1, so a
            // new path is built on the next tick.
            if(currentPathProgress >= 0 && Vector3.Distance(_carTransform.position, currentPath[currentPathProgress]) < 4)
            {
                currentPathProgress++;
                if(currentPathProgress >= currentPath.Length)
                {
                    currentPathProgress = -1;
                }
            }

            Vector3 forwarVelocity = _carTransform.InverseTransformVector(_carRigidbody.velocity);
            // No path: keep the car still with the wheels straight. It throttles against backward
            // rolling above 0.5 m/s and brakes forward motion above 0.5 m/s.
            if(currentPathProgress < 0)
            {
                _vehicle.HorizontalAxis = 0;
                if (forwarVelocity.z < -0.5f)
                {
                    _vehicle.VerticalAxis = 1;
                }
                else
                {
                    _vehicle.VerticalAxis = 0;
                }

                if (forwarVelocity.z > 0.5f)
                {
                    _vehicle.BrakeAxis = 1;
                }
                else
                {
                    _vehicle.BrakeAxis = 0;
                }
            }
            else
            {
                Vector3 wayPointPosition = currentPath[currentPathProgress];
                Vector3 relativeWayPointPosition = _carTransform.InverseTransformPoint(wayPointPosition);
                // Steering is the sideways part of the normalized direction to the point, so a
                // point 45 degrees to the right gives about 0.71.
                float horizontalAxis = relativeWayPointPosition.normalized.x;
                float verticalAxis = 0;
                float brake = 0;
                if (relativeWayPointPosition.z > 0)
                {

                    // timeCoef estimates the seconds needed to reach the point and stays 100 (full
                    // throttle) with no forward speed. Above 5 s the car accelerates and under 1 s
                    // it brakes. A point 20 m ahead at 10 m/s gives 2 s, so the car coasts.
                    float timeCoef = 100;
                    if (forwarVelocity.z > 0)
                    {
                        timeCoef = relativeWayPointPosition.z / forwarVelocity.z;
                    }

                    if (timeCoef > 5)
                    {
                        verticalAxis = 1;
                    }

                    if (timeCoef < 1)
                    {
                        brake = 1;
                    }

                    // The scan length is twice the forward speed, clamped to 2.5–100 m inside
                    // DynamicDetectObstacle; the result is read from the field.
                    DynamicDetectObstacle(forwarVelocity.z * 2);
                    if(_ostacleDetected > float.NegativeInfinity)
                    {
                        float behindCoef = _ostacleDetected;
                        // A static obstacle with a clear side: brake above 2 m/s, otherwise creep
                        // forward. Below 4 m/s, steer fully: -1 when the value is positive and 1
                        // otherwise.
                        if (behindCoef >= -1 && behindCoef <= 1)
                        {
                            if (forwarVelocity.z > 2)
                            {
                                brake = 1;
                                verticalAxis = 0;
                            } else
                            {
                                verticalAxis = 1;
                                brake = 0;
                            }

                            if(forwarVelocity.z < 4)
                            {
                                if(_ostacleDetected > 0)
                                {
                                    horizontalAxis = -1;
                                } else
                                {
                                    horizontalAxis = 1;
                                }
                            }
                            else
                            {
                                horizontalAxis = 0;
                            }

                        } else
                        {
                            // A body with a Rigidbody ahead (positive infinity): cut the throttle,
                            // and brake while moving forward faster than 0.5 m/s.
                            verticalAxis = 0;
                            if (forwarVelocity.z > 0.5f)
                            {
                                // max brake for avoid collision
                                brake = 1;
                            }
                            else
                            {
                                brake = 0;
                            }
                        }
                    }
                }
                else
                {
                    // The point is behind or level with the car: stop accelerating and brake.
                    verticalAxis = 0;
                    brake = 1;
                }

                if (forwarVelocity.z < 0)
                {
                    horizontalAxis *= -1;
                }

                _vehicle.HorizontalAxis = horizontalAxis;
                _vehicle.VerticalAxis = verticalAxis;
                _vehicle.BrakeAxis = brake;
            }
        }

        /// <summary>
        /// Casts six forward rays from 1 m above the car at the driver-seat z, at side offsets
        /// 1.25, 0.75, 0.25, -0.25, -0.75 and -1.25, ignoring hits on the car itself. The first ray
        /// that hits anything else ends the scan. A Rigidbody object gives positive infinity. Any
        /// other hit returns the previous clear ray's offset divided by 1.25, or 1 if the first ray
        /// is blocked; for example, clear rays at 1.25 and 0.75 and a blocked one at 0.25 give 0.6.
        /// If all rays are clear, the result is negative infinity. Between scans, the cached value
        /// is returned.
        /// </summary>
        float DynamicDetectObstacle(float distanse)
        {
            if (Time.time < _nextDetectOstacleTime)
            {
                return _ostacleDetected;
            }

            distanse = Mathf.Clamp(distanse, 2.5f, 100);
            _ostacleDetected = 1;
            _nextDetectOstacleTime = Time.time + _obstacleDetectInterval;
            for (float i = 1.25f; i >= -1.25f; i -= 0.5f)
            {
                Vector3 startPoint = _carTransform.position 
                    + _carTransform.up
                    + _carTransform.forward * _driverSitPlaceOffsetByZ
                    + _carTransform.right * i;
                Debug.DrawLine(startPoint, startPoint + _carTransform.forward * distanse, Color.white, _obstacleDetectInterval);
                RaycastHit[] hits = Physics.RaycastAll(startPoint, _carTransform.forward, distanse);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.transform.root != _carTransform)
                    {
                        if(hit.transform.root.GetComponent<Rigidbody>())
                        {
                            _ostacleDetected = float.PositiveInfinity;
                        }
                        return _ostacleDetected;
                    }
                }
                _ostacleDetected = i / 1.25f;
            }

            _ostacleDetected = float.NegativeInfinity;
            return _ostacleDetected;
        }
    }
}
