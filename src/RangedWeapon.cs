using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

// A gun (or a spell): while the attack is held it fires every fireInterval, one ammo a shot; a bullet is a raycast
// from fireSpot towards the holder's aim point that hurts the first CharLife or CarLife it meets. Without a fireSpot
// (MagicAttack casts from the hands) a shot only spends its ammo.
public class RangedWeapon : Weapon
{
    public Transform fireSpot;
    public float damage = 10f;
    public float range = 100f;
    public float fireInterval = 0.3f;

    private bool _attacking;
    private float _strength = 1f;
    private float _cooldown;

    public Vector3 InverseTransformPointByFireSpot(Vector3 point)
    {
        return (fireSpot ? fireSpot : transform).InverseTransformPoint(point);
    }

    public override void StartAttack(float strength)
    {
        _attacking = true;
        _strength = strength;
        if (_cooldown <= 0f)
        {
            Fire();
        }
    }

    public override void StopAttack()
    {
        _attacking = false;
    }

    public override void ManualUpdate(float deltaTime)
    {
        _cooldown -= deltaTime;
        if (_attacking && _cooldown <= 0f)
        {
            Fire();
        }
    }

    private void Fire()
    {
        if (reloading)
        {
            return;
        }
        if (WeaponAmmo <= 0)
        {
            Reload();
            return;
        }
        WeaponAmmo--;
        _cooldown = fireInterval;
        ConsumeStamina();
        if (fireSpot)
        {
            Shoot();
        }
        if (WeaponAmmo <= 0)
        {
            Reload();
        }
    }

    private void Shoot()
    {
        Transform owner = transform.root;
        Vector3 direction = fireSpot.forward;
        GTAThirdPersonCharacter holder = GetComponentInParent<GTAThirdPersonCharacter>();
        if (holder && holder.AimTargetPos != Vector3.zero)
        {
            direction = holder.AimTargetPos - fireSpot.position;
        }

        Transform hit = null;
        float nearest = float.MaxValue;
        foreach (RaycastHit h in Physics.RaycastAll(fireSpot.position, direction, range))
        {
            if (h.transform.root != owner && h.distance < nearest)
            {
                nearest = h.distance;
                hit = h.transform.root;
            }
        }
        if (hit == null)
        {
            return;
        }

        CharLife life = hit.GetComponent<CharLife>();
        CarLife car = hit.GetComponent<CarLife>();
        if (life)
        {
            life.TakeDamage(damage * _strength, owner.gameObject, 1f);
        }
        else if (car)
        {
            car.TakeDamage(damage * _strength);
        }
    }
}
