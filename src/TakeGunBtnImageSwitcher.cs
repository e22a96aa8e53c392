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
    }
}
