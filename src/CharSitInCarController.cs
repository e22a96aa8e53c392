using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

// Takes a character into a car's driver seat and out again.
// standing: walks to the door; entering: asks the character to play the entering; gettingOn: climbs into the seat
// (moving the stick cancels); sitting: the driver of the car; exitComplited: out, the controller goes away.
public class CharSitInCarController : MonoBehaviour
{
    public enum CharState
    {
        standing,
        entering,
        gettingOn,
        sitting,
        exitComplited
    }

    public float walkSpeed = 2f;
    public float doorDistance = 1.2f;   // from the seat out to the door side
    public float reachDistance = 0.5f;
    public float gettingOnTime = 1f;

    public CharState CurState { get; set; }
    public CarSeatsSystem CurrentCar { get; set; }
    public GTAVehicleAdapter Vehicle { get; private set; }

    private GTAThirdPersonCharacter _character;
    private bool _seated;
    private float _timer;
    private Vector3 _startPos;
    private Quaternion _startRot;

    private void Awake()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
    }

    private void Update()
    {
        if (CurrentCar == null || (!_seated && CurrentCar.HumanDriver != null && CurrentCar.HumanDriver != transform))
        {
            if (CurState != CharState.exitComplited)
            {
                Destroy(this); // no car, or its seat is taken
            }
            return;
        }

        switch (CurState)
        {
            case CharState.standing:
                Transform car = CurrentCar.transform.root;
                float side = car.InverseTransformPoint(transform.position).x < 0 ? -1f : 1f;
                Vector3 door = DoorPoint(side);
                door.y = transform.position.y;
                if (_character)
                {
                    _character.Move(Vector3.zero, false, false);
                }
                if (Vector3.Distance(transform.position, door) > reachDistance)
                {
                    transform.position = Vector3.MoveTowards(transform.position, door, walkSpeed * Time.deltaTime);
                }
                else
                {
                    CurState = CharState.entering;
                    if (_character)
                    {
                        _character.SitInCar(car);
                    }
                    _startPos = transform.position;
                    _startRot = transform.rotation;
                    _timer = 0f;
                    CurState = CharState.gettingOn;
                }
                break;
            case CharState.gettingOn:
                _timer += Time.deltaTime;
                float k = Mathf.Clamp01(_timer / gettingOnTime);
                Transform seat = CurrentCar.DriverSeatPlace;
                transform.position = Vector3.Lerp(_startPos, seat.position, k);
                transform.rotation = Quaternion.Slerp(_startRot, seat.rotation, k);
                if (k >= 1f)
                {
                    TakeSeat();
                }
                break;
            case CharState.sitting:
                if (!_seated)
                {
                    TakeSeat(); // sat in at once (forced)
                }
                break;
        }
    }

    private void TakeSeat()
    {
        _seated = true;
        CurState = CharState.sitting;
        CurrentCar.HumanDriver = transform;
        LateUpdate();
        Vehicle = CurrentCar.GetComponentInParent<GTAVehicleAdapter>();

        var handler = TrafficEventMaster.Instance.OnGetInTheCar;
        if (handler != null)
        {
            handler(GetComponent<CharLife>(), CurrentCar.GetComponentInParent<CarLife>());
        }
    }

    // The driver goes with the seat (not parented: the character stays a root, as the camera and the AI expect).
    private void LateUpdate()
    {
        if (_seated && CurrentCar)
        {
            transform.position = CurrentCar.DriverSeatPlace.position;
            transform.rotation = CurrentCar.DriverSeatPlace.rotation;
        }
    }

    // Gets out of the car at once, by the left door or the right one. The seat is freed when the controller
    // goes away at the end of the frame (whoever pulled the driver out still finds him as HumanDriver meanwhile).
    public void Exit(bool toRightSide)
    {
        if (!_seated)
        {
            return;
        }
        CurState = CharState.exitComplited;
        GetOut(toRightSide ? 1f : -1f);
        Destroy(this);
    }

    private void GetOut(float side)
    {
        _seated = false;
        CarLife carLife = null;
        if (CurrentCar)
        {
            transform.position = DoorPoint(side);
            carLife = CurrentCar.GetComponentInParent<CarLife>();
        }
        if (Vehicle)
        {
            Vehicle.HorizontalAxis = 0f;
            Vehicle.VerticalAxis = 0f;
            Vehicle.BrakeAxis = 0f;
        }
        Vehicle = null;

        var handler = TrafficEventMaster.Instance.OnGetOutTheCar;
        if (handler != null)
        {
            handler(GetComponent<CharLife>(), carLife);
        }
    }

    // Beside the driver seat, outside the car on the given side (-1 left, 1 right), at the car's base.
    private Vector3 DoorPoint(float side)
    {
        Transform car = CurrentCar.transform.root;
        Vector3 local = car.InverseTransformPoint(CurrentCar.DriverSeatPlace.position);
        local.x = side * (Mathf.Abs(local.x) + doorDistance);
        local.y = 0f;
        return car.TransformPoint(local);
    }

    private void OnDestroy()
    {
        if (_seated)
        {
            GetOut(-1f); // removed while sitting (forced exit)
        }
        else if (CurState != CharState.standing && CurState != CharState.exitComplited)
        {
            // cancelled while getting in: the body is physical again
            Rigidbody body = GetComponent<Rigidbody>();
            if (body)
            {
                body.isKinematic = false;
            }
            Collider capsule = GetComponent<CapsuleCollider>();
            if (capsule)
            {
                capsule.enabled = true;
            }
        }
        if (CurrentCar && CurrentCar.HumanDriver == transform)
        {
            CurrentCar.HumanDriver = null;
        }
    }
}
