/*
 * Turns player input into actions on a GTAThirdPersonCharacter. Update refreshes the aim point
 * each frame, then reads button presses for entering cars, picking up objects, throwing the
 * shield, jumping, attacking and switching weapons. FixedUpdate reads the movement axes and routes
 * them in one of three ways: to a boarded vehicle, to camera-relative walking while an object is
 * held, or to ordinary camera-relative movement that turns toward a target when the stick is idle.
 * Aim targets are picked automatically from TargetableObject instances and exposed as
 * BattleTarget. Melee fighting targets are picked from nearby characters when attacking.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    // This script provides user input to the ThirdPersonCharacter.
    public class GTAThirdPersonUserControl : MonoBehaviour
    {
        private GTAThirdPersonCharacter m_Character; // A reference to the ThirdPersonCharacter on the object
        private Transform m_Cam;                  // A reference to the main camera in the scenes transform
        private Vector3 m_CamForward;             // The current forward direction of the camera
        private Vector3 m_Move;
        private bool m_Jump;

        /// <summary>
        /// Boarding state returned by SitInCar; while it is non-null, movement input drives the
        /// vehicle instead of the character. Unity's overloaded null check makes a destroyed
        /// controller count as null, which hands control back to on-foot movement.
        /// </summary>
        private CharSitInCarController _charSitInCarController;
        /// <summary>
        /// Pickup state returned by PickUpObject; while it is non-null, Fire1 goes to the pickup
        /// button instead of attacking, and movement applies only once the object is held.
        /// </summary>
        private CharPickingUpObject _pickUpObjectController;

        private ShieldController _shieldController;

        float t1;
        Vector3 last_pos;

        const string _jump = "Jump";
        const string _fire1 = "Fire1";
        const string _nextWeapon = "NextWeapon";

        const string _horizontal = "Horizontal";
        const string _vertical = "Vertical";
        const string _mouseX = "Mouse X";
        const string _enterBtn = "Submit";
        const string _pickUpObjectBtn = "PickUpObject";
        const string _throwShieldBtn = "ThrowShield";

        int groundMask;

        Transform _aimAutoTarget;
        float _aimAutoNextSearchTime;
        const float _aimAutoSearchInterval = 1f;
        /// <summary>
        /// A candidate must lie within acos(0.9), about 25.8 degrees, of the character's forward
        /// axis to be auto-aimed.
        /// </summary>
        const float _aimAutoNormalZLimit = 0.9f;

        private bool _fightingMode;
        private Transform _targetFightingMode;
        private GTAThirdPersonCharacter _targetFightingModeTPC;

        float interval = 1f;

        private void Start()
        {
            // get the transform of the main camera
            if (Camera.main != null)
            {
                m_Cam = Camera.main.transform;
            }
            else
            {
                Debug.LogWarning(
                    "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.");
            }

            // get the third person character, adding one if it is missing
            m_Character = GetComponent<GTAThirdPersonCharacter>();
            // Only a character added here gets the 1.6 fighting speed multiplier; an existing one
            // keeps its own settings.
            if (!m_Character)
            {
                m_Character = gameObject.AddComponent<GTAThirdPersonCharacter>();
                m_Character.FightingSpeedMultiplier = 1.6f;
            }

            last_pos = Vector3.zero;
        }

        void OnEnable()
        {
            last_pos = Vector3.zero;
        }

        private void OnDisable()
        {

        }

        private void OnPressCarEnterBtn()
        {
            if (_charSitInCarController != null)
            {
                // While boarded, the button acts only in the sitting state, passing a null car; in
                // any other state the press is ignored.
                if (_charSitInCarController.CurState == CharSitInCarController.CharState.sitting)
                {
                    m_Character.SitInCar(null, false);
                }
            }
            else
            {
                // Otherwise a car found within 3.5 units is boarded only if its rigidbody moves
                // slower than 1 unit per second and its root has a CarSeatsSystem.
                Transform carTrans = RCC_CarControllerV3.CompareDistanceToCar(transform.position, 3.5f);
                if (carTrans)
                {
                    Rigidbody carBody = carTrans.GetComponentInParent<Rigidbody>();

                    if (carBody.velocity.magnitude < 1f && carTrans.transform.root.GetComponentInChildren<CarSeatsSystem>())
                    {
                        _charSitInCarController = m_Character.SitInCar(carTrans.transform.root, false);
                    }
                }
            }
        }

        private void OnPressThrowShieldBtn()
        {
            m_Character.ThrowShield();
        }

        private void OnPressPickUpObjectBtn()
        {
            if (_pickUpObjectController != null)
            {
                // Pressing again while holding passes null to PickUpObject. Otherwise a new pickup
                // starts for an object found within 3.5 units whose rigidbody moves slower than 1
                // unit per second.
                if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
                {
                    m_Character.PickUpObject(null);
                }
            }
            else
            {
                Transform t = PickableObject.CompareDistanceToPickableObjects(transform.position, 3.5f);
                if (t)
                {
                    Rigidbody body = t.GetComponentInParent<Rigidbody>();

                    if (body.velocity.magnitude < 1f)
                    {
                        _pickUpObjectController = m_Character.PickUpObject(t);
                    }
                }
            }
        }

        private void Update()
        {
            // The aim point is refreshed first, before any Fire1 press in the same frame reaches
            // Attake.
            UpdateAimTargetPos();
            t1 = t1 + Time.deltaTime;
            if (t1 > interval)
            {
                t1 = 0;
                if (last_pos != Vector3.zero)
                {
                    last_pos = transform.position;
                }
                else
                {
                    last_pos = transform.position;
                }
            }

            if (CrossPlatformInputManager.GetButtonDown(_enterBtn))
            {
                OnPressCarEnterBtn();
            }

            if (CrossPlatformInputManager.GetButtonDown(_pickUpObjectBtn))
            {
                OnPressPickUpObjectBtn();
            }

            if (CrossPlatformInputManager.GetButtonDown(_throwShieldBtn))
            {
                OnPressThrowShieldBtn();
            }

            // A jump is latched only when stamina is above 0.05 and the character is not
            // ragdolled. It stays latched while the button is held, until the button is released
            // or stamina falls below 0.05, and FixedUpdate passes it to Move.
            if (CrossPlatformInputManager.GetButtonDown(_jump) && !GetComponent<RagdollHelper>().ragdolled && m_Character.staminaParam > 0.05)
            {
                m_Jump = true;
            }

            if (m_Character.staminaParam < 0.05)
            {
                m_Jump = false;
            }

            if (CrossPlatformInputManager.GetButtonUp(_jump))
            {
                m_Jump = false;
            }

            // E toggles the RagdollHelper's ragdolled flag directly.
            if (Input.GetKeyDown(KeyCode.E))
            {
                GetComponent<RagdollHelper>().ragdolled = !GetComponent<RagdollHelper>().ragdolled;
            }

            if (CrossPlatformInputManager.GetButtonDown(_fire1))
            {
                // While a pickup is in progress, Fire1 acts as the pickup button. Otherwise it
                // attacks and, with an active melee weapon or no weapon, may pick a fighting
                // target.
                if (_pickUpObjectController == null)
                {
                    m_Character.Attake();
                    SearchTargetFightingMode();
                }
                else
                {
                    OnPressPickUpObjectBtn();
                }
            }

            if (CrossPlatformInputManager.GetButtonUp(_fire1))
            {
                m_Character.StopAttake();
            }

            if (CrossPlatformInputManager.GetButtonDown(_nextWeapon))
            {
                NextWeapon();
            }

            if(Input.GetKeyDown(KeyCode.M))
            {
                AchievementsManager.AddGold(5000);
            }

        }


        // Fixed update is called in sync with physics
        private void FixedUpdate()
        {
            // read inputs
            float h = 0f;
            h = CrossPlatformInputManager.GetAxis(_horizontal);
            float v = CrossPlatformInputManager.GetAxis(_vertical);

            bool crouch = false;

            if (_charSitInCarController != null)
            {
                // Any vertical input while still in the getting-on state destroys the boarding
                // controller.
                if (v != 0)
                {
                    if (_charSitInCarController.CurState == CharSitInCarController.CharState.gettingOn)
                    {
                        Destroy(_charSitInCarController);
                    }
                }

                if (_charSitInCarController && _charSitInCarController.Vehicle)
                {
                    _charSitInCarController.Vehicle.HorizontalAxis = h;

                    // Forward input is throttle, and zero or backward input becomes brake, so v =
                    // -0.6 gives VerticalAxis 0 and BrakeAxis 0.6. Steering is always passed
                    // through.
                    if (v > 0)
                    {
                        _charSitInCarController.Vehicle.VerticalAxis = v;
                        _charSitInCarController.Vehicle.BrakeAxis = 0f;
                    }
                    else
                    {
                        _charSitInCarController.Vehicle.VerticalAxis = 0f;
                        _charSitInCarController.Vehicle.BrakeAxis = -v;
                    }
                }
            }
            else if (_pickUpObjectController != null)
            {
                if (v != 0)
                {
                    // Moving while still walking to an object that has not yet been picked up
                    // destroys the pickup controller.
                    if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.gettingToObject && _pickUpObjectController.PickedObject == null)
                    {
                        Destroy(_pickUpObjectController);
                    }
                }

                // Until the object is held, no Move call is made, so the character gets no input
                // from this step.
                if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
                {
                    m_Move = v * transform.forward + h * transform.right;

                    // pass all parameters to the character control script
                    if (!m_Character.IsClimbing && !m_Character.IsFlying)
                    {
                        m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                        m_Move = v * m_CamForward + h * m_Cam.right;
                    }

                    m_Character.Move(m_Move, crouch, m_Jump);
                }
            }            
                else
            {
                // Backing away clears the fighting target, so TurnToFightingTarget stops turning
                // toward it.
                if (v < 0)
                {
                    _targetFightingMode = null;
                }

                // calculate move direction to pass to character
                h = Mathf.Clamp(h, -1f, 1f);
                // With both axes inside the 0.1 dead zone, the character turns toward the fighting
                // target or the camera heading instead. TurnToFightingTarget reads m_CamForward
                // from the previous step, because it is recomputed only below.
                if (Mathf.Abs(h) < 0.1f && Mathf.Abs(v) < 0.1f)
                {
                    m_Character.Rotate(TurnToFightingTarget());
                }

                m_Move = v * transform.forward + h * transform.right;

                // pass all parameters to the character control script
                if (!m_Character.IsClimbing && !m_Character.IsFlying)
                {
                    // The camera forward is flattened onto the ground and renormalized, so a
                    // camera pitched down 45 degrees, forward (0, -0.71, 0.71), still gives full
                    // speed along (0, 0, 1). Climbing or flying keeps character-relative axes.
                    m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                    m_Move = v * m_CamForward + h * m_Cam.right;
                }

                m_Character.Move(m_Move, crouch, m_Jump);
            }
        }

        public void NextWeapon()
        {
            m_Character.TakeGun();
        }

        private void UpdateAimTargetPos()
        {
            // Without an active ranged weapon there is no auto-aim target, and AimTargetPos is
            // left unchanged.
            if (!m_Character.currentWeapon || !(m_Character.currentWeapon is RangedWeapon) || !m_Character.isActiveAndEnabled)
            {
                _aimAutoTarget = null;
                return;
            }

            if (AimAutoSearchTarget())
            {
                return;
            }

            if(groundMask == -1)
            {
                groundMask = LayerMask.GetMask(new string[] { "Default", "Vehicles", "Water" });
            }

            Transform cameraTrans = Camera.main.transform;
            RaycastHit hitObj;
            // Otherwise the aim point is wherever the camera's centre ray hits within 100 units.
            // The ray starts 3 units ahead of the camera, so nearer geometry is skipped, and a
            // miss aims at a point 1000 units ahead.
            if (Physics.Raycast(cameraTrans.position + cameraTrans.forward * 3f, cameraTrans.forward, out hitObj, 100f))
            {
                m_Character.AimTargetPos = hitObj.point;
            }
            else
            {
                m_Character.AimTargetPos = cameraTrans.position + cameraTrans.forward * 1000f;
            }
        }

        /// <summary>
        /// Returns only the auto-aim target chosen in AimAutoSearchTarget; it is null when no
        /// target is valid or no ranged weapon is active.
        /// </summary>
        public Transform BattleTarget
        {
            get
            {
                if (_aimAutoTarget != null)
                {
                    return _aimAutoTarget;
                }

                return null;
            }
        }

        private bool AimAutoSearchTarget()
        {
            // The scene-wide scan runs at most once per second. It keeps the TargetableObject
            // nearest the character among those that pass AimAutoCheckWalls.
            if (Time.time > _aimAutoNextSearchTime)
            {
                TargetableObject[] aimTargets = FindObjectsOfType<TargetableObject>();
                _aimAutoTarget = null;

                foreach (TargetableObject t in aimTargets)
                {
                    if (!AimAutoCheckWalls(t.transform))
                    {
                        if (_aimAutoTarget == null)
                        {
                            _aimAutoTarget = t.transform;
                        }

                        else if (Vector3.Distance(transform.position, _aimAutoTarget.position) > Vector3.Distance(transform.position, t.transform.position))
                        {
                            _aimAutoTarget = t.transform;
                        }
                    }
                }

                _aimAutoNextSearchTime = Time.time + _aimAutoSearchInterval;
            }

            // Between scans the kept target is rechecked every frame, so it is dropped as soon as
            // it becomes blocked or leaves the cone.
            if (_aimAutoTarget != null && AimAutoCheckWalls(_aimAutoTarget))
            {
                _aimAutoTarget = null;
            }

            if (_aimAutoTarget != null)
            {
                // Aims one unit above the target's pivot.
                m_Character.AimTargetPos = _aimAutoTarget.position + Vector3.up;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the target must be rejected: nearer than 2 or farther than 150 units
        /// along the character's forward axis, outside the 0.9 cone, or blocked. For local (1, 0,
        /// 10) the normalized z is about 0.995, so the ray test decides; for (6, 0, 8) it is 0.8,
        /// so the target is rejected.
        /// </summary>
        private bool AimAutoCheckWalls(Transform targetPosition)
        {
            Vector3 relativeTarget = transform.InverseTransformPoint(targetPosition.position);

            if (relativeTarget.z > 2f && relativeTarget.z < 150f)
            {
                if (relativeTarget.normalized.z > _aimAutoNormalZLimit)
                {
                    Vector3 directionToTarget = transform.TransformDirection(relativeTarget.normalized);
                    // The ray is raised one unit, starts 2 units along the direction and stops 1
                    // unit short of the target. For a target 10 units away it covers 2 to 9 units,
                    // and any hit counts as a wall.
                    if (Physics.Raycast(transform.position + Vector3.up + directionToTarget * 2f, directionToTarget, relativeTarget.magnitude - 3f))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public bool FightingMode
        {
            get
            {
                return _fightingMode;
            }
        }

        public Transform TargetFightingMode
        {
            get
            {
                return _targetFightingMode;
            }
        }

        private void SearchTargetFightingMode()
        {
            // The search runs only with an active melee weapon or no weapon at all; any other case
            // returns early and keeps the previous target.
            if (m_Character.currentWeapon != null)
            {
                if (!(m_Character.currentWeapon is MeeleeWeapon))
                {
                    return;
                }
                else if(!m_Character.isActiveAndEnabled)
                {
                    return;
                }
            }

            GTAThirdPersonCharacter[] thirdPersonChars = FindObjectsOfType<GTAThirdPersonCharacter>();
            _targetFightingMode = null;

            foreach(GTAThirdPersonCharacter tpc in thirdPersonChars)
            {
                // Candidates must be within 4 units and strictly in front, and the nearest wins.
                // The character's own component sits at local z 0, so it is never picked.
                if(Vector3.Distance(transform.position, tpc.transform.position) < 4)
                {
                    if (transform.InverseTransformPoint(tpc.transform.position).z > 0)
                    {
                        if (_targetFightingMode == null)
                        {
                            _targetFightingMode = tpc.transform;
                            _targetFightingModeTPC = tpc;
                        }

                        else if (Vector3.Distance(transform.position, tpc.transform.position) < Vector3.Distance(transform.position, _targetFightingMode.position))
                        {
                            _targetFightingMode = tpc.transform;
                            _targetFightingModeTPC = tpc;
                        }
                    }
                }
            }

            if (_targetFightingMode != null)
            {
                _fightingMode = true;
            }
            else
            {
                _fightingMode = false;
            }
        }

        private float TurnToFightingTarget()
        {
            // In aim mode the returned value is the local x of the camera's flattened forward,
            // which turns the character toward where the camera faces.
            if (TargetImage.IsAimModeOn)
            {
                return transform.InverseTransformPoint(transform.position + m_CamForward).x;
            }
            else
            {
                if (m_Character.currentWeapon != null)
                {
                    if (!(m_Character.currentWeapon is MeeleeWeapon))
                    {
                        return 0f;
                    }
                    else if(!m_Character.isActiveAndEnabled)
                    {
                        return 0f;
                    }
                }

                if (_fightingMode && _targetFightingMode != null)
                {
                    // A fighting target can be chosen up to 4 units away but is kept only within 2
                    // units. It is also dropped once its character component is destroyed.
                    if(Vector3.Distance(transform.position, _targetFightingMode.position) > 2f || _targetFightingModeTPC == null)
                    {
                        _fightingMode = false;
                        _targetFightingMode = null;
                        return 0;
                    }
                    else
                    {
                        // The local x is the turn input, positive for a target on the right; for
                        // example, a target at local (1.5, 0, 1) returns 1.5.
                        return transform.InverseTransformPoint(_targetFightingMode.position).x;
                    }
                }

                return 0f;
            }
        }
    }


}
