/*
 * Third-person camera rig that follows a target Rigidbody. Each physics step picks pitch limits
 * and a goal distance from the mode: battle while FightningController lists enemies, aim while
 * TargetImage aim mode is on, otherwise normal. It then eases the current distance toward that
 * goal and pulls back further while an object is carried. A climbing or flying character gets a
 * chase view behind its root; otherwise the rig orbits from input axes. Awake or SetTarget must
 * have cached the root and character for a non-null target, and with no active target the rig
 * adopts one from an enabled GTAThirdPersonUserControl.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;

public class CameraFollowChar : MonoBehaviour
{
    enum CameraMode
    {
        Follow,
        Orbit,
        Battle,
    }

    public Rigidbody target;

    private GTAThirdPersonCharacter targetTPC;

    public static CameraFollowChar inst;

    private Transform _rootTrans;
    private float _distance = 1f;
    private float _lastFOV = 60f;

    private const float _minDistance = 1.5f;
    private const float _maxDistance = 2.5f;
    private const float _battleDistance = 7f;

    private const string _mouseY = "Mouse Y";

    [SerializeField]
    Vector2 offset;

    [Header("OrbitSettings")]
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    public float yMinLimitNormal;
    public float yMaxLimitNormal = 40.0f;
    public float yMinLimitBattle = 20.0f;
    public float yMaxLimitBattle = 80.0f;
    public float yMinLimitAim = -45.0f;
    public float yMaxLimitAim = 45.0f;

    private float x = 0.0f;
    private float y = 0.0f;

    /// <summary>
    /// Pitch bounds in degrees, overwritten every physics step with the normal, battle or aim pair.
    /// </summary>
    private float yMinLimit = -20f;
    private float yMaxLimit = 80f;


    Vector3 axis;


    public bool Fight
    {
        get { return FightningController.Instance && FightningController.Instance.Enemies.Count > 0; }
    }

    CameraMode cameraMode;

    // Use this for initialization
    void Awake()
    {
        inst = this;

        if (target)
        {
            _rootTrans = target.transform.root;
            targetTPC = target.transform.GetComponentInParent<GTAThirdPersonCharacter>();
        }

        // Restored in OnEnable whenever the rig is re-enabled.
        _lastFOV = GetComponentInChildren<Camera>().fieldOfView;
    }


    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        if (target)
        {
            transform.position = target.position - target.transform.forward;
        }

        cameraMode = CameraMode.Follow;
    }

    void OnEnable()
    {
        if (_lastFOV > 0)
            GetComponentInChildren<Camera>().fieldOfView = _lastFOV;
    }


    void FixedUpdate()
    {
        if (target && target.gameObject.activeSelf)
        {
            // fighting control
            yMinLimit = yMinLimitNormal;
            yMaxLimit = yMaxLimitNormal;

            if (Fight)
            {
                yMinLimit = yMinLimitBattle;
                yMaxLimit = yMaxLimitBattle;
                // Each step closes the fraction fixedDeltaTime of the gap: with a 0.02 s step and
                // _distance 2.5, the battle goal of 7 gives 2.5 + 4.5 * 0.02 = 2.59.
                _distance += (_battleDistance - _distance)*Time.fixedDeltaTime;
            }
            else if (TargetImage.IsAimModeOn)
            {
                yMinLimit = yMinLimitAim;
                yMaxLimit = yMaxLimitAim;
                _distance += (_minDistance - _distance)*Time.fixedDeltaTime;
            }
            else
            {
                _distance += (_maxDistance - _distance)*Time.fixedDeltaTime;
            }

            // если в руках тяжелый объект - отдалить камеру назад
            var objPickUpController = target.transform.root.GetComponent<GTAThirdPersonCharacter>().PickUpObjectController;
            if (objPickUpController != null && objPickUpController.PickedObject != null)
            {
                // The goal grows with the held object's mass as mass * 2 / 1650 + 2, so a mass of
                // 1650 gives 4 and a mass of 0 gives 2. Without a held object, the normal case
                // eases toward _maxDistance here a second time in the same step.
                float distance = objPickUpController.PickedObject.GetComponent<Rigidbody>().mass*2/1650 + 3 - 1;
                _distance += (distance - _distance) * Time.fixedDeltaTime;
            }
            else if (!Fight && !TargetImage.IsAimModeOn)
            {
                _distance += (_maxDistance - _distance) * Time.fixedDeltaTime;
            }

            Quaternion rotation = Quaternion.identity;
            Vector3 position = Vector3.zero;

            // Climbing or flying: the rig turns to the root's forward and slides behind it, both
            // blended faster as the character moves faster. The resulting angles are then copied
            // into x and y so orbiting resumes from them.
            if (targetTPC.IsClimbing || targetTPC.IsFlying)
            {
                transform.forward = Vector3.Lerp(transform.forward, _rootTrans.transform.forward, Time.fixedDeltaTime * 12 * Mathf.Clamp(targetTPC.velocity.magnitude * 0.1f, 0, 1));
                transform.position = Vector3.Lerp(transform.position, target.position - _rootTrans.transform.forward * _distance + Vector3.up * offset.y + _rootTrans.transform.right * offset.x, Time.fixedDeltaTime * 12 * Mathf.Clamp(targetTPC.velocity.magnitude, 0, 1));
                
                x = transform.eulerAngles.y;
                y = transform.eulerAngles.x;
            }
            else
            {
                // Yaw takes 3 degrees per unit of the Horizontal axis plus Mouse X scaled by
                // xSpeed * 0.02; pitch is then limited to the current mode's range.
                x += CrossPlatformInputManager.GetAxis("Horizontal") * 3 + CrossPlatformInputManager.GetAxis("Mouse X") * xSpeed * 0.02f;
                y -= CrossPlatformInputManager.GetAxis(_mouseY) * ySpeed * 0.02f;

                y = ClampAngle(y, yMinLimit, yMaxLimit);

                rotation = Quaternion.Euler(y, x, 0);
                // Places the camera _distance units behind the target along the view direction.
                position = rotation * new Vector3(0.0f, 0.0f, -_distance) + target.position;

                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 15 * Time.deltaTime);
                transform.position = Vector3.Lerp(transform.position,
                    position + Vector3.up*offset.y + transform.right*offset.x, 15*Time.deltaTime);
            }
        }
        else
        {
            // No usable target: adopt the second Rigidbody found under a qualifying controller.
            // The loop does not stop at a match, so the last one found wins.
            foreach (var userControl in FindObjectsOfType<GTAThirdPersonUserControl>())
            {
                if (userControl != null && userControl.enabled && userControl.transform.GetComponentsInChildren<Rigidbody>().Length > 1)
                {
                    SetTarget(userControl.transform.GetComponentsInChildren<Rigidbody>()[1]);
                }
            }
        }
    }

    public void SetTarget(Rigidbody target)
    {
        this.target = target;

        if (target)
        {
            _rootTrans = target.transform.root;

            targetTPC = target.transform.GetComponentInParent<GTAThirdPersonCharacter>();
        }
    }

    /// <summary>
    /// Wraps once by 360 when beyond ±360, then clamps: 370 with limits -20..80 becomes 10.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
