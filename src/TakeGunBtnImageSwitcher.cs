/*
 * Sets a button's sprite to an icon for the player's current weapon type, polling every half
 * second after a first delay of 0 to 1 seconds. Polls made before the Player-tagged character is
 * found only search for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TakeGunBtnImageSwitcher : MonoBehaviour
{
    [SerializeField]
    Sprite _defIcon;
    [SerializeField]
    Sprite _knifeIcon;
    [SerializeField]
    Sprite _pistolIcon;
    [SerializeField]
    Sprite _shotgunIcon;
    [SerializeField]
    Sprite _automateIcon;
    [SerializeField]
    Sprite _rocketlunchIcon;
    [SerializeField]
    Sprite _molotovlunchIcon;

    UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter _playerPersonal;
    Image _btnImage;

    private void Start()
    {
        _btnImage = GetComponent<Image>();
        InvokeRepeating("Work", Random.value, 0.5f);
    }

    private void Work()
    {
        if (_playerPersonal == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") && GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>())
            {
                _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
            }
        }
        else
        {
            // Each listed weapon ID maps to its own serialized sprite, and hand or any unlisted ID
            // falls back to the default icon. currentWeapon is read directly here, so it needs to
            // be non-null whenever the player is cached.
            switch (_playerPersonal.currentWeapon.weaponID)
            {
                case Weapon.WeaponID.knife: _btnImage.sprite = _knifeIcon; break;
                case Weapon.WeaponID.pistol: _btnImage.sprite = _pistolIcon; break;
                case Weapon.WeaponID.shotgun: _btnImage.sprite = _shotgunIcon; break;
                case Weapon.WeaponID.automatic: _btnImage.sprite = _automateIcon; break;
                case Weapon.WeaponID.rocketgun: _btnImage.sprite = _rocketlunchIcon; break;
                case Weapon.WeaponID.molotov: _btnImage.sprite = _molotovlunchIcon; break;
                default: _btnImage.sprite = _defIcon; break;
            }
        }
    }
}
