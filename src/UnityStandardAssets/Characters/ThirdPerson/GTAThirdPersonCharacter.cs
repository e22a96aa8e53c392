/*
 * Runs a physics-driven humanoid character. Input stored by Move is applied in FixedUpdate through
 * MovePrivate, which updates stamina, climbing, flight, ground contact, turning and animator
 * parameters, while OnAnimatorMove turns root motion into Rigidbody velocity. LateUpdate runs
 * ManualLateUpdate at most once per new fixed step to steer aiming, widen the capsule at speed,
 * tilt the hips in flight and tick the held weapon. Car seating and object pickup go through
 * CharSitInCarController and CharPickingUpObject components that are added on demand, and weapons
 * are swapped through the Inventory, which keeps their ammo. Animator hashes are filled in Start,
 * and ragdoll state from RagdollHelper gates most movement.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
	/// <summary>
	/// Unity adds a missing Animator because of this attribute; Awake adds the collider, Rigidbody
	/// and helper components itself.
	/// </summary>
	[RequireComponent(typeof (Animator))]
	public class GTAThirdPersonCharacter : MonoBehaviour
	{
		/// <summary>
		/// Name of the base-layer animator state; HandleGroundedMovement accepts a jump only while
		/// this state is playing.
		/// </summary>
		private const string grounded = "Grounded";

		/// <summary>
		/// Position at the previous MovePrivate step; the change divided by Time.fixedDeltaTime
		/// becomes the public velocity field.
		/// </summary>
		private Vector3 last_pos;
		/// <summary>
		/// Set by SuperAttake(1) and read by MakeUdar, where it triples stamina cost, damage and
		/// push force.
		/// </summary>
		private bool isSuperAttake;

		private Rigidbody m_Rigidbody;
		private Animator m_Animator;
		private bool m_IsGrounded;
		/// <summary>
		/// Inspector value of m_GroundCheckDistance saved in Awake so HandleAirborneMovement can
		/// restore it while falling.
		/// </summary>
		private float m_OrigGroundCheckDistance;
		private const float k_Half = 0.5f;
		private float m_TurnAmount;
		private float m_ForwardAmount;
		private Vector3 m_GroundNormal;
		/// <summary>
		/// Standing capsule height and center, captured in Awake after the 0.8 shrink; the crouch
		/// code restores the capsule to these.
		/// </summary>
		private float m_CapsuleHeight;
		private Vector3 m_CapsuleCenter;
		private CapsuleCollider m_Capsule;
		private bool m_Crouching;

		private GameObject m_gun;
		private GameObject rocet_gun;
		private GameObject pistol_gun;
		private GameObject shot_gun;
		private GameObject knife;

		private RagdollHelper m_ragdolThis;
		/// <summary>
		/// Time.time of the last SetIsStandable(false); standing back up is refused for 2 seconds
		/// after it.
		/// </summary>
		private float lastTimeRagdoled;

		[SerializeField] private float m_MovingTurnSpeed = 480;
		[SerializeField] private float m_StationaryTurnSpeed = 480;
		[SerializeField] private float m_FlyTurnSpeed = 90;
		[SerializeField] private float m_JumpPower = 5f;
		/// <summary>
		/// While Rigidbody gravity is on, HandleAirborneMovement adds (multiplier - 1) times
		/// gravity, so 1 adds nothing and 2 doubles the pull.
		/// </summary>
		[Range(1f, 4f)] [SerializeField] private float m_GravityMultiplier = 1f;
		[SerializeField] private float m_RunCycleLegOffset = 0.2f; //specific to the character in sample assets, will need to be modified to work with others
		[SerializeField] private float m_MoveSpeedMultiplier = 1f;
		[SerializeField] private float _fightingSpeedMultiplier = 1.0f;
		/// <summary>
		/// Animator speed while grounded and moving; because OnAnimatorMove turns root motion into
		/// velocity, it scales ground speed too.
		/// </summary>
		[SerializeField] public float m_AnimSpeedMultiplier = 1f;
		[SerializeField] private float m_GroundCheckDistance = 0.3f;
		/// <summary>
		/// Measured from the change in position each fixed step rather than read from the
		/// Rigidbody; flight turning, hip tilt and the fast-fall ground probe use it.
		/// </summary>
		[SerializeField] [HideInInspector] public Vector3 velocity = Vector3.zero;
		/// <summary>
		/// Parent for instantiated weapons; Awake defaults it to the right hand bone.
		/// </summary>
		public Transform boneForWeapons;

		public Weapon currentWeapon;
		private Inventory m_Inventory;
		private bool reloading;
		private Transform spine;
		public Weapon.WeaponID startingWeapon;
		/// <summary>
		/// Scales jump height, melee damage and push force, and is passed to StartAttack on
		/// non-melee weapons.
		/// </summary>
		public float strangthParam = 1f;
		/// <summary>
		/// Kept within 0 to staminaMaxParam by MovePrivate; reaching 0 ragdolls the character.
		/// </summary>
		public float staminaParam = 1f;
		public float staminaMaxParam = 1f;
		public bool canFly;
		/// <summary>
		/// World-space aim point set through AimTargetPos; the next field holds it converted by the
		/// ranged weapon, and because ManualLateUpdate converts after passing the old value on, the
		/// aim controller lags one call behind.
		/// </summary>
		private Vector3 _aimTargetPos = Vector3.zero;
		private Vector3 _aimTargetPosByFireSpot = Vector3.zero;

		public Vector3 AimTargetPos { get { return _aimTargetPos; } set { _aimTargetPos = value; } }


		[SerializeField]
		private bool _canPickUpObjects = false;

		public float FightingSpeedMultiplier { get { return _fightingSpeedMultiplier; } set { _fightingSpeedMultiplier = value; } }

		public bool CanPickUpObjects { get { return _canPickUpObjects; } set { _canPickUpObjects = value; } }

		private ThirdPersonalAimController _aimController;

		public bool IsClimbing { get { return mClimbing; } }

		/// <summary>
		/// True only when airborne and the Rigidbody moves faster than 10 units per second.
		/// </summary>
		public bool IsFlying { get { return !m_IsGrounded && m_Rigidbody.velocity.magnitude > 10.0f; } }

		/// <summary>
		/// -1 marks the mask as not yet resolved; CheckGroundStatus fills it lazily with the
		/// Default and Vehicles layers.
		/// </summary>
		private int groundMask = -1;

		/// <summary>
		/// Base capsule radius from Awake; ManualLateUpdate doubles the live radius above 10 units
		/// per second and restores it below.
		/// </summary>
		private float _capsuleColliderRadius = 0.3f;

		private Transform _myTransform;
		/// <summary>
		/// Makes sure the physics and helper components exist before caching them. Inventory,
		/// CharParameters_Kostil and CarDetecting are added only when an enabled
		/// GTAThirdPersonUserControl is present, so characters without one have no Inventory and
		/// skip the weapon setup in Start and TakeWeapon.
		/// </summary>
		private void Awake()
		{
			_myTransform = transform;

			_aimController = new ThirdPersonalAimController(GetComponent<Animator>(), _myTransform);
			if(GetComponent<CapsuleCollider>() == null)
			{
				CapsuleCollider capsuleColl = gameObject.AddComponent<CapsuleCollider>();
				// Sizes are divided by the local Y scale so the world size stays 1.8 tall with
				// radius 0.3 and center 0.9 up; at scale 2 the local height is 0.9.
				capsuleColl.center = new Vector3(0f, 0.9f, 0f) / transform.localScale.y;
				capsuleColl.radius = 0.3f / _myTransform.localScale.y;
				capsuleColl.height = 1.8f / _myTransform.localScale.y;
				capsuleColl.direction = 1;
			}

			if(GetComponent<Rigidbody>() == null)
			{
				Rigidbody rb = gameObject.AddComponent<Rigidbody>();
				rb.mass = 80;
				rb.drag = 0;
				rb.angularDrag = 0.05f;
				// Continuous dynamic detection keeps fast motion, such as flight capped at 20
				// units per second, from passing through thin colliders between steps.
				rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			}
			else
			{
				GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			}

			if(GetComponent<RagdollHelper>() == null)
			{
				gameObject.AddComponent<RagdollHelper>();
			}

			if(GetComponent<CharLife>() == null)
			{
				gameObject.AddComponent<CharLife>();
			}

			if(GetComponent<GTAThirdPersonUserControl>() && GetComponent<GTAThirdPersonUserControl>().enabled)
			{
				if(GetComponent<Inventory>() == null)
				{
					gameObject.AddComponent<Inventory>();
				}
				if(GetComponent<CharParameters_Kostil>() == null)
				{
					gameObject.AddComponent<CharParameters_Kostil>();
				}
				if(GetComponent<CarDetecting>() == null)
				{
					gameObject.AddComponent<CarDetecting>();
				}
			}
			
			// MovePrivate resets rotation to prevRotationY every step, so it is seeded here to
			// keep the first step from snapping the character's yaw.
			prevRotationY = _myTransform.rotation;
			last_pos = _myTransform.position;
			m_ragdolThis = GetComponent<RagdollHelper>();
			m_Animator = GetComponent<Animator>();
			// Animating in the physics loop makes deltaPosition cover one fixed step, which is
			// what OnAnimatorMove's division by Time.fixedDeltaTime assumes.
			m_Animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
			m_Rigidbody = GetComponent<Rigidbody>();
			m_Rigidbody.useGravity = false;
			m_Capsule = GetComponent<CapsuleCollider>();
			m_Inventory = GetComponent<Inventory>();

			// Shrinks the capsule to 80 percent and raises its center by 20 percent of the new
			// height: a 1.8 capsule centered at 0.9 becomes 1.44 tall centered at 1.188, so its
			// bottom sits about 0.47 above the pivot and CheckGroundStatus holds the feet on the
			// ground.
			m_Capsule.height *= 0.8f;
			m_Capsule.center += Vector3.up * m_Capsule.height * 0.2f;

			m_CapsuleHeight = m_Capsule.height;
			m_CapsuleCenter = m_Capsule.center;

			_capsuleColliderRadius = m_Capsule.radius;

			// Physics never rotates the body; yaw changes only through the transform in the
			// turning and climbing code.
			m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX |
			                          RigidbodyConstraints.FreezeRotationY |
			                          RigidbodyConstraints.FreezeRotationZ;

			m_OrigGroundCheckDistance = m_GroundCheckDistance;

			spine = m_Animator.GetBoneTransform(HumanBodyBones.Spine);

			if(boneForWeapons == null)
			{
				boneForWeapons = m_Animator.GetBoneTransform(HumanBodyBones.RightHand);
			}
		}

		private void Start()
		{
			// Until this runs every hash is 0, which is why SitInCar treats a zero forced-entry
			// hash as "not started yet" and defers the request.
			UpdateAnimatorStringToHash();
			m_Animator.SetFloat(_hashFightingMultiplier, _fightingSpeedMultiplier);

			if(m_Inventory)
			{
				Weapon weapon = m_Inventory.GiveWeapon(startingWeapon);
				SetCurrentWeapon(weapon);
			}

		}

		private void Update()
		{
			// Replays a forced SitInCar call that arrived before Start had filled the animator
			// hashes.
			if(forcedSitInCarOnStart)
			{
				SitInCar(forcedSitInCarOnStart, true);
				forcedSitInCarOnStart = null;
			}
			// The combo timer climbs toward resetComboDelay after each Attake call, and the
			// animator gets the time left: one second after an attack it reads 2, and once elapsed
			// it stays at 0 or just below.
			if(resetComboTimer < resetComboDelay)
			{
				resetComboTimer+= Time.deltaTime;
			}
			m_Animator.SetFloat("ResetAttack", resetComboDelay - resetComboTimer);
		}

		void OnDrawGizmos()
		{
			if(m_Rigidbody == null)
			{
				m_Rigidbody = GetComponent<Rigidbody>();
			}

			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position + transform.up , transform.position + transform.up + m_Rigidbody.velocity);
			Gizmos.DrawRay(upperRay);
			Gizmos.DrawRay(centerRay);
		}

		private void FixedUpdate()
		{
			// Only the last values passed to Move before this physics step are used, however often
			// Move was called.
			MovePrivate(mMove, mCrouch, mJump);
		}

		private void LateUpdate()
		{
			// fixedTime advances only with physics steps, so ManualLateUpdate runs once after a
			// frame with at least one new fixed step and not at all in frames without one.
			if(Time.fixedTime > lastFixedTime)
			{
				lastFixedTime = Time.fixedTime;
				if(!m_ragdolThis.ragdolled)
				{
					ManualLateUpdate();
				}
			}
		}

		private void OnDisable()
		{
			// Drops a held object when the character is disabled.
			if(_pickUpObjectController != null && _pickUpObjectController.PickedObject != null)
			{
				_pickUpObjectController.GetDropped();
			}
		}

		public event Action OnDestroyMainCharacter;

		private void OnDestroy()
		{
			if(currentWeapon)
			{
				currentWeapon.OnReloading -= ReloadHandler;
				currentWeapon.OnStaminaConsuming -= ConsumeStamina;
			}

			if(OnDestroyMainCharacter != null)
			{
				OnDestroyMainCharacter();
			}
		}

		/// <summary>
		/// While kinematic, as when seated in a car, root motion moves the transform directly. When
		/// grounded, the animation's displacement per fixed step becomes the full Rigidbody
		/// velocity, vertical part included: 0.04 forward over 0.02 seconds with multiplier 1 gives
		/// 2 units per second. Airborne, physics keeps the velocity.
		/// </summary>
		public void OnAnimatorMove()
		{
			if(m_Rigidbody.isKinematic)
			{
				transform.position += m_Animator.deltaPosition;
				transform.rotation *= m_Animator.deltaRotation;

				if(CameraFollowChar.inst.target.transform.root == transform)
				{
				}
				return;
			}
			//we implement this function to override the default root motion.
			//this allows us to modify the positional speed before it's applied.
			if(m_IsGrounded && Time.fixedDeltaTime > 0f)
			{
				Vector3 v = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.fixedDeltaTime;

				m_Rigidbody.velocity = v;
			}
			
		}

		public bool GetIsStandable()
		{
			if(m_ragdolThis && m_ragdolThis.ragdolled)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True asks to leave the ragdoll, false enters it and costs 0.1 stamina. Standing is
		/// refused while the second Rigidbody found in the children moves faster than 0.3, or
		/// within 2 seconds of the last knockdown.
		/// </summary>
		public void SetIsStandable(bool isSt)
		{
			if(isSt)
			{
				if(m_ragdolThis.ragdolled && GetComponentsInChildren<Rigidbody>().Length > 2)
				{
					if(GetComponentsInChildren<Rigidbody>()[1].velocity.magnitude > 0.3f)
					{
						return;
					}
				}
			}
			
			if(!isSt)
			{
				lastTimeRagdoled = Time.time;
				staminaParam -= 0.10f;
			}
			else
			{
				if(Time.time < lastTimeRagdoled + 2.0f)
				{
					return;
				}
			}

			if(GetComponent<RagdollHelper>())
			{
				GetComponent<RagdollHelper>().ragdolled = !isSt;
			}
		}

		/// <summary>
		/// Puts the shield away without animation, then cycles to the next inventory weapon.
		/// </summary>
		public void TakeGun()
		{
			HideShield(false);

			NextWeapon();
		}

		public CharSitInCarController SitInCarController { get { return _sitInCarController; } }
		public CharPickingUpObject PickUpObjectController { get { return _pickUpObjectController; } }

		private CharSitInCarController _sitInCarController;
		private CharPickingUpObject _pickUpObjectController;
		private ShieldController _shield;

		/// <summary>
		/// A shield in the arm is thrown; one on the back is taken into the arm and the weapon is
		/// cleared to noWeapon. Other positions do nothing.
		/// </summary>
		public void ThrowShield()
		{
			ShieldController shield = GetComponentInChildren<ShieldController>(true);
			if(shield == null)
			{
				return;
			}
			_shield = shield;
			switch(shield.ActualShieldPosition)
			{
				case ShieldController.ShieldPosition.inArm:
					m_Animator.SetTrigger(_throwShield);
					shield.ThrowShield();
					break;
				case ShieldController.ShieldPosition.onBack:
					m_Animator.SetTrigger(_takeShied);
					TakeWeapon(Weapon.WeaponID.noWeapon);
					shield.TakeShied(true);
					break;
			}
		}

		/// <summary>
		/// Only a shield held in the arm is moved; one already on the back is left alone.
		/// </summary>
		public void HideShield(bool withAnimation)
		{
			ShieldController shield = GetComponentInChildren<ShieldController>(true);
			if(shield == null)
			{
				return;
			}
			switch(shield.ActualShieldPosition)
			{
				case ShieldController.ShieldPosition.inArm:
					if(withAnimation)
					{
						m_Animator.SetTrigger(_takeShied);
					}
					shield.TakeShied(false);
					break;
				case ShieldController.ShieldPosition.onBack:
					break;
			}
		}

		/// <summary>
		/// A null object throws whatever is being held. Given an object with a PickableObject, a
		/// controller in the lifting state attaches it to the right hand, clears the weapon and
		/// enables PickingUpObjectCamera above the main camera; otherwise the controller is created
		/// if needed and only retargeted. Returns null when no PickableObject is found.
		/// </summary>
		public CharPickingUpObject PickUpObject(Transform obj)
        {
			if (obj == null)
			{
				if (_pickUpObjectController != null && _pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
				{
					_pickUpObjectController.ThrowObject();
					m_Animator.SetTrigger(_throwObject);
				}
				return _pickUpObjectController;
			}
			PickableObject pickObj = obj.GetComponentInChildren<PickableObject>();
			if (pickObj != null)
			{
				if (_pickUpObjectController != null)
				{
					if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.standing)
					{
						Destroy(_pickUpObjectController);
					}
					else if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.lifting)
					{
						if (obj.InverseTransformPoint(transform.position).x < 0)
						{
							m_Animator.SetTrigger(_pickUpObject);
						}
						else
						{
							m_Animator.SetTrigger(_pickUpObject);
						}
						// Hands must be empty, so the weapon is replaced by noWeapon before the
						// object is attached.
						TakeWeapon(Weapon.WeaponID.noWeapon);
						_pickUpObjectController.GetPicked(m_Animator.GetBoneTransform(HumanBodyBones.RightHand));
						Camera.main.GetComponentInParent<PickingUpObjectCamera>().enabled = true;

						return _pickUpObjectController;
					}
				}
				if (_pickUpObjectController == null)
				{
					_pickUpObjectController = gameObject.AddComponent<CharPickingUpObject>();
				}
				_pickUpObjectController.CurrentObject = pickObj;

				return _pickUpObjectController;
			}
			return null;
		}

		/// <summary>
		/// When re-enabled while seated, the forced entry trigger is fired again so the animator
		/// goes back to the seated state.
		/// </summary>
		private void OnEnable()
		{
			if(_sitInCarController != null && _sitInCarController.CurState == CharSitInCarController.CharState.sitting)
			{
				m_Animator.SetTrigger(_enterCarTriggerForced);
			}
		}

		/// <summary>
		/// Called repeatedly by the caller, which polls the returned controller. A null car exits:
		/// forced calls drop the controller at once, others request Exit while sitting and turn
		/// physics back on once the exit completes. For a car with a CarSeatsSystem, the entering
		/// state starts the entry animation and turns physics off, while a forced call seats the
		/// character immediately. Returns null when the car has no CarSeatsSystem.
		/// </summary>
		public CharSitInCarController SitInCar(Transform car, bool forcedInit = false)
        {
			if(_enterCarTriggerForced == 0 && forcedInit)
			{
				forcedSitInCarOnStart = car;
				return null;
			}

			if(car == null)
			{
				if(_sitInCarController != null)
				{
					if(forcedInit)
					{
						Destroy(_sitInCarController);
						m_Animator.SetTrigger(_exitCarTrigger);
						SwitchPhysic(true);
						return null;
					}
					if(_sitInCarController.CurState == CharSitInCarController.CharState.sitting)
					{
						_sitInCarController.Exit(false);
						m_Animator.SetTrigger(_exitCarTrigger);
					}
					if(_sitInCarController.CurState == CharSitInCarController.CharState.exitComplited)
					{
						SwitchPhysic(true);
					}
				}
				return _sitInCarController;
			}

			CarSeatsSystem carSS = car.GetComponentInChildren<CarSeatsSystem>();
			if(carSS != null)
			{
				if(_sitInCarController != null)
				{
					if(_sitInCarController.CurState == CharSitInCarController.CharState.standing)
					{
						Destroy(_sitInCarController);
					}
					else if(_sitInCarController.CurState == CharSitInCarController.CharState.entering)
					{
						// A negative local x means the character stands on the car's left side,
						// which uses the normal entry animation; the right side uses the mirrored
						// one.
						if(car.InverseTransformPoint(transform.position).x < 0)
						{
							m_Animator.SetTrigger(_enterCarTrigger);
						}
						else
						{
							m_Animator.SetTrigger(_enterCarTriggerMirror);
						}

						TakeWeapon(Weapon.WeaponID.noWeapon);
						HideShield(false);

						SwitchPhysic(false);
						return _sitInCarController;
					}
				}
					if(_sitInCarController == null)
					{
						_sitInCarController = gameObject.AddComponent<CharSitInCarController>();
					}
				_sitInCarController.CurrentCar = carSS;
				if(forcedInit)
				{
					m_Animator.SetTrigger(_enterCarTriggerForced);
					_sitInCarController.CurState = CharSitInCarController.CharState.sitting;
					TakeWeapon(Weapon.WeaponID.noWeapon);
					HideShield(false);
					SwitchPhysic(false);
				}

				return _sitInCarController;
			}
			return null;
		}

		/// <summary>
		/// Off makes the body kinematic and disables the capsule, so OnAnimatorMove moves the
		/// transform directly and MovePrivate stops. Does nothing while ragdolled.
		/// </summary>
		private void SwitchPhysic(bool switchOn)
		{
			if(m_ragdolThis.ragdolled)
			{
				return;
			}
			if(switchOn)
			{
				m_Rigidbody.isKinematic = false;
				m_Capsule.enabled = true;
			}
			else
			{
				m_Rigidbody.isKinematic = true;
				m_Capsule.enabled = false;
			}
		}

		private int _hashAttack;

		/// <summary>
		/// 0 clears the Attack bool; 1 sets it only when 0.025 stamina is available and the top
		/// animator layer plays no clip. Stamina is spent later in MakeUdar. Either call restarts
		/// the combo timer.
		/// </summary>
		public void Attake(int type)
		{
			switch(type)
			{
				case 0:
					m_Animator.SetBool(_hashAttack, false);
					break;

				case 1:
					float stamMult = 1.0f;
					if(staminaParam - 0.025f * stamMult >= 0 && m_Animator.GetCurrentAnimatorClipInfo(m_Animator.layerCount - 1).Length <= 0)
					{
						m_Animator.SetBool(_hashAttack, true);
					}
					break;
			}
			resetComboTimer = 0.0f;
		}

		/// <summary>
		/// Needs 0.075 stamina, three times the normal cost, and, unlike Attake, leaves the combo
		/// timer alone.
		/// </summary>
		public void SuperAttake(int type)
		{
			switch(type)
			{
				case 0:
					m_Animator.SetBool(_hashAttack, false);
					isSuperAttake = false;
					break;

				case 1:
					float stamMult = 3.0f;
					if(staminaParam - 0.025f * stamMult < 0)
					{

					}
					else
					{
						m_Animator.SetBool(_hashAttack, true);
						isSuperAttake = true;
					}
					break;
			}

		}

		/// <summary>
		/// Melee hit: spends 0.025 stamina (0.075 for a super attack) and casts 1 unit forward from
		/// 1 unit above the pivot. Only the first hit that is not part of this character is
		/// handled, because the loop breaks after it.
		/// </summary>
		public void MakeUdar()
		{
			float force = 1f;
			if(isSuperAttake)
			{
				force *= 3.0f;
			}

			staminaParam -= 0.025f * force;

			RaycastHit[] rh = Physics.RaycastAll(_myTransform.position + Vector3.up, _myTransform.forward, 1.0f);
			foreach(RaycastHit _rh in rh)
			{
				if(_rh.transform.root.GetInstanceID() == _myTransform.GetInstanceID())
				{
					continue;
				}

				if(_rh.transform.root.GetComponent<Rigidbody>() != null && _rh.transform.root.GetInstanceID() != _myTransform.GetInstanceID())
				{
					Transform damagedRoot = null;
					if(_rh.transform.root.GetComponent<CharLife>())
					{
						float addStrange = 1f;
						// Damage is 20 times strength times the knife factor times force, so
						// strength 1 with the knife out in a super attack deals 20 * 3 * 3 = 180.
						if(knife != null && knife.activeSelf) addStrange *= 3f;
						
						float damageToShield = 0.2f;
						// Targets tagged Player take no shield damage; others take 0.2.
						if(_rh.transform.root.gameObject.CompareTag("Player"))
                        {
							damageToShield = 0f;
                        }

                        _rh.transform.root.GetComponent<CharLife>().TakeDamage(20f * strangthParam * addStrange * force, gameObject, damageToShield);
						damagedRoot = _rh.transform.root;
					}

					if(damagedRoot != null)
					{
						// A second cast looks for a collider of the damaged character that has a
						// Rigidbody, and pushes it forward and up; with strength 1 and a normal
						// hit the force is 7500.
						RaycastHit[] rh1 = Physics.RaycastAll(transform.position + Vector3.up, transform.forward, 1.0f);
						foreach(RaycastHit _rh1 in rh1)
						{
							if(_rh1.transform.root.GetInstanceID() == damagedRoot.GetInstanceID() && _rh1.rigidbody)
							{
								_rh1.rigidbody.AddForce(((_myTransform.forward + Vector3.up * 1.0f).normalized) * (15000.0f) * (strangthParam / 2.0f) * force);
								break;
							}
						}
					}
				}
				break;
			}
		}

		public event Action charManualLateUpdateEvent;

		private void ManualLateUpdate()
		{
			if(!m_ragdolThis.ragdolled)
            {
				// Aiming is released with a zero target when there is no ranged weapon or it is
				// reloading.
				if(currentWeapon == null || !(currentWeapon is RangedWeapon) || currentWeapon.reloading)
				{
					_aimController.ManualUpdate(Vector3.zero);
				}
				else
				{
					_aimController.ManualUpdate(_aimTargetPosByFireSpot);
					_aimTargetPosByFireSpot = (currentWeapon as RangedWeapon).InverseTransformPointByFireSpot(_aimTargetPos);
				}
			}
			

			// A squared speed above 100 means more than 10 units per second.
			if(m_Rigidbody.velocity.sqrMagnitude > 100.0f)
			{
				m_Capsule.radius = _capsuleColliderRadius * 2.0f;
			}
			else
			{
				m_Capsule.radius = _capsuleColliderRadius;
			}

			// Runs after the Animator has posed the skeleton, so the extra hip rotation is applied
			// on top of the animation each time.
			if(canFly)
			{
				if(hips == null)
				{
					hips = m_Animator.GetBoneTransform(HumanBodyBones.Hips);
				}

				if(!m_IsGrounded && isJumpPressed && !m_ragdolThis.ragdolled)
				{
					_aimTargetPosByFireSpot = Vector3.zero;
					rotHips = hips.rotation;
					rotHipsNew = hips.rotation;

					// The angle between the velocity and its horizontal direction gives the climb
					// pitch, negated when descending: a velocity of (0, 10, 10) gives 45 and so a
					// target tilt of 45, while descending at that slope gives 135. Each call
					// closes a fixedDeltaTime fraction of the gap, so from 0 toward 90 the first
					// step at 0.02 adds 1.8 degrees.
					velAngle = Vector3.Angle(velocity, new Vector3(velocity.x, 0f, velocity.z).normalized);
					if(velocity.y < 0f)
					{
						velAngle = -velAngle;
					}
					turnXInFly += (90.0f - velAngle - turnXInFly) * Time.fixedDeltaTime;
				}
				else
				{
					velAngle = 0.0f;
					turnXInFly -= turnXInFly * Time.fixedDeltaTime;
				}

				if(!m_IsGrounded && !m_ragdolThis.ragdolled)
					m_Animator.GetBoneTransform(HumanBodyBones.Hips).Rotate(Vector3.right, turnXInFly, Space.Self);

			}

			if(currentWeapon)
			{
				currentWeapon.ManualUpdate(Time.fixedDeltaTime);
			}
			
			if(charManualLateUpdateEvent != null)
			{
				charManualLateUpdateEvent();
			}
		}
		
		private Quaternion prevRotationY;

		private float angleFly = 0.0f;
		private bool isJumpPressed = false;

		private float turnXInFly = 0.0f;
		private float velAngle = 0.0f;

		private Transform hips;
		private Quaternion rotHips;
		private Quaternion rotHipsNew;

		private Vector3 mMove;
		private bool mCrouch;
		private bool mJump;
		private bool mClimbing;

		private float lastFixedTime = 0.0f;

		/// <summary>
		/// Only stores the input; FixedUpdate applies it through MovePrivate.
		/// </summary>
		public void Move(Vector3 move, bool crouch, bool jump)
		{
			mMove = move;
			mCrouch = crouch;
			mJump = jump;
		}

		private float distToGround = 0.0f;

		/// <summary>
		/// Does nothing while seated in a vehicle or while kinematic and not ragdolled. Resetting
		/// rotation to prevRotationY first discards any yaw picked up since the last step, so only
		/// the turning and climbing code changes heading.
		/// </summary>
		void MovePrivate(Vector3 move, bool crouch, bool jump)
		{
			if(_sitInCarController != null && _sitInCarController.Vehicle != null)
			{
				return;
			}
			if(m_Rigidbody.isKinematic && !m_ragdolThis.ragdolled)
            {
				return;
            }
			m_ragdolThis.ManualFixedUpdate();

			isJumpPressed = jump;

			_myTransform.rotation = prevRotationY;

			velocity = (_myTransform.position - last_pos) / Time.fixedDeltaTime;
			last_pos = _myTransform.position;
			// Local input: x drives turning and z drives forward motion.
			move = _myTransform.InverseTransformDirection(move);
			// Forward input above 0.2 tries to get up from the ragdoll.
			if(Mathf.Abs(move.z) > 0.2f)
			{
				SetIsStandable(true);
			}
			if(m_ragdolThis.ragdolled)
			{
				move = Vector3.zero;
			}

			// Regeneration and drain balance under full forward input when staminaParam max is 1:
			// at 0.02 seconds both are 0.0002. Standing still regains one percent of the maximum
			// per second.
			staminaParam += Time.fixedDeltaTime * 0.01f * staminaMaxParam;
			staminaParam -= Time.fixedDeltaTime * 0.01f * Mathf.Abs(move.z);
			staminaParam = Mathf.Clamp(staminaParam, 0, staminaMaxParam);
			if(staminaParam <= 0)
			{
				SetIsStandable(false);
				staminaParam = 0;
			}


			// Climbing is checked only while airborne. If the center ray hits something with no
			// Rigidbody on it or its parents, gravity is turned off; when the upper ray also hits,
			// the character climbs, and when it misses at the top of a wall it climbs up. A missed
			// center ray turns gravity back on.
			if(canClimbing)
			{
				mClimbing = false;
				if(!m_IsGrounded)
				{
					centerRay = new Ray(_myTransform.position + Vector3.up * centerRaycastHeight, _myTransform.forward);
					if(Physics.Raycast(centerRay, out climbingHit, climbRadius))
					{
						var hitRigidbody = climbingHit.collider.GetComponent<Rigidbody>() ?? climbingHit.collider.GetComponentInParent<Rigidbody>();
						if(hitRigidbody == null)
						{
							mClimbing = true;
							m_Rigidbody.useGravity = false;
							upperRay = new Ray(_myTransform.position + Vector3.up * upperRaycastHeight, _myTransform.forward);
							if(Physics.Raycast(upperRay, out upperClimbingHit, climbRadius))
							{
								HandleClimbingMovement(jump);
							}
							else
							{
								ClimbUp();
							}
						}
					}
					else
					{
						m_Rigidbody.useGravity = true;
					}
				}				
			}

			if(canFly)
			{
				CheckGroundStatus();
				// FlyMode is set only when airborne, jump is held and more than 0.1 stamina is
				// left.
				m_Animator.SetBool(_hashFlyMode, (!m_IsGrounded && jump && staminaParam > 0.1f));
				move = Vector3.ProjectOnPlane(move, m_GroundNormal);
				m_TurnAmount = move.x;
				m_ForwardAmount = move.z;
				if(!mClimbing)
					ApplyExtraTurnRotation();
				// A grounded launch first adds 5 units per second upward; each step then adds
				// forward plus (0.3 + forward input) upward, speed is capped at 20, and stamina
				// drains 0.05 per second.
				if(jump && staminaParam > 0.1f)
				{
					if(m_IsGrounded)
					{
						m_Rigidbody.AddForce(Vector3.up * 5 , ForceMode.VelocityChange);
					}

					m_Rigidbody.AddForce(((Vector3.up * 0.3f + Vector3.up * move.z + _myTransform.forward)) * (1f), ForceMode.VelocityChange);
					if(m_Rigidbody.velocity.magnitude > 20.0f)
					{
						m_Rigidbody.velocity = m_Rigidbody.velocity.normalized * 20f;
					}
					staminaParam -= Time.fixedDeltaTime * 0.05f;
				}
			}
			else
			{
				CheckGroundStatus();
				move = Vector3.ProjectOnPlane(move, m_GroundNormal);
				m_TurnAmount = move.x;
				m_ForwardAmount = move.z;
				if(!mClimbing)
					ApplyExtraTurnRotation();
			}

			if(m_IsGrounded)
			{
				// With canFly and more than 0.1 stamina, ground jump input is withheld because the
				// flight branch already launched the character.
				if(canFly)
				{
					if(staminaParam > 0.1f)
					{
						HandleGroundedMovement(crouch, false);
					}
					else
					{
						HandleGroundedMovement(crouch, jump);
					}
				}
				else
				{
					HandleGroundedMovement(crouch, jump);
				}
				prevRotationY = _myTransform.rotation;
			}
			else
			{
				HandleAirborneMovement();
			}

			UpdateAnimator(move);
		}

		/// <summary>
		/// Upward impulse of 50, then a forward impulse of 50 after 0.3 seconds; Invoke finds
		/// AddForce by its name, so renaming that method stops the second push.
		/// </summary>
		private void ClimbUp()
		{
			m_Rigidbody.AddForce(transform.up * 50, ForceMode.Impulse);
			Invoke("AddForce", 0.3f);
		}

		private void AddForce()
		{
			m_Rigidbody.AddForce(transform.forward * 50, ForceMode.Impulse);
		}

		private void ScaleCapsuleForCrouching(bool crouch)
		{
			if(m_IsGrounded && crouch)
			{
				if(m_Crouching) return;
				m_Capsule.height = m_Capsule.height;
				m_Capsule.center = m_Capsule.center;
				m_Crouching = true;
			}
			else
			{
				Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.up * m_Capsule.radius * k_Half, Vector3.up);
				float crouchRayLength = m_CapsuleHeight - m_Capsule.radius * k_Half;
				if(Physics.SphereCast(crouchRay, m_Capsule.radius * k_Half, crouchRayLength, 0))
				{
					m_Crouching = true;
					return;
				}
				m_Capsule.height = m_CapsuleHeight;
				m_Capsule.center = m_CapsuleCenter;
				m_Crouching = false;
			}
		}

		/// <summary>
		/// Layer mask 1 limits the upward sphere cast to the Default layer; a hit forces the crouch
		/// flag on.
		/// </summary>
		private void PreventStandingInLowHeadroom()
		{
			// prevent standing up in crouch-only zones
			if(!m_Crouching)
			{
				Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.down * m_Capsule.radius * k_Half, Vector3.up);
				float crouchRayLength = m_CapsuleHeight - m_Capsule.radius * k_Half;
				if(Physics.SphereCast(crouchRay, m_Capsule.radius * k_Half, crouchRayLength, 1))
				{
					m_Crouching = true;
				}
			}
		}

		private int _hashJumpLeg;
		private int _hashJump;
		private int _hashCrouch;
		private int _hashOnGround;
		private int _hashTurn;
		private int _hashForward;
		private int _hashReload;
		private int _hashWeaponID;
		private int _hashFlyMode;
		private int _hashKikFootType1;
		private int _hashKikFootType2;
		private int _hashClimbing;
		private int _hashClimbingUp;
		
		/// <summary>
		/// Forward is damped over 0.1 seconds. Turn is sent only while forward lies within plus or
		/// minus 0.1 and is damped to 0 otherwise, leaving turning while moving to
		/// ApplyExtraTurnRotation. Crouch is always false.
		/// </summary>
		private void UpdateAnimator(Vector3 move)
		{
			if(currentWeapon != null)
			{
				m_Animator.SetFloat(_hashWeaponID, (float)currentWeapon.weaponID);
				if(currentWeapon.reloading)
					m_Animator.SetBool(_hashReload, true);
				else
					m_Animator.SetBool(_hashReload, false);
			}
			m_Animator.SetFloat(_hashForward, m_ForwardAmount, 0.1f, Time.fixedDeltaTime);
			if(m_ForwardAmount < 0.1f && m_ForwardAmount > -0.1f)
			{
				m_Animator.SetFloat(_hashTurn, m_TurnAmount, 0.1f, Time.fixedDeltaTime);
			}
			else
			{
				m_Animator.SetFloat(_hashTurn, 0, 0.1f, Time.fixedDeltaTime);
			}

			m_Animator.SetBool(_hashCrouch, false);
			m_Animator.SetBool(_hashOnGround, m_IsGrounded);
			m_Animator.SetBool(_hashClimbing, mClimbing);
			if(!m_IsGrounded)
			{
				m_Animator.SetFloat(_hashJump, m_Rigidbody.velocity.y);
			}

			// The leg for jumping follows the run cycle: normalizedTime 1.4 plus offset 0.2
			// repeats to 0.6, which is past the half, so JumpLeg becomes minus the forward amount.
			float runCycle =
				Mathf.Repeat(
					m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);
			float jumpLeg = (runCycle < k_Half ? 1 : -1) * m_ForwardAmount;


			if(m_IsGrounded)
			{
				m_Animator.SetFloat(_hashJumpLeg, jumpLeg);
			}

			// the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
			// which affects the movement speed because of the root motion.
			if(m_IsGrounded && move.magnitude > 0)
			{
				m_Animator.speed = m_AnimSpeedMultiplier * 1.0f;
			}
			else
			{
				// don't use that while airborne
				m_Animator.speed = 1;
			}

			// While climbing, animation speed follows input size times climbSpeed, so without
			// input the climb animation holds still.
			if(mClimbing)
			{			
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Climbing"))
                {
					m_Animator.speed = move.magnitude * climbSpeed;
				}
			}
			if(climbingUp)
			{ 
				m_Animator.speed = 1;
			}
		}

		/// <summary>
		/// Gravity is on unless climbing. Flying with jump held and stamina left skips the extra
		/// gravity.
		/// </summary>
		private void HandleAirborneMovement()
		{
			if(m_IsGrounded)
				return;
			m_Rigidbody.useGravity = !mClimbing;

			if(canFly && isJumpPressed && staminaParam > 0)
				return;
			// apply extra gravity from multiplier:
			Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
			m_Rigidbody.AddForce(extraGravityForce);

			m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
		}

		/// <summary>
		/// A jump sets vertical speed to jump power times strength, 5 by default. Clearing
		/// m_IsGrounded stops OnAnimatorMove from overwriting that velocity with root motion in the
		/// same step.
		/// </summary>
		private void HandleGroundedMovement(bool crouch, bool jump)
		{
			// check whether conditions are right to allow a jump:
			if(jump && !crouch)
			{
				if(m_Animator.GetCurrentAnimatorStateInfo(0).IsName(grounded))
				{
					// jump!
					m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, m_JumpPower * strangthParam , m_Rigidbody.velocity.z);
					m_IsGrounded = false;
					m_Animator.applyRootMotion = false;
					m_GroundCheckDistance = 0.1f;
				}
			}
		}

		/// <summary>
		/// Places the character 0.7 times climbRadius off the wall along its normal, lowered by
		/// centerRaycastHeight so the center ray stays at the hit height. Forward input becomes
		/// upward motion and sideways input stays sideways, at 3 times climbSpeed whatever the
		/// input size; no input gives no motion. Jumping while moving down turns the character away
		/// from the wall and pushes it off.
		/// </summary>
		private void HandleClimbingMovement(bool jump)
        {
			if(Vector3.Dot(centerRay.direction, climbingHit.normal) > -1f)
			{
				transform.position = climbingHit.point + climbingHit.normal * climbRadius * 0.7f - transform.up * centerRaycastHeight;
			}
			

			HideShield(false);

			Vector3 vell = transform.InverseTransformDirection(mMove);
			vell.y = vell.z;
			vell.z = 0.0f;
			vell = transform.TransformDirection(vell);
			m_Rigidbody.velocity = vell.normalized * 3f * climbSpeed;

			Vector3 fakeClimbPoint = new Vector3(climbingHit.point.x, _myTransform.position.y, climbingHit.point.z);
			_myTransform.LookAt(fakeClimbPoint);
			prevRotationY = transform.rotation;

			if(jump && vell.y < 0.0f)
            {
				_myTransform.LookAt(_myTransform.position + Vector3.Reflect(_myTransform.forward, climbingHit.normal));
				m_Rigidbody.AddForce((transform.up + transform.forward) * 200f, ForceMode.Impulse);
				mClimbing = false;
			}
		}

		private float smoothTurnAmount;

		/// <summary>
		/// Turn speed is interpolated by forward amount, which Lerp clamps to 0 to 1. Flying fast
		/// rotates the character around a point 1.5 units ahead along its velocity at
		/// m_FlyTurnSpeed. The result is stored so MovePrivate's rotation reset keeps it.
		/// </summary>
		private void ApplyExtraTurnRotation()
		{
			// help the character turn faster (this is in addition to root rotation in the animation)
			float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
			if(canFly && !m_IsGrounded && velocity.magnitude > 3.0f)
			{
				_myTransform.RotateAround(_myTransform.position + velocity.normalized * 1.5f, Vector3.up, m_TurnAmount * m_FlyTurnSpeed * Time.fixedDeltaTime);
			}
			else
			{
				_myTransform.Rotate(0, m_TurnAmount * turnSpeed * Time.fixedDeltaTime, 0);
			}
			prevRotationY = _myTransform.rotation;
		}

		/// <summary>
		/// External yaw input, accepted only when grounded and not ragdolled; an angle of 1 at 480
		/// degrees per second and a 0.02 step turns 9.6 degrees.
		/// </summary>
		public void Rotate(float angle)
		{
			if(!m_IsGrounded || m_ragdolThis.ragdolled)
				return;
			float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);

			_myTransform.Rotate(0, angle * turnSpeed * Time.fixedDeltaTime, 0);
			prevRotationY = _myTransform.rotation;
		}

		/// <summary>
		/// Casts down from 1 unit above the pivot, so distToGround is the feet's height above the
		/// surface and negative when sunk in. The ray is 1.2 long and the grounded limit 0.2,
		/// rising to 3.6 and 1.0 when falling faster than 10. A miss sets the distance to the limit
		/// itself, which fails the test and leaves the character ungrounded.
		/// </summary>
		private void CheckGroundStatus()
		{
			if(m_ragdolThis.ragdolled)
			{
				return;
			}

			RaycastHit hitInfo;
			hitInfo = new RaycastHit();
			float addDistToGround = 1.2f;
			float defaultDistToGround = 0.2f;
			if(velocity.y < -10)
			{
				addDistToGround *= 3f;
				defaultDistToGround *= 5;
			}

			if(groundMask == -1)
			{
				groundMask = LayerMask.GetMask("Default", "Vehicles");
			}

			if(Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hitInfo, addDistToGround, groundMask))
			{
				distToGround = hitInfo.distance - 1;
			}
			else
			{
				distToGround = defaultDistToGround;
			}
			if(distToGround < defaultDistToGround)
			{
				m_GroundNormal = hitInfo.normal;
				m_IsGrounded = true;
				m_Animator.applyRootMotion = true;			
			}
			else
			{
				m_IsGrounded = false;
				m_GroundNormal = Vector3.up;
				m_Animator.applyRootMotion = false;
			}

			if(m_IsGrounded && distToGround != 0)
			{
				// Snaps onto the surface if within three fixed steps' worth (0.06 at 0.02),
				// otherwise moves 0.06 toward it: 0.15 above moves down 0.06, and 0.3 below moves
				// up 0.06.
				if(Mathf.Abs(distToGround) < Time.fixedDeltaTime * 3f)
				{
					_myTransform.position += Vector3.down * distToGround;
				}
				else
				{
					_myTransform.position += (Vector3.down * distToGround) / Mathf.Abs(distToGround) * Time.fixedDeltaTime * 3.0f;
				}
			}
		}

		/// <summary>
		/// Needs both an Inventory and a current weapon.
		/// </summary>
		public void NextWeapon()
		{
			Weapon weapon = m_Inventory.NextWeapon(currentWeapon.weaponID);
			SetCurrentWeapon(weapon);
		}

        public Weapon GetNextWeaponType()
        {
			return m_Inventory.NextWeapon(currentWeapon.weaponID);
        }

		public void TakeWeapon(Weapon.WeaponID weaponID)
		{
			if(m_Inventory)
			{
				SetCurrentWeapon(m_Inventory.GiveWeapon(weaponID));
			}
		}

		/// <summary>
		/// A null weapon keeps the current one. The old instance's ammo goes back to the inventory
		/// before it is destroyed; a copy of the given weapon is made, placed at the weapon bone
		/// and filled up to its maximum from the inventory. UpdateAnimator pushes the new WeaponID
		/// at once.
		/// </summary>
		private void SetCurrentWeapon(Weapon weapon)
		{
			if(weapon == null)
			{
				return;
			}
			if(currentWeapon != null)
			{
				m_Inventory.AddBullets(currentWeapon.weaponID, currentWeapon.WeaponAmmo);
				currentWeapon.OnReloading -= ReloadHandler;
				Destroy(currentWeapon.gameObject);
			}

			GameObject newWeapon = Instantiate(weapon.gameObject);
			currentWeapon = newWeapon.GetComponent<Weapon>();
			currentWeapon.OnReloading += ReloadHandler;
			currentWeapon.OnStaminaConsuming += ConsumeStamina;
			currentWeapon.transform.SetParent(boneForWeapons);
			currentWeapon.transform.localPosition = Vector3.zero;
			currentWeapon.transform.localRotation = new Quaternion();
			int bullets = m_Inventory.TakeBullets(currentWeapon.weaponID, currentWeapon.maxWeaponAmmo);
			currentWeapon.WeaponAmmo = bullets;
			UpdateAnimator(Vector3.zero);
		}

		void ConsumeStamina()
		{
			staminaParam -= currentWeapon.staminaConsuming;
		}

		void ReloadHandler()
		{
			StartCoroutine(ReloadWeapon());
		}

		/// <summary>
		/// Waits the weapon's reload time and then refills from the inventory, giving up if a
		/// different weapon was equipped during the wait.
		/// </summary>
		public IEnumerator ReloadWeapon()
		{
			Weapon weapon = currentWeapon;
			reloading = true;
			currentWeapon.reloading = true;
			yield return new WaitForSeconds(currentWeapon.reloadingTime);
			if(weapon != currentWeapon)
				yield break;
			int bullets = m_Inventory.TakeBullets(currentWeapon.weaponID, currentWeapon.maxWeaponAmmo);
			currentWeapon.WeaponAmmo = bullets;
			reloading = false;
			currentWeapon.reloading = false;
		}

        /// <summary>
        /// Unarmed or melee attacks go through the animator; other weapons fire through StartAttack
        /// with the current strength.
        /// </summary>
        public void Attake()
        {
			if(currentWeapon.weaponID == Weapon.WeaponID.noWeapon || currentWeapon is MeeleeWeapon)
			{
				Attake(1);
			}
			else
            {
				currentWeapon.StartAttack(strangthParam);
				m_Animator.SetBool(_hashAttack, true);
			}
        }

        public void StopAttake()
        {
			if(currentWeapon.weaponID == Weapon.WeaponID.noWeapon)
			{
				Attake(0);
			}
			else
			{
				currentWeapon.StopAttack();
				m_Animator.SetBool(_hashAttack, false);
			}
		}

		private int _enterCarTrigger;
		private int _enterCarTriggerMirror;
		private int _enterCarTriggerForced;
		private int _exitCarTrigger;
		private int _pickUpObject;
		private int _throwObject;
		private int _pickedUpObject;
		private int _hashFightingMultiplier;
		private int _throwShield;
		private int _takeShied;
		private int _hashKickingLeftLeg;
		private int _hashKickingRightLeg;
		private int _hashBackward;
		private int _hashStepLeft;
		private int _hashStepRight;


		private void UpdateAnimatorStringToHash()
		{
			_hashAttack = Animator.StringToHash("Attack");
			_hashJumpLeg = Animator.StringToHash("JumpLeg");
			_hashJump = Animator.StringToHash("Jump");
			_hashCrouch = Animator.StringToHash("Crouch");
			_hashOnGround = Animator.StringToHash("OnGround");
			_hashTurn = Animator.StringToHash("Turn");
			_hashForward = Animator.StringToHash("Forward");
			_hashReload = Animator.StringToHash("Reload");
			_hashWeaponID = Animator.StringToHash("WeaponID");
			_hashFlyMode = Animator.StringToHash("FlyMode");
			_hashClimbing = Animator.StringToHash("Climbing");
			_enterCarTrigger = Animator.StringToHash("EnterInCar");
			_enterCarTriggerMirror = Animator.StringToHash("EnterInCarMirror");
			_enterCarTriggerForced = Animator.StringToHash("EnterInCarForced");
			_exitCarTrigger = Animator.StringToHash("ExitFromCar");
			_pickUpObject = Animator.StringToHash("PickUpObject");
			_throwObject = Animator.StringToHash("ThrowObject");
			_pickedUpObject = Animator.StringToHash("PickedUpObject");
			_throwShield = Animator.StringToHash("ThrowShield");
			_takeShied = Animator.StringToHash("TakeShield");
			_hashKickingLeftLeg = Animator.StringToHash("KickingLeftLeg");
			_hashKickingRightLeg = Animator.StringToHash("KickingRightLeg");
			_hashBackward = Animator.StringToHash("Backward");
			_hashStepLeft = Animator.StringToHash("StepLeft");
			_hashStepRight = Animator.StringToHash("StepRight");
			_hashFightingMultiplier = Animator.StringToHash("FightingMultiplier");
		}

		/// <summary>
		/// Expects an AICharacter on the same object and creates a magic ball only when an attack
		/// target exists.
		/// </summary>
		private void OnCreateMagicBall()
		{
            Transform target = GetComponent<AICharacter>().AttackTarget;

			MagicAttack ma = GetComponentInChildren<MagicAttack>();
            if (ma && target)
			{
				ma.OnCreateMagicBall();
			}
		}

		private void OnThrowMagicBall()
		{
			Transform target = GetComponent<AICharacter>().AttackTarget;
			if(target == null)
			{
				return;
			}

			MagicAttack ma = GetComponentInChildren<MagicAttack>();
			if(ma)
			{
				ma.OnThrowMagicBall(target.GetComponent<CharLife>());
			}
		}

		/// <summary>
		/// Clears pending kick and step triggers so they do not fire once the character is posed
		/// again.
		/// </summary>
		public void ResetAnimationWithRagDolled()
        {
			m_Animator.ResetTrigger(_hashKickingLeftLeg);
			m_Animator.ResetTrigger(_hashKickingRightLeg);
			m_Animator.ResetTrigger(_hashBackward);
			m_Animator.ResetTrigger(_hashStepLeft);
			m_Animator.ResetTrigger(_hashStepRight);
		}

		public void KickingLeftLeg()
        {
			m_Animator.SetTrigger(_hashKickingLeftLeg);
        }

		public void KickingRightLeg()
		{
			m_Animator.SetTrigger(_hashKickingRightLeg);
		}

		public void Backward()
		{
			m_Animator.SetTrigger(_hashBackward);
		}

		public void StepLeft()
		{
			m_Animator.SetTrigger(_hashStepLeft);
		}

		public void StepRight()
		{
			m_Animator.SetTrigger(_hashStepRight);
		}

		/// <summary>
		/// Knocks this character down when a ragdolled character whose helper allows pushing hits
		/// it and any axis of this character's summed Rigidbody velocity exceeds _forceRagdolled. A
		/// sum of (0.5, 0, 1.2) against the default 1 triggers it through z. It is skipped for its
		/// own parts, and when already ragdolled or its own helper allows pushing.
		/// </summary>
		private void OnCollisionEnter(Collision collision)
        {
            Transform anotherCollisionRoot = collision.transform.root;
			if(anotherCollisionRoot == transform)
            {
				return;
            }
			if(!GetComponent<RagdollHelper>() || GetComponent<RagdollHelper>().ragdolled || GetComponent<RagdollHelper>().AccessPushNPC())
			{
				return;
			}
			GTAThirdPersonCharacter otherCharacter = anotherCollisionRoot.GetComponent<GTAThirdPersonCharacter>();
			if(otherCharacter && otherCharacter.GetComponent<RagdollHelper>() && otherCharacter.GetComponent<RagdollHelper>().ragdolled && otherCharacter.GetComponent<RagdollHelper>().AccessPushNPC())
			{
				Vector3 summVelocity = GetSummVeolocity();
				testRagdole = summVelocity;

				if(System.Math.Abs(summVelocity.x) > _forceRagdolled || System.Math.Abs(summVelocity.y) > _forceRagdolled || System.Math.Abs(summVelocity.z) > _forceRagdolled)
				{
					GetComponent<RagdollHelper>().ragdolled = true;
					ResetAnimationWithRagDolled();
				}
			}
		}

		[SerializeField]
		private float _forceRagdolled = 1f;
		/// <summary>
		/// Last summed velocity from OnCollisionEnter, exposed in the inspector.
		/// </summary>
		public Vector3 testRagdole;

		/// <summary>
		/// Adds the velocities of all of this character's Rigidbodies, including any on the root.
		/// </summary>
		private Vector3 GetSummVeolocity()
        {
			Vector3 sumVelocity = Vector3.zero;
			Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
			foreach(Rigidbody rb in rbs)
            {
				sumVelocity += rb.velocity;
            }
			return sumVelocity;
        }

		///////climbing                                                           ///////////////

		private Transform forcedSitInCarOnStart;
		public bool canClimbing = false;
		/// <summary>
		/// Length of both climbing rays and the base for the wall offset in HandleClimbingMovement.
		/// </summary>
		public float climbRadius = 1f;
		public float climbSpeed = 1f;
		public float upperRaycastHeight = 1.7f;
		public float centerRaycastHeight = 1f;
		private bool climbingUp = false;
		private RaycastHit climbingHit;
		private RaycastHit upperClimbingHit;
		private Ray upperRay;
		private Ray centerRay;
		private float resetComboTimer = 0.0f;
		/// <summary>
		/// Seconds after the last Attake before the animator's ResetAttack value reaches zero.
		/// </summary>
		private float resetComboDelay = 3.0f;

		public CharacterFraction characterFraction;
	}
}
