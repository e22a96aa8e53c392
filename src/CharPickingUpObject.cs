using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

// Lifts a PickableObject and holds it in the hand until it is thrown or dropped.
// gettingToObject: walks to it (moving the stick cancels); lifting: the character takes it (GetPicked);
// holding: it is in the hand; standing: released, the controller goes away.
public class CharPickingUpObject : MonoBehaviour
{
    public enum PickingState
    {
        standing,
        gettingToObject,
        lifting,
        holding
    }

    public float walkSpeed = 2f;
    public float reachDistance = 1f;
    public float liftingTime = 0.5f;
    public float throwSpeed = 10f;

    public PickingState PickingUpState { get; private set; }
    public PickableObject CurrentObject { get; set; }
    public Transform PickedObject { get; private set; }

    private GTAThirdPersonCharacter _character;
    private Rigidbody _body;
    private Collider[] _colliders;
    private float _timer;

    private void Awake()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
        PickingUpState = PickingState.gettingToObject;
    }

    private void Update()
    {
        if (PickingUpState == PickingState.gettingToObject)
        {
            Rigidbody body = CurrentObject ? CurrentObject.GetComponentInParent<Rigidbody>() : null;
            if (body == null || body.velocity.magnitude >= 1f)
            {
                PickingUpState = PickingState.standing;
                Destroy(this); // gone, or moving: nothing is picked up from a moving body
                return;
            }
            Vector3 target = body.transform.position;
            target.y = transform.position.y;
            if (_character)
            {
                _character.Move(Vector3.zero, false, false);
            }
            if (Vector3.Distance(transform.position, target) > reachDistance)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, walkSpeed * Time.deltaTime);
            }
            else
            {
                PickingUpState = PickingState.lifting;
                _timer = 0f;
                if (_character)
                {
                    _character.PickUpObject(CurrentObject.transform);
                }
            }
        }
        else if (PickingUpState == PickingState.lifting && PickedObject != null)
        {
            _timer += Time.deltaTime;
            if (_timer >= liftingTime)
            {
                PickingUpState = PickingState.holding;
            }
        }
    }

    // The character's hand takes the object: it goes with the hand, its physics off.
    public void GetPicked(Transform hand)
    {
        if (CurrentObject == null)
        {
            return;
        }
        _body = CurrentObject.GetComponentInParent<Rigidbody>();
        PickedObject = _body ? _body.transform : CurrentObject.transform;
        if (_body)
        {
            _body.velocity = Vector3.zero;
            _body.isKinematic = true;
        }
        _colliders = PickedObject.GetComponentsInChildren<Collider>();
        foreach (Collider c in _colliders)
        {
            c.enabled = false;
        }
        PickedObject.SetParent(hand ? hand : transform);
        PickedObject.localPosition = Vector3.zero;
    }

    // Throws the held object forward and a little up.
    public void ThrowObject()
    {
        Rigidbody body = _body;
        if (!Release())
        {
            return;
        }
        if (body)
        {
            body.velocity = (transform.forward + Vector3.up * 0.5f).normalized * throwSpeed;
        }
        Destroy(this);
    }

    // Lets the object fall where it is.
    public void GetDropped()
    {
        Release();
        Destroy(this);
    }

    private bool Release()
    {
        PickingUpState = PickingState.standing;
        if (PickedObject == null)
        {
            return false;
        }
        PickedObject.SetParent(null);
        if (_body)
        {
            _body.isKinematic = false;
        }
        foreach (Collider c in _colliders)
        {
            if (c)
            {
                c.enabled = true;
            }
        }
        PickedObject = null;
        _body = null;
        CurrentObject = null;
        return true;
    }

    private void OnDestroy()
    {
        Release();
    }
}
