using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

// A character's health. While enabled it is listed in charlifes (and its transform in charls); every damage with a
// source and the death are reported through NPCEventMaster. A shield held in the arm lets only damageThroughShield
// of a hit pass. A car that runs into the character hurts it, the car being the source.
public class CharLife : MonoBehaviour
{
    public static List<CharLife> charlifes = new List<CharLife>();
    public static List<Transform> charls = new List<Transform>();

    public float maxHealth = 100f;
    public float currentHealth = 100f;
    public float carHitSpeed = 3f;
    public float carHitDamage = 5f;

    public float CurrentHealth
    {
        get { return currentHealth; }
    }

    private void OnEnable()
    {
        // Unity treats destroyed objects as null, so entries left by destroyed characters are
        // dropped before this one is added.
        charlifes.RemoveAll(c => c == null);
        charls.RemoveAll(t => t == null);
        charlifes.Add(this);
        charls.Add(transform);
    }

    private void OnDisable()
    {
        // Death does not disable this component, so dead characters stay listed; readers check
        // CurrentHealth.
        charlifes.Remove(this);
        charls.Remove(transform);
    }

    public void RestoreHealth()
    {
        currentHealth = maxHealth;
    }

    public void TakeDamage(float damage)
    {
        TakeDamage(damage, null, 1f);
    }

    public void TakeDamage(float damage, GameObject source, float damageThroughShield)
    {
        // Once at zero no more damage is taken or reported, so Die runs only once.
        if (currentHealth <= 0f)
        {
            return;
        }
        ShieldController shield = GetComponentInChildren<ShieldController>();
        if (shield && shield.ActualShieldPosition == ShieldController.ShieldPosition.inArm)
        {
            // Only a shield in the arm counts; with damageThroughShield 0.25 a hit of 40 takes 10.
            damage *= damageThroughShield;
        }
        currentHealth = Mathf.Max(0f, currentHealth - damage);

        NPCEventMaster events = NPCEventMaster.Instance;
        // Hits with no source, as from TakeDamage(damage), are not reported; a killing hit reports
        // the damage before the death.
        if (source != null && events.OnNPCDamaged != null)
        {
            events.OnNPCDamaged(this, source);
        }
        if (currentHealth <= 0f)
        {
            Die(events);
        }
    }

    // The dead fall as ragdolls, their AI stops and auto-aim leaves them.
    private void Die(NPCEventMaster events)
    {
        if (events.OnNPCDied != null)
        {
            events.OnNPCDied(this);
        }
        AICharacter ai = GetComponent<AICharacter>();
        if (ai)
        {
            ai.Stop();
            ai.enabled = false;
        }
        GTAThirdPersonCharacter tpc = GetComponent<GTAThirdPersonCharacter>();
        if (tpc)
        {
            tpc.Move(Vector3.zero, false, false);
        }
        RagdollHelper ragdoll = GetComponent<RagdollHelper>();
        if (ragdoll)
        {
            ragdoll.ragdolled = true;
        }
        TargetableObject target = GetComponent<TargetableObject>();
        if (target)
        {
            target.enabled = false;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        CarLife car = collision.transform.root.GetComponent<CarLife>();
        float speed = collision.rigidbody ? collision.rigidbody.velocity.magnitude : 0f;
        if (car && speed > carHitSpeed)
        {
            // Speed is the other body's; at the defaults a car at 10 m/s deals 50, and at 3 m/s or
            // less nothing.
            TakeDamage(speed * carHitDamage, car.gameObject, 1f);
        }
    }
}
