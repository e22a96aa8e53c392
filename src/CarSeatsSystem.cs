using UnityEngine;

// The car's seats: the driver's place and who sits there.
public class CarSeatsSystem : MonoBehaviour
{
    public Transform DriverSeatPlace;

    public Transform HumanDriver { get; set; }
}
