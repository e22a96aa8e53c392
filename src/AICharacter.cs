/*
 * Drives one NPC as a state machine. ChangeState maps each AICharacterState to a new behaviour
 * object, whose OnFixedUpdate runs every physics step; MoveToPoint then steers the character
 * toward FollowPoint at CurrentSpeed. A NavMeshAgent only plans the path, and the character moves
 * itself through GTAThirdPersonCharacter.Move. Damage events and car enter/exit events from the
 * global event masters trigger Attack, Escape or GetOutFromCar, depending on faction relations
 * from FractionMap. A 0.1 s timer runs ActionsUpdate for close-range kicks and dodges, and
 * SpeedUpdate lets callers pick an attack speed.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// То, как конкретный NPC себя ведет
/// </summary>
public class AICharacter : MonoBehaviour 
{
    private AICharacterState currentState;
    /// <summary>
    /// ChangeState updates this only when the state really changes, so re-entering the same state
    /// keeps the older value.
    /// </summary>
    private AICharacterState previousState;
    /// <summary>
    /// Applied twice: in Awake before InitComponents, and again in Start once the components are
    /// cached.
    /// </summary>
    [SerializeField]
    private AICharacterState startingState = AICharacterState.Neutral;
    public AICharacterState PreviousState
    {
        get { return previousState; }
    }
    private GTAThirdPersonCharacter tpc;

    public GTAThirdPersonCharacter TPC
    {
        get { return tpc; }
    }

    private CharLife charLife;
    private RagdollHelper ragdoll;

    /// <summary>
    /// Speed multiplier passed to tpc.Move every physics step. Behaviours, SpeedUpdate and the
    /// waypoint state overwrite it.
    /// </summary>
    [Header("Base Parameters")]
    private float _currentSpeed = 0.5f;

    public float runSpeed = 0.95f;

    public float walkSpeed = 0.5f;

    public float visionRadius = 20.0f;
    public float escapeDistance = 30.0f;

    public float CurrentSpeed
    {
        get
        {
            return _currentSpeed;
        }
        set
        {
            _currentSpeed = value;
        }
    }

    /// <summary>
    /// Holds the threat in both the Attack and the Escape states; ChangeState clears it for every
    /// other state.
    /// </summary>
    private Transform attackTarget;
    private Transform _followTarget;
    /// <summary>
    /// Vector3.zero means "no point": MoveToPoint then stands the character still instead of
    /// pathing. That is why Walk, Follow(Transform), Patrol and Escape reset it.
    /// </summary>
    private Vector3 _followPoint;
    private Transform tform;
    private Transform[] patrolPoints;

    public Transform FollowTarget
    {
        get
        {
            return _followTarget;
        }
    }

    public Vector3 FollowPoint
    {
        get
        {
            return _followPoint;
        }
        set
        {
            _followPoint = value;
        }
    }

    /// <summary>
    /// Squared distance to the current escape waypoint. It is compared with 1.5, which is a radius
    /// of about 1.22 units.
    /// </summary>
    private float sqrLenDistanceToTarget;

    public AICharacterState CurrentState
    {
        get
        {
            return currentState;
        }
    }

    public Transform AttackTarget
    {
        get
        {
            return attackTarget;
        }
    }

    /// <summary>
    /// Replaced on every ChangeState call, including a call for the state already active, so any
    /// state held by the behaviour object starts fresh.
    /// </summary>
    private CharacterAIBehaviour.OnFixedUpdate.AIBehaviour _currentAIBehaviour;

    private NavMeshAgent _navMeshAgent;

    private Transform _player;
    /// <summary>
    /// Found once under the scene object named pointsEscape. GetComponentsInChildren also returns
    /// that object's own Transform, so element 0 is the container itself. index picks the current
    /// waypoint and wraps back to 0 after the last one.
    /// </summary>
    private Transform[] pointsEscape;
    private int index;

    /// <summary>
    /// Fetches tpc lazily. ChangeState reads this property, so ChangeState works in Awake even
    /// before InitComponents has assigned tpc.
    /// </summary>
    private bool RangedWeapon
    {
        get
        {
            if (!tpc)
            {
                tpc = GetComponent<GTAThirdPersonCharacter>();
            }

            // False when there is no character or no weapon in hand; otherwise true only if the
            // held weapon is a RangedWeapon.
            if (!tpc || (tpc && !tpc.currentWeapon))
            {
                return false;
            }

            return tpc.currentWeapon as RangedWeapon != null;
        }
    }

    private void Awake()
    {
        ChangeState(startingState);
        InitComponents();
        // InvokeRepeating finds the method by its name string, so renaming ActionsUpdate silently
        // stops the close-range combat loop. The first call is immediate, then it repeats every
        // 0.1 s.
        InvokeRepeating("ActionsUpdate", 0, 0.1f);
    }

    private void Start()
    {
        SubscribeOnEvents();
        // Rebuilds the starting behaviour now that the NavMeshAgent and the other components
        // exist.
        ChangeState(startingState);
    }

    private void OnDestroy()
    {
        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Order per step: sync the car state, stop if out of stamina, advance escape waypoints, run
    /// the behaviour, then move. The behaviour runs before MoveToPoint so that the FollowPoint and
    /// CurrentSpeed it sets are used in the same step.
    /// </summary>
    private void FixedUpdate()
    {
        if (!tpc)
        {
            return;
        }

        // Sitting in a vehicle forces DrivingCar. Losing SitInCarController drops back to Neutral,
        // which also clears attackTarget.
        if (CurrentState != AICharacterState.DrivingCar)
        {
            if (tpc.SitInCarController && tpc.SitInCarController.Vehicle)
            {
                ChangeState(AICharacterState.DrivingCar);
            }
        }
        else
        {
            if (tpc.SitInCarController == null)
            {
                ChangeState(AICharacterState.Neutral);
            }
        }

        // With stamina below 0.1, the character halts and Attake(0) is called. The behaviour and
        // the movement are skipped for this step.
        if (tpc.staminaParam < 0.1f)
        {
            tpc.Move(Vector3.zero, false, false);
            tpc.Attake(0);
            return;
        }

        // The waypoint logic lives inside ChangeState's switch, so re-entering this state every
        // step is what checks distances and advances index.
        if (CurrentState == AICharacterState.RunnigMansWayPoints)
        {
            ChangeState(AICharacterState.RunnigMansWayPoints);
        }

        _currentAIBehaviour.OnFixedUpdate();

        MoveToPoint(FollowPoint, CurrentSpeed);
    }

    private void InitComponents()
    {
        // The agent is added at runtime with updatePosition and updateRotation off. It only plans,
        // and never moves the transform itself. Speed 1 keeps desiredVelocity at most one unit
        // long.
        _navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
        _navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        _navMeshAgent.updatePosition = false;
        _navMeshAgent.updateRotation = false;
        _navMeshAgent.speed = 1f;

        tpc = GetComponent<GTAThirdPersonCharacter>();
        charLife = GetComponent<CharLife>();
        tform = transform;
        ragdoll = GetComponent<RagdollHelper>();
    }

    /// <summary>
    /// Рассчитываем путь к цели, чтобы N-пц не застревали в тупиках, и обходили скалы сторонкой
    /// </summary>
    private Vector3 CalculatePath(Vector3 targetPoint)
    {
        // Returns a point one desiredVelocity step ahead of the NPC. Example: at the origin with
        // desiredVelocity (0.6, 0, 0.8), it returns (0.6, 0, 0.8).
        if (_navMeshAgent.isOnNavMesh && _navMeshAgent.SetDestination(targetPoint))
        {
            return tform.position + _navMeshAgent.desiredVelocity;
        }
        else
        {
            // Off the navmesh, or when no destination can be set, the NPC heads straight for the
            // target.
            return targetPoint;
        }
    }

    private void MoveToPoint(Vector3 point, float speed)
    {
        // Movement is skipped entirely while seated in a car.
        if (tpc && tpc.SitInCarController)
        {
            return;
        }

        // A zero point is the "no target" marker, so the character is stopped rather than sent
        // toward the world origin.
        if (point == Vector3.zero && tpc)
        {
            tpc.Move(Vector3.zero, false, false);
            return;
        }

        if (tform == null)
        {
            return;
        }

        //Обновляем позицию навмеша точкой NPC, чтобы тот рассчитывал путь корректно
        _navMeshAgent.nextPosition = tform.position;
        // The path point replaces the raw target, so only the direction to the next corner matters
        // from here on.
        point = CalculatePath(point);

        Vector3 deltaPos = point - tform.position;

        if (tpc)
        {
            // Standing is forced on every step before moving.
            if (!tpc.GetIsStandable())
            {
                tpc.SetIsStandable(true);
            }

            if (tpc.SitInCarController)
            {
                return;
            }

            // The normalized direction scaled by speed gives a move vector whose length equals the
            // speed. Example: walkSpeed 0.5 gives a vector of length 0.5. A zero deltaPos
            // normalizes to zero, so the character stands still.
            tpc.Move(deltaPos.normalized * speed, false, false);
        }
    }

    /// <summary>
    /// Must be matched by UnsubscribeFromEvents in OnDestroy. Otherwise the singletons keep calling
    /// a destroyed component.
    /// </summary>
    private void SubscribeOnEvents()
    {
        NPCEventMaster.Instance.OnNPCDamaged += OnNPCDamaged;
        NPCEventMaster.Instance.OnNPCDied += OnNPCDied;
        TrafficEventMaster.Instance.OnGetInTheCar += OnGetInTheCar;
        TrafficEventMaster.Instance.OnGetOutTheCar += OnGetOutTheCar;
    }

    private void UnsubscribeFromEvents()
    {
        if (NPCEventMaster.Instance != null)
        {
            NPCEventMaster.Instance.OnNPCDamaged -= OnNPCDamaged;
            NPCEventMaster.Instance.OnNPCDied -= OnNPCDied;
        }

        if (TrafficEventMaster.Instance != null)
        {
            TrafficEventMaster.Instance.OnGetInTheCar -= OnGetInTheCar;
            TrafficEventMaster.Instance.OnGetOutTheCar -= OnGetOutTheCar;
        }
    }

    private void OnNPCDied(CharLife charLife)
    {

    }

    /// <summary>
    /// Every AICharacter receives every NPC damage event. The reaction depends on who was hit
    /// (charLife, which shadows the field), who hit them (sourceTPC), and this NPC's faction
    /// relations. GetRelation(tpc.characterFraction, x) gives this NPC's attitude toward faction x.
    /// </summary>
    private void OnNPCDamaged(CharLife charLife, GameObject source)
    {
        GTAThirdPersonCharacter sourceTPC = source.GetComponentInParent<GTAThirdPersonCharacter>();

        if (sourceTPC)
        {
            if (sourceTPC == tpc)
            {
                return;
            }

            // This NPC was the victim. Same-faction hits are ignored. Negative fear of the
            // attacker's faction means flee; zero or positive fear means fight back. Example: fear
            // -1 flees, fear 0 attacks.
            if (charLife == this.charLife)
            {
                CharacterRelation r2fRelation = FractionMap.Instance.GetRelation(tpc.characterFraction, sourceTPC.characterFraction);

                if (tpc.characterFraction == sourceTPC.characterFraction)
                {
                    return;
                }

                if (r2fRelation.fear < 0)
                {
                    Escape(sourceTPC.transform);
                }
                else
                {
                    Attack(sourceTPC.transform);
                }
            }
            else
            {
                // This NPC is a bystander. r2f is its attitude toward the attacker's faction, and
                // r2g is its attitude toward the victim's faction.
                CharacterRelation r2fRelation = FractionMap.Instance.GetRelation(tpc.characterFraction, sourceTPC.characterFraction);
                CharacterRelation r2gRelation = FractionMap.Instance.GetRelation(tpc.characterFraction, charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction);

                if (tpc.characterFraction == sourceTPC.characterFraction)
                {
                    if (tpc.characterFraction == charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction)
                    {
                        return;
                    }
                    else
                    {
                        // The attacker is a faction mate. This NPC joins in against the victim
                        // only if it both fears the victim's faction and respects its own.
                        if (r2gRelation.fear > 0 && r2fRelation.respect > 0)
                        {
                            Attack(charLife.transform);
                        }
                    }
                }
                else if (tpc.characterFraction == charLife.GetComponent<GTAThirdPersonCharacter>().characterFraction)
                {
                    // The victim is a faction mate. This NPC attacks the attacker if it fears that
                    // faction positively, and otherwise flees from them.
                    if (r2fRelation.fear > 0)
                    {
                        Attack(sourceTPC.transform);
                    }
                    else
                    {
                        Escape(sourceTPC.transform);
                    }
                }
                else
                {
                    // Neither side is a faction mate, so this NPC sides with the faction it
                    // respects more. Example: respect for the attacker 1, respect for the victim
                    // 3, fear of the attacker 2, so it attacks the attacker. Equal respect
                    // triggers nothing.
                    if (r2fRelation.respect < r2gRelation.respect && r2gRelation.respect > 0 && r2fRelation.fear > 0)
                    {
                        Attack(sourceTPC.transform);
                    }
                    else if (r2fRelation.respect > r2gRelation.respect && r2fRelation.respect > 0 && r2gRelation.fear > 0)
                    {
                        Attack(charLife.transform);
                    }
                }
            }
        }
        else
        {
            //Можно файтиться, гнаться за машиной
            if (CurrentState != AICharacterState.Neutral)
            {
                return;
            }

            // Only a Neutral NPC reacts to a non-character source. The source must belong to a car
            // with a human driver.
            CarLife carLife = source.GetComponentInParent<CarLife>();
            if (carLife)
            {
                var adapter = carLife.transform.GetComponent<GTAVehicleAdapter>();
                var humanDriverExist = carLife.transform.GetComponentInChildren<CarSeatsSystem>().HumanDriver;

                if (!humanDriverExist)
                {
                    return;
                }

                // With a gun, the NPC shoots at the car. Otherwise it goes to the car to pull the
                // driver out.
                if (RangedWeapon)
                {
                    Attack(carLife.transform);
                }
                else
                {
                    GetOutFromCar(adapter);
                }
            }
        }
    }

    /// <summary>
    /// If the current attack target climbs into a car, the NPC switches to pulling them out of it.
    /// </summary>
    private void OnGetInTheCar(CharLife charLife, CarLife carLife)
    {
        if (currentState == AICharacterState.Attack && attackTarget && charLife == attackTarget.GetComponent<CharLife>())
        {
            GetOutFromCar(carLife.GetComponent<GTAVehicleAdapter>());
        }
    }

    /// <summary>
    /// Completes the GetOutFromCar chase. When someone leaves the car stored in _followTarget, the
    /// NPC attacks whoever got out.
    /// </summary>
    private void OnGetOutTheCar(CharLife charLife, CarLife carLife)
    {
        if (currentState == AICharacterState.GetOutFromCar && _followTarget && carLife == _followTarget.GetComponent<CarLife>())
        {
            Attack(charLife.transform);
        }
    }

    public void Stop()
    {
        ChangeState(AICharacterState.None);
    }

    public void Walk()
    {
        _followPoint = Vector3.zero;
        ChangeState(AICharacterState.Neutral);
    }

    /// <summary>
    /// Self-targeting is ignored. attackTarget is set before ChangeState because ChangeState keeps
    /// it only for Attack and Escape.
    /// </summary>
    public void Attack(Transform target)
    {
        if (target == transform)
        {
            return;
        }

        // A player-controlled target also gets this NPC registered in its FightningController.
        // That component is expected on the same object.
        if (target.GetComponent<GTAThirdPersonUserControl>())
        {
            target.GetComponent<FightningController>().AddEnemy(tpc);
        }

        attackTarget = target;
        ChangeState(AICharacterState.Attack);
    }

    public void Follow(Transform target)
    {
        _followPoint = Vector3.zero;
        _followTarget = target;
        ChangeState(AICharacterState.Follow);
    }

    public void Follow(Vector3 point)
    {
        _followTarget = null;
        _followPoint = point;
        ChangeState(AICharacterState.Follow);
    }

    public void Patrol(Transform[] points)
    {
        _followPoint = Vector3.zero;
        patrolPoints = points;
        ChangeState(AICharacterState.Patrol);
    }

    /// <summary>
    /// The vehicle's transform is stored as _followTarget, and OnGetOutTheCar later matches it
    /// through its CarLife.
    /// </summary>
    public void GetOutFromCar(GTAVehicleAdapter target)
    {
        _followTarget = target.transform;
        ChangeState(AICharacterState.GetOutFromCar);
    }

    /// <summary>
    /// The threat goes into attackTarget, which ChangeState keeps for the Escape state.
    /// </summary>
    public void Escape(Transform target)
    {
        _followPoint = Vector3.zero;
        attackTarget = target;
        ChangeState(AICharacterState.Escape);
    }

    /// <summary>
    /// Always builds a new behaviour, even when state equals the current one. This matters because
    /// FixedUpdate relies on re-entering the waypoint state.
    /// </summary>
    public void ChangeState(AICharacterState state)
    {
        if (currentState != state)
        {
            previousState = currentState;
        }

        // Leaving combat drops the target and stops any ongoing ranged attack.
        if (state != AICharacterState.Attack && state != AICharacterState.Escape)
        {
            attackTarget = null;

            if (RangedWeapon)
            {
                tpc.StopAttake();
            }
        }

        currentState = state;

        switch (currentState)
        {
            case (AICharacterState.None):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.NothingBehaviour(this);
                    break;
                }
            case (AICharacterState.Neutral):
                {
                    // Neutral NPCs of the Enemy faction get the criminal behaviour. All other
                    // factions walk the sidewalks.
                    if (tpc.characterFraction == CharacterFraction.Enemy)
                        _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.CriminalNeutralStateAIBehaviour(this);
                    else
                        _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.WalkingOnSideWalkAIBehaviour(this);
                    break;
                }

            case (AICharacterState.Patrol):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.NothingBehaviour(this);
                    break;
                }

            case (AICharacterState.Follow):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.FollowTargetAIBehaviour(
                        this);
                    break;
                }

            case (AICharacterState.Attack):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.AttackStateAIBehaviour(
                        this);
                    break;
                }

            case (AICharacterState.GetOutFromCar):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.GetOutFromCarAIBehaviour(this);
                    break;
                }
            case (AICharacterState.Escape):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.EscapeAIBehaviour(this);
                    break;
                }
            case (AICharacterState.DrivingCar):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.DrivingByRoadsAIBehaviour(this);
                    break;
                }
            // Runs on every FixedUpdate while in this state, with no behaviour of its own. It
            // picks the waypoint, sets the running speed, and may switch to Attack.
            case (AICharacterState.RunnigMansWayPoints):
                {
                    _currentAIBehaviour = new CharacterAIBehaviour.OnFixedUpdate.NothingBehaviour(this);
                    // Setup happens only on the first entry: find the waypoints, aim at the one at
                    // index, and run.
                    if (pointsEscape == null)
                    {
                        pointsEscape = GameObject.Find("pointsEscape").transform.GetComponentsInChildren<Transform>();
                        FollowPoint = pointsEscape[index].position;
                        CurrentSpeed = runSpeed;
                    }
                    if (transform == null)
                    {
                        GTAQuestSystem.inst.QuestCompletedInter(false, true);
                    }
                    
                    sqrLenDistanceToTarget = (transform.position - pointsEscape[index].position).sqrMagnitude;

                    if (_player == null && GameObject.FindGameObjectWithTag("Player") != null)
                    {
                        _player = GameObject.FindGameObjectWithTag("Player").transform;
                    }

                    // Within a squared distance of 1.5 of the player, Attack(player) calls
                    // ChangeState recursively. That leaves the NPC in Attack, and the break then
                    // skips the waypoint update.
                    if (_player != null && (transform.position - _player.position).sqrMagnitude < 1.5f)
                    {
                        Attack(_player);
                        break;
                    }
                    // Reaching the waypoint advances index with wrap-around. Example: 4 transforms
                    // (the container plus 3 points) and index 3 reached gives 4, which is more
                    // than 3, so index wraps to 0.
                    if (sqrLenDistanceToTarget < 1.5f)
                    {
                        index++;
                        if (index > pointsEscape.Length - 1)
                            index = 0;
                    }

                    FollowPoint = pointsEscape[index].position;
                    
                    CurrentSpeed = runSpeed;
                    break;
                }
        }
    }

    /// <summary>
    /// Timer-driven close-range combat. It acts only in Attack, on a target that is not ragdolled
    /// and is closer than 0.9 units, and only while the held weapon is none of the excluded ones:
    /// unarmed, the bats, knife or molotov.
    /// </summary>
    private void ActionsUpdate()
    {
        switch(currentState)
        {
            case (AICharacterState.Attack):
                {
                    if (attackTarget == null)
                    {
                        return;
                    }

                    RagdollHelper rh = attackTarget.GetComponent<RagdollHelper>();

                    if (tpc && attackTarget && rh && !rh.ragdolled && tpc.currentWeapon.weaponID != Weapon.WeaponID.unarmed
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallMetalic && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallRed
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallWood && tpc.currentWeapon.weaponID != Weapon.WeaponID.knife
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.molotov && Vector3.Distance(attackTarget.position, transform.position) < 0.9f)
                    {
                        Vector3 lookDirection = (attackTarget.position - transform.position).normalized;
                        float delt = Vector3.Dot(lookDirection, transform.forward);
                        // The NPC kicks when it faces the target within about 36.9 degrees (dot
                        // above 0.8). Otherwise it repositions.
                        if (delt > 0.8f && delt < 1f)
                        {
                            // Range(1, 100) yields 1 to 99. Values above 50 (49 of 99) pick the
                            // left leg; the remaining 50 of 99 pick the right.
                            int rand = UnityEngine.Random.Range(1, 100);
                            if (rand > 50)
                                tpc.KickingLeftLeg();
                            else
                                tpc.KickingRightLeg();
                        }
                        else
                        {
                            // Dodge weights: backward 50%, step left 25%, step right 25%.
                            float valuetemp = UnityEngine.Random.value;
                            if (valuetemp < 0.5f)
                                tpc.Backward();
                            else if (valuetemp < 0.75f)
                                tpc.StepLeft();
                            else
                                tpc.StepRight();
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Returns true only when it has set CurrentSpeed. It does this only in Attack, under the same
    /// target and weapon conditions as ActionsUpdate, but with no distance limit.
    /// </summary>
    public bool SpeedUpdate()
    {
        bool speedSet = false;
        switch (currentState)
        {
            case (AICharacterState.Attack):
                {
                    RagdollHelper rh = attackTarget ? attackTarget.GetComponent<RagdollHelper>() : null;

                    if (tpc && attackTarget && rh && !rh.ragdolled && tpc.currentWeapon.weaponID != Weapon.WeaponID.unarmed
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallMetalic && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallRed
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.baseBallWood && tpc.currentWeapon.weaponID != Weapon.WeaponID.knife
                        && tpc.currentWeapon.weaponID != Weapon.WeaponID.molotov)
                    {
                        float distance = Vector3.Distance(attackTarget.position, transform.position);
                        // Up close (0.9 units or less), the NPC moves fast (1) when the target
                        // lies more than about 72.5 degrees off its facing (dot below 0.3).
                        // Otherwise it creeps at 0.3.
                        if (distance <= 0.9f)
                        {
                            Vector3 lookDirection = (attackTarget.position - transform.position).normalized;
                            float delt = Vector3.Dot(lookDirection, transform.forward);
                            CurrentSpeed = delt < 0.3f ? 1f : 0.3f;
                            speedSet = true;
                        }
                        else if (distance > 1f && distance <= 10f)
                        {
                            // Between 1 and 10 units, the turn threshold is about 60 degrees (dot
                            // 0.5). Example: distance 5 and dot 0.7 give 0.3.
                            Vector3 lookDirection = (attackTarget.position - transform.position).normalized;
                            float delt = Vector3.Dot(lookDirection, transform.forward);
                            CurrentSpeed = delt < 0.5f ? 1f : 0.3f;
                            speedSet = true;
                        }
                        else
                        {
                            // Reached beyond 10 units and also between 0.9 and 1 unit: full speed
                            // 1.
                            CurrentSpeed = 1f;
                            speedSet = true;
                        }
                    }
                    break;
                }
        }
        return speedSet;
    }
}
