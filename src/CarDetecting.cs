/*
 * Each frame sets the PlayerState flags that enable the enter-car and pick-up buttons, based on
 * what is near the character. A character already in a car keeps the enter button on and pick-up
 * off. Otherwise it updates the pick-up flag, then turns enter on for a StayCar within 3.5 units,
 * or for an RCC car within 3.5 units that moves under 1 unit per second and has no CarRacing above
 * it; else enter is off. Awake caches the transform and Start caches the character that Update
 * relies on.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Quest.Racing;

public class CarDetecting : MonoBehaviour
{
    //transform gameObject
    Transform m_transform;
    GTAThirdPersonCharacter _character;


	// Use this for initialization
	void Start ()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
    }

    void Awake ()
    {
        m_transform = GetComponent<Transform> ();
    }

    void Update ()
    {
        if (_character.SitInCarController != null)
        {
            PlayerState.Instance.isCarEnterBtnActive = true;
            PlayerState.Instance.isPickUpObjectBtnActive = false;

            return;
        }

        FindPickableObject();

        Transform m_StayCar = StayCar.CompareDistanceToCar (m_transform.position, 3.5f);
        if (m_StayCar)
        {
            PlayerState.Instance.isCarEnterBtnActive = true;
            return;
        }

        Transform m_RCCCar = RCC_CarControllerV3.CompareDistanceToCar(m_transform.position, 3.5f);
        if (m_RCCCar)
        {
            if (m_RCCCar.GetComponentInParent<Rigidbody>().velocity.magnitude < 1
                && !m_RCCCar.GetComponentInParent<CarRacing>()) // Если неподвижно
            {
                PlayerState.Instance.isCarEnterBtnActive = true;
                return;
            }
        }

        PlayerState.Instance.isCarEnterBtnActive = false;
    }

    /// <summary>
    /// Searches only when the character can pick up objects; the button turns on for the nearest
    /// object within 3.5 units that moves slower than 1.
    /// </summary>
    void FindPickableObject()
    {
        // если в руках есть объект, то поиска не происходит
        if (_character != null && _character.CanPickUpObjects)
        {
            Transform o = PickableObject.CompareDistanceToPickableObjects(m_transform.position, 3.5f);
            if (o)
            {
                if (o.GetComponentInParent<Rigidbody>().velocity.magnitude < 1) // Если неподвижно
                {
                    PlayerState.Instance.isPickUpObjectBtnActive = true;
                    return;
                }
            }
        }

        PlayerState.Instance.isPickUpObjectBtnActive = false;
    }
}
