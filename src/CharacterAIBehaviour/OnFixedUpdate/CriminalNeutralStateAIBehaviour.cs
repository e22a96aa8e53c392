/*
 * Neutral-state logic for a criminal character. While it has no chosen car, it walks the sidewalk
 * through a WalkingOnSideWalkAIBehaviour. Every 10 seconds it either picks an empty car within 30
 * m or attacks the nearest ordinary NPC within 30 m; it does the attack on the other half of the
 * chance, or when no car is found. Once a car is chosen, walking stops and the character runs to
 * the car and sits in it. The choice is dropped if a human driver takes the car first.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class CriminalNeutralStateAIBehaviour : AIBehaviour
    {
        /// <summary>
        /// Car picked by SearchEmptyCar; while it is set, the character heads for it instead of
        /// walking.
        /// </summary>
        Transform _carForSit;
        CarSeatsSystem _carForSitSeatSystem;

        AIBehaviour _aiForWalking;

        /// <summary>
        /// Time.time after which the next car-or-attack decision is made; the first decision comes
        /// 10 s after construction.
        /// </summary>
        float _searchTime;
        /// <summary>
        /// Search radius in metres, used for both empty cars and attack targets.
        /// </summary>
        const float _radius = 30;
        float _searchIntervalTime = 10;

        public CriminalNeutralStateAIBehaviour(AICharacter character) : base(character)
        {
            _searchTime = Time.time + _searchIntervalTime;
            _aiForWalking = new WalkingOnSideWalkAIBehaviour(_characterAI);
        }

        public override void OnFixedUpdate()
        {
            // Already seated in a car: this behaviour does nothing until the character leaves it.
            if (_characterController.SitInCarController != null)
            {
                return;
            }

            if (_carForSit)
            {
                if (_carForSitSeatSystem.HumanDriver)
                {
                    _carForSit = null;
                    return;
                }

                // Runs toward the car until within 8 m, then asks the controller to sit in it.
                if (Vector3.Distance(_carForSit.position, _transform.position) > 8)
                {
                    _characterAI.FollowPoint = _carForSit.position;
                    _characterAI.CurrentSpeed = _characterAI.runSpeed;
                }
                else
                {
                    _characterController.SitInCar(_carForSit, false);
                }
            }
            else
            {
                _aiForWalking.OnFixedUpdate();
                if (Time.time > _searchTime)
                {
                    _searchTime = Time.time + _searchIntervalTime;
                    // Equal chance of looking for a car or for a victim; a failed car search falls
                    // through to the attack search.
                    if(UnityEngine.Random.value > 0.5f)
                    {
                        _carForSit = SearchEmptyCar();
                        if (_carForSit)
                        {
                            _carForSitSeatSystem = _carForSit.GetComponentInChildren<CarSeatsSystem>();
                        } else
                        {
                            SearchTargetForAttack();
                        }
                    } else
                    {
                        SearchTargetForAttack();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the closest StandartNPC within the radius. Characters sitting in a car count
        /// only if this character holds a ranged weapon with ammunition. A found target is attacked
        /// and gets a red map marker, which is added only once.
        /// </summary>
        void SearchTargetForAttack()
        {
            Transform target = null;
            bool hasRangedWeapon = HasRangedWeapon();
            foreach (GTAThirdPersonCharacter i in GameObject.FindObjectsOfType<GTAThirdPersonCharacter>())
            {
                float dist = Vector3.Distance(_transform.position, i.transform.position);
                if (dist <= _radius && i.characterFraction == CharacterFraction.StandartNPC &&
                    (i.SitInCarController == null || hasRangedWeapon))
                {
                    if (target == null)
                    {
                        target = i.transform;
                    }
                    else if (dist < Vector3.Distance(_transform.position, target.position))
                    {
                        target = i.transform;
                    }
                }
            }
            if (target)
            {
                _characterAI.Attack(target);

                if (_transform.GetComponent<IndicateObjOnMap>() == null)
                {
                    IndicateObjOnMap mapIndicator = _transform.gameObject.AddComponent<IndicateObjOnMap>();
                    mapIndicator.Color = Color.red;
                    mapIndicator.Scale = Vector3.one * 0.3f;
                }
            }
        }

        /// <summary>
        /// Returns true if any of automatic, shotgun, pistol or rocketgun is owned with bullets,
        /// checking them in that order.
        /// </summary>
        bool HasRangedWeapon()
        {
            Inventory _inventar = _transform.GetComponent<Inventory>();
            Weapon.WeaponID weapon = Weapon.WeaponID.noWeapon;

            if (weapon == Weapon.WeaponID.noWeapon)
                weapon = CheckWeapon(Weapon.WeaponID.automatic, _inventar);
            if (weapon == Weapon.WeaponID.noWeapon)
                weapon = CheckWeapon(Weapon.WeaponID.shotgun, _inventar);
            if (weapon == Weapon.WeaponID.noWeapon)
                weapon = CheckWeapon(Weapon.WeaponID.pistol, _inventar);
            if (weapon == Weapon.WeaponID.noWeapon)
                weapon = CheckWeapon(Weapon.WeaponID.rocketgun, _inventar);

            if (weapon != Weapon.WeaponID.noWeapon)
            {
                return true;
            }
            return false;
        }

        Weapon.WeaponID CheckWeapon(Weapon.WeaponID weapon, Inventory _inventar)
        {
            if (_inventar.HasWeapon(weapon) && _inventar.BulletsCount(weapon) > 0)
            {
                return weapon;
            }
            return Weapon.WeaponID.noWeapon;
        }

        /// <summary>
        /// Returns the root of the first seat system found with no human driver inside the radius,
        /// not necessarily the nearest one; returns null if there is none.
        /// </summary>
        Transform SearchEmptyCar()
        {
            foreach (CarSeatsSystem i in GameObject.FindObjectsOfType<CarSeatsSystem>())
            {
                if (i.HumanDriver != null)
                {
                    continue;
                }

                if (Vector3.Distance(_transform.position, i.transform.position) < _radius)
                {
                    return i.transform.root;
                }
            }

            return null;
        }
    }

}
