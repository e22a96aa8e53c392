/*
 * Keeps a UI button's sprite matched to the player's weapon by polling every half second, with the
 * first poll 0 to 1 seconds after start. Until a Player-tagged object with a
 * GTAThirdPersonCharacter is found, polls only search for it and leave the sprite alone. After
 * that, the fire sprite shows for an active, non-hand weapon and the fist sprite shows otherwise,
 * including when no weapon is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class FireBtnAutoImage : MonoBehaviour
{
    [SerializeField]
    Sprite _fistIcon;
    [SerializeField]
    Sprite _fireIcon;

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
            if(GameObject.FindGameObjectWithTag("Player") && GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>())
            {
                _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
            }
        }
        else
        {
            if (_playerPersonal.currentWeapon && _playerPersonal.currentWeapon.weaponID != Weapon.WeaponID.hand && _playerPersonal.isActiveAndEnabled)
            {
                _btnImage.sprite = _fireIcon;
            }
            else
            {
                _btnImage.sprite = _fistIcon;
            }
        }
    }
}
