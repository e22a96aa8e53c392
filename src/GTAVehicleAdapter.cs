using UnityEngine;

// The game's handle on a car: the driver's axes go to the car controller; a car without a driver stands.
public class GTAVehicleAdapter : MonoBehaviour
{
    public float HorizontalAxis { get; set; }
    public float VerticalAxis { get; set; }
    public float BrakeAxis { get; set; }

    private RCC_CarControllerV3 _car;
    private CarSeatsSystem _seats;

    private void FixedUpdate()
    {
        if (_car == null)
        {
            _car = GetComponentInChildren<RCC_CarControllerV3>();
            _seats = GetComponentInChildren<CarSeatsSystem>();
            if (_car == null)
            {
                return;
            }
        }

        bool driven = _seats != null && _seats.HumanDriver != null;
        _car.steerInput = driven ? HorizontalAxis : 0f;
        _car.gasInput = driven ? VerticalAxis : 0f;
        _car.brakeInput = driven ? BrakeAxis : 0f;
        _car.handbrakeInput = driven ? 0f : 1f;
    }
}
