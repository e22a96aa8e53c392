/*
 * Parents the shield to the arm or back anchor, or to the root Animator's left-hand or spine bone
 * when the anchor is unset. ThrowShield starts the Fly coroutine. Fly unparents the shield and
 * moves it along the owner's facing until it has gone throwDistance, then moves it toward a point
 * one unit above the owner. On the way it damages each CharLife it overlaps, at most once per
 * throw. On arrival it goes back into the arm; if the owner is destroyed mid-flight, the shield
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A shield carried on the back or in the arm; thrown from the arm it flies ahead, hurts the characters it meets
// and comes back to the arm.
public class ShieldController : MonoBehaviour
{
    public enum ShieldPosition
    {
        inArm,
        onBack
    }

    public Transform armPlace;
    public Transform backPlace;
    public float damage = 30f;
    public float throwDistance = 15f;
    public float speed = 20f;

    [SerializeField]
    private ShieldPosition _position = ShieldPosition.onBack;

    public ShieldPosition ActualShieldPosition
    {
        get { return _position; }
    }

    // inArm true: from the back into the arm; false: onto the back.
    public void TakeShied(bool inArm)
    {
        _position = inArm ? ShieldPosition.inArm : ShieldPosition.onBack;
        Transform place = inArm ? armPlace : backPlace;
        if (place == null)
        {
            Animator animator = transform.root.GetComponent<Animator>();
            place = animator ? animator.GetBoneTransform(inArm ? HumanBodyBones.LeftHand : HumanBodyBones.Spine) : null;
        }
        if (place != null)
        {
            transform.SetParent(place, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }

    public void ThrowShield()
    {
        // In flight the shield has no parent, so this check also blocks a second throw until it is
        // back.
        if (_position == ShieldPosition.inArm && transform.parent != null)
        {
            StartCoroutine(Fly(transform.root));
        }
    }

    private IEnumerator Fly(Transform owner)
    {
        List<CharLife> hurt = new List<CharLife>();
        Vector3 direction = owner.forward;
        transform.SetParent(null);
        float travelled = 0f;
        bool back = false;
        while (owner != null)
        {
            Vector3 hand = owner.position + Vector3.up;
            if (back && (hand - transform.position).magnitude < 0.5f)
            {
                break;
            }
            float step = speed * Time.deltaTime;
            transform.position = back ? Vector3.MoveTowards(transform.position, hand, step) : transform.position + direction * step;
            travelled += step;
            // For example, at speed 20 and 60 fps each step is about 0.33, so with throwDistance
            // 15 the shield turns back after 45 frames (0.75 s).
            back = back || travelled >= throwDistance;
            foreach (Collider c in Physics.OverlapSphere(transform.position, 0.5f))
            {
                CharLife life = c.transform.root.GetComponent<CharLife>();
                if (life && c.transform.root != owner && !hurt.Contains(life))
                {
                    hurt.Add(life);
                    life.TakeDamage(damage, owner.gameObject, 1f);
                }
            }
            yield return null;
        }
        if (owner == null)
        {
            Destroy(gameObject);
            yield break;
        }
        // Parenting to the root first keeps the shield on the owner even when TakeShied finds
        // neither an arm anchor nor a hand bone.
        transform.SetParent(owner, false);
        TakeShied(true);
    }
}
