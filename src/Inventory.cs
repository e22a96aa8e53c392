using System;
using System.Collections.Generic;
using UnityEngine;

// The weapons a character owns and their bullets. Weapon prefabs are scene data (weapons); bare hands
// (noWeapon, unarmed, hand) are always owned, and made in code when the scene gives no prefab for them.
public class Inventory : MonoBehaviour
{
    public List<Weapon> weapons = new List<Weapon>();
    public List<Weapon.WeaponID> ownedWeapons = new List<Weapon.WeaponID>();
    public int[] bullets = new int[Enum.GetNames(typeof(Weapon.WeaponID)).Length];

    public bool HasWeapon(Weapon.WeaponID id)
    {
        return id <= Weapon.WeaponID.hand || ownedWeapons.Contains(id);
    }

    public void AddWeapon(Weapon.WeaponID id)
    {
        if (!HasWeapon(id))
        {
            ownedWeapons.Add(id);
        }
    }

    public int BulletsCount(Weapon.WeaponID id)
    {
        return bullets[(int)id];
    }

    public void AddBullets(Weapon.WeaponID id, int count)
    {
        bullets[(int)id] += count;
    }

    public int TakeBullets(Weapon.WeaponID id, int max)
    {
        int count = Mathf.Clamp(bullets[(int)id], 0, max);
        bullets[(int)id] -= count;
        return count;
    }

    // The prefab of an owned weapon, or null.
    public Weapon GiveWeapon(Weapon.WeaponID id)
    {
        if (!HasWeapon(id))
        {
            return null;
        }
        Weapon prefab = weapons.Find(w => w != null && w.weaponID == id);
        if (prefab == null && id <= Weapon.WeaponID.hand)
        {
            prefab = new GameObject(id.ToString()).AddComponent<MeeleeWeapon>();
            prefab.weaponID = id;
            prefab.transform.SetParent(transform, false);
            weapons.Add(prefab);
        }
        return prefab;
    }

    // The next owned weapon after current (the hand always among them), in WeaponID order, wrapping around.
    public Weapon NextWeapon(Weapon.WeaponID current)
    {
        int count = bullets.Length;
        for (int i = 1; i <= count; i++)
        {
            Weapon.WeaponID id = (Weapon.WeaponID)(((int)current + i) % count);
            if (id == Weapon.WeaponID.hand || ownedWeapons.Contains(id))
            {
                Weapon weapon = GiveWeapon(id);
                if (weapon != null)
                {
                    return weapon;
                }
            }
        }
        return null;
    }
}
