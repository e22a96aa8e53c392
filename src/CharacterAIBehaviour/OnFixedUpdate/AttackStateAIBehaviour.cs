/*
 * Attack state of an AICharacter, run every physics step. Losing the target (gone, inactive or at
 * zero health) stops attacking and, one second later, returns to the previous state unarmed. With
 * a target, it measures distance, caches an aim point and re-picks a weapon every three seconds.
 * It then runs either the ranged branch, which shoots when close and facing and approaches at a
 * distance-based speed, or the melee branch, which closes in and strikes within reach. Time stamps
 * in fields carry the cooldowns from one step to the next.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class AttackStateAIBehaviour : AIBehaviour
    {
        private float meleeAttackDistance = 1.2f;
        private float rangeAttackDistance = 30f;
        private const float _aimAccurancy = 2f;
        Inventory _inventar;
        /// <summary>
        /// Earliest time of the next attack: set 0.5 s ahead after a ranged shot and 2 s ahead
        /// after a melee strike.
        /// </summary>
        private float _attackDelayTimeStamp;
        float _distanceToTarget;
        /// <summary>
        /// Negative while no exit countdown is running; otherwise the time at which the state is
        /// left.
        /// </summary>
        float _exitAttakeStateTimeStamp = -1f;
        float _recalcParamsTimeStamp;
        private Transform _targetForAttack;
        private CharLife _targetForAttackCharLife;
        /// <summary>
        /// Aim updates are accepted at most once per second, starting from this time.
        /// </summary>
        float _nextTimeAiming;

        public AttackStateAIBehaviour(AICharacter character) : base(character)
        {
            _inventar = _characterAI.transform.GetComponent<Inventory>();
        }

        /// <summary>
        /// True only when the cooldown has passed, stamina is above 0.1 and the target is not
        /// ragdolled.
        /// </summary>
        bool CanAttack
        {
            get { return Time.time >= _attackDelayTimeStamp && _characterController.staminaParam > 0.1f && !TargetPlayerIsRagDolled(); }
        }


        /// <summary>
        /// Keeps a held ranged weapon that still has ammo. Otherwise it takes the first owned
        /// weapon with bullets in the order fireBall1 to fireBall5, automatic, shotgun, pistol,
        /// rocketgun, or falls back to melee. The swap is made only when currentWeapon is set and
        /// has a different ID.
        /// </summary>
        void TakeBestRangedWeapon()
        {
            // У меня в руках себя лучшее оружие?
            if (_characterController.currentWeapon is RangedWeapon && _characterController.currentWeapon.WeaponAmmo > 0) return;


            Weapon.WeaponID bestWeapon = Weapon.WeaponID.noWeapon;

            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.fireBall1);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.fireBall2);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.fireBall3);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.fireBall4);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.fireBall5);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.automatic);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.shotgun);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.pistol);
            if (bestWeapon == Weapon.WeaponID.noWeapon) bestWeapon = CheckWeapon(Weapon.WeaponID.rocketgun);

            if (bestWeapon != Weapon.WeaponID.noWeapon)
            {
                if (_characterController.currentWeapon && _characterController.currentWeapon.weaponID != bestWeapon)
                    _characterController.TakeWeapon(bestWeapon);
            }
            else
            {
                TakeBestMeeleeWeapon();
            }
        }

        /// <summary>
        /// Returns the weapon when the inventory owns it and has bullets left for it; otherwise
        /// returns noWeapon, including when there is no Inventory.
        /// </summary>
        Weapon.WeaponID CheckWeapon(Weapon.WeaponID weapon)
        {
            // если есть оружие и для него есть патроны
            if (_inventar && _inventar.HasWeapon(weapon) && _inventar.BulletsCount(weapon) > 0)
            {
                return weapon;
            }

            return Weapon.WeaponID.noWeapon;
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so the preference order is baseBallMetalic,
        /// baseBallWood, baseBallRed, then knife. Owning none yields noWeapon, which puts the
        /// current weapon away.
        /// </summary>
        void TakeBestMeeleeWeapon()
        {
            Weapon.WeaponID bestMelWeapon = Weapon.WeaponID.noWeapon;

            if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.knife))
            {
                bestMelWeapon = Weapon.WeaponID.knife;
            }

            if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallRed))
            {
                bestMelWeapon = Weapon.WeaponID.baseBallRed;
            }

            if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallWood))
            {
                bestMelWeapon = Weapon.WeaponID.baseBallWood;
            }

            if (_inventar && _inventar.HasWeapon(Weapon.WeaponID.baseBallMetalic))
            {
                bestMelWeapon = Weapon.WeaponID.baseBallMetalic;
            }

            if (_characterController.currentWeapon && _characterController.currentWeapon.weaponID != bestMelWeapon)
                _characterController.TakeWeapon(bestMelWeapon);
        }

        public override void OnFixedUpdate()
        {
            // Если нет цели
            if (_characterAI.AttackTarget == null || !_characterAI.AttackTarget.gameObject.activeInHierarchy
                                                  || (_targetForAttackCharLife && _targetForAttackCharLife.CurrentHealth <= 0))
            {
                // The first step without a target starts a one-second countdown, stops attacking
                // and drops the cached aim point. Once the countdown expires, the previous state
                // returns with noWeapon; steps in between do nothing.
                if (_exitAttakeStateTimeStamp < 0)
                {
                    _exitAttakeStateTimeStamp = Time.time + 1f;

                    _targetForAttack = null;

                    _characterController.StopAttake();
                }
                else if (Time.time > _exitAttakeStateTimeStamp)
                {
                    _characterAI.ChangeState(_characterAI.PreviousState);
                    _characterController.TakeWeapon(Weapon.WeaponID.noWeapon);
                }
                return;
            }

            // A valid target cancels any running exit countdown.
            _exitAttakeStateTimeStamp = -1;

            _distanceToTarget = (_transform.position - _characterAI.AttackTarget.position).magnitude;
            // The aim point and CharLife are refreshed together, and only when the cached point is
            // missing or inactive.
            if (_targetForAttack == null || !_targetForAttack.gameObject.activeInHierarchy)
            {
                _targetForAttack = RecalcTargetForAttack(_characterAI.AttackTarget);
                _targetForAttackCharLife = _characterAI.AttackTarget.GetComponent<CharLife>();
            }

            // The weapon choice is redone at most every 3 seconds, starting on the first step.
            if (Time.time > _recalcParamsTimeStamp)
            {
                TakeBestRangedWeapon();
                _recalcParamsTimeStamp = Time.time + 3;
            }

            #region Ranged AI
            if (_characterController.currentWeapon is RangedWeapon)
            {
                if (_distanceToTarget < rangeAttackDistance)
                {
                    // atack
                    if (_transform.InverseTransformPoint(_characterAI.AttackTarget.position).normalized.z > 0.3f)
                    {
                        // fire!!!! 
                        if (CanAttack)
                        {
                            _characterController.Attake();
                            _attackDelayTimeStamp = Time.time + 0.5f;
                        }
                        else
                        {
                            _characterController.StopAttake();
                        }

                        // aiming
                        SetAimingTargetPos(_targetForAttack.position +
                                           Vector3.right*Random.Range(-_aimAccurancy, _aimAccurancy) +
                                           Vector3.forward*Random.Range(-_aimAccurancy, _aimAccurancy));
                    }
                    else
                    {
                        // не стрелять - цель сзади!
                        SetAimingTargetPos(_transform.position + _transform.forward * 3);
                        _characterController.StopAttake();

                    }

                    // Приблизиться к цели
                    _characterAI.FollowPoint = _characterAI.AttackTarget.position;
                    // замедлить при приближении
                    if (!_characterAI.SpeedUpdate())
                    {
                        _characterAI.CurrentSpeed = 0.2f;
                        float rad = rangeAttackDistance/100f;
                        if (_distanceToTarget < rad*15) _characterAI.CurrentSpeed = 0.2f;
                        if (_distanceToTarget > rad*75) _characterAI.CurrentSpeed = 1f;
                    }
                }
                else
                {
                    // прицелиться в лоб
                    SetAimingTargetPos(_transform.position + _transform.forward * 3);
                    _characterController.StopAttake();

                    // догнать цель.
                    _characterAI.FollowPoint = _characterAI.AttackTarget.position;
                    _characterAI.CurrentSpeed = _characterAI.runSpeed;
                }
            }
            #endregion
            #region Meelee AI

            else
            {
                // Двигатьтся к цели
                _characterAI.FollowPoint = _characterAI.AttackTarget.position;

                if (_distanceToTarget < meleeAttackDistance)
                {
                    // A Player target not yet registered as this character's active enemy is met
                    // standing still, with SwitchToFight set and Attake(0). Otherwise the
                    // character creeps at 0.2 and calls Attake(1) whenever CanAttack allows.
                    if (_characterAI.AttackTarget.CompareTag("Player") && !FightningController.Instance.IsActiveEnemy(_characterController))
                    {
                        _characterAI.CurrentSpeed = 0f;
                        _characterController.Attake(0);
                        _characterController.GetComponent<Animator>().SetBool("SwitchToFight", true);
                    }
                    else
                    {
                        _characterAI.CurrentSpeed = 0.2f;
                        if (CanAttack)
                        {
                            _characterController.Attake(1);
                            _attackDelayTimeStamp = Time.time + 2;
                        }
                        else
                        {
                            _characterController.Attake(0);
                        }
                    }
                }
                else
                {
                    // Out of reach: run to the target, call Attake(0) and clear SwitchToFight.
                    _characterAI.CurrentSpeed = _characterAI.runSpeed;
                    _characterController.Attake(0);
                    _characterController.GetComponent<Animator>().SetBool("SwitchToFight", false);
                }
            }
            #endregion
        }

        /// <summary>
        /// Calls within a second of the last accepted one are dropped, so the aim point holds for
        /// at least a second.
        /// </summary>
        private void SetAimingTargetPos(Vector3 position)
        {
            if (Time.time < _nextTimeAiming) return;
            _nextTimeAiming = Time.time + 1;

            _characterController.AimTargetPos = position;
        }

        /// <summary>
        /// False when there is no target or the target has no RagdollHelper.
        /// </summary>
        bool TargetPlayerIsRagDolled()
        {
            Transform player = _characterAI.AttackTarget;
            if (player != null)
            {
                if (!player.GetComponent<RagdollHelper>()) return false;
                return player.GetComponent<RagdollHelper>().ragdolled;
            }
            return false;
        }

        /// <summary>
        /// Aims at the spine bone of an Animator-driven target, otherwise at the target's own
        /// transform.
        /// </summary>
        Transform RecalcTargetForAttack(Transform target)
        {
            Animator anim = target.GetComponent<Animator>();
            if (anim) return anim.GetBoneTransform(HumanBodyBones.Spine);
            else return target;
        }
    }
}
