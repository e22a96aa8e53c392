using System;
using UnityEngine;

// A weapon object held in the hand; Inventory hands out prefabs of it and GTAThirdPersonCharacter instantiates them.
public class Weapon : MonoBehaviour
{
    public enum WeaponID
    {
        noWeapon,
        unarmed,
        hand,
        knife,
        baseBallRed,
        baseBallWood,
        baseBallMetalic,
        molotov,
        pistol,
        shotgun,
        automatic,
        rocketgun,
        fireBall1,
        fireBall2,
        fireBall3,
        fireBall4,
        fireBall5
    }

    public WeaponID weaponID;
    public int WeaponAmmo;
    public int maxWeaponAmmo;
    public bool reloading;
    public float reloadingTime = 1f;
    public float staminaConsuming;

    public event Action OnReloading;
    public event Action OnStaminaConsuming;

    public virtual void ManualUpdate(float deltaTime)
    {
    }

    public virtual void StartAttack(float strength)
    {
    }

    public virtual void StopAttack()
    {
    }

    // Asks the holder to reload once (the holder sets reloading back when done).
    protected void Reload()
    {
        if (!reloading && OnReloading != null)
        {
            reloading = true;
            OnReloading();
        }
    }

    protected void ConsumeStamina()
    {
        if (OnStaminaConsuming != null)
        {
            OnStaminaConsuming();
        }
    }
}
