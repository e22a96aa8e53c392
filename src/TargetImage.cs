/*
 * Drives the aiming crosshair image and a LineRenderer aim line for the player, and publishes a
 * static aim-mode flag that other scripts read. A poll every 0.3 seconds first finds the player
 * and subscribes to its manual late-update event, then picks a state. With an active ranged
 * weapon, aim mode is on: the crosshair shows when there is no battle target, and when there is
 * one the line is drawn from the weapon's fire spot. Otherwise the crosshair and line are hidden
 * and aim mode is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetImage : MonoBehaviour
{
    Image _image;
    LineRenderer _line;

    UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter _playerPersonal;
    UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl _playerUserController;

    Transform _fireSpot;

    /// <summary>
    /// The flag is static, so it reflects the last TargetImage instance to poll;
    /// GTAThirdPersonUserControl reads it to decide how the character turns.
    /// </summary>
    private static bool _isAimModeOn = false;

    public static bool IsAimModeOn
    {
        get
        {
            return _isAimModeOn;
        }
    }

    private void Start()
    {
        _image = GetComponent<Image>();
        _line = GetComponent<LineRenderer>();
        InvokeRepeating("Work", 0, 0.3f);
    }

    private void OnDestroy()
    {
        if (_playerPersonal != null)
        {
            _playerPersonal.charManualLateUpdateEvent -= ManualLateUpdate;
        }
    }

    void ManualLateUpdate()
    {
        // Called through charManualLateUpdateEvent, so the line tracks the fire spot, 30 units
        // along its forward axis, on every raise rather than every poll. A null fire spot leaves
        // the line as the last poll collapsed it.
        if (_fireSpot != null)
        {
            _line.SetPosition(0, _fireSpot.position);
            _line.SetPosition(1, _fireSpot.position + _fireSpot.forward * 30f);
        }
    }

    private void Work()
    {
        if (_playerPersonal == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") && GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>())
            {
                _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
                _playerPersonal.charManualLateUpdateEvent += ManualLateUpdate;
                _playerUserController = _playerPersonal.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl>();
            }
        }
        else
        {
            if (_playerPersonal.currentWeapon && _playerPersonal.currentWeapon is RangedWeapon && _playerPersonal.isActiveAndEnabled)
            {
                _isAimModeOn = true;

                if (_playerUserController.BattleTarget == null)
                {
                    _image.enabled = true;
                    _line.SetPosition(0, Vector3.zero);
                    _line.SetPosition(1, Vector3.zero);
                    _fireSpot = null;
                }
                else
                {
                    _image.enabled = false;
                    _fireSpot = (_playerPersonal.currentWeapon as RangedWeapon).fireSpot;
                }
            }

            else
            {
                _line.SetPosition(0, Vector3.zero);
                _line.SetPosition(1, Vector3.zero);
                _fireSpot = null;
                _image.enabled = false;
                _isAimModeOn = false;
            }
        }
    }
}
