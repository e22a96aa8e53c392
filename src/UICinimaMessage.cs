/*
 * A yes/no prompt that pauses the app while it is shown. Yes requests a rewarded video whose
 * callback restores health and/or stamina according to the flags; both buttons unpause the app and
 * destroy the prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICinimaMessage : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnViewCinima;

    public bool restoreHealth;
    public bool restoreStamina;
    public Text questionText;

    public void Setup (string text)
    {
        questionText.text = XLocalization.Get (text);
        AppInfo.Instance.Pause = true;
    }

    public  void OnClickYes ()
    {
        AdsManager.Instance.ShowRewardedVideo(()=>{
            MediatorUnityAnalytics.ClickButton("RV_Cinima");
            MediatorUnityAnalytics.ShowRewardedVideo();
            var characterMovement = CharParameters_Kostil.inst.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
            var charLife = CharParameters_Kostil.inst.GetComponent<CharLife>();
            if (charLife != null && characterMovement != null)
            {
                if (restoreHealth)
                {
                    charLife.RestoreHealth();
                }

                if (restoreStamina)
                {
                    characterMovement.staminaParam = characterMovement.staminaMaxParam;
                }
            }
        });

        // These lines run as soon as ShowRewardedVideo returns, without waiting for the reward
        // callback, so OnViewCinima fires whether or not the video is watched.
        OnViewCinima.Invoke();
        AppInfo.Instance.Pause = false;
        Destroy (gameObject);
    }

    public void OnClickExit ()
    {
        AppInfo.Instance.Pause = false;
        Destroy (gameObject);
    }
}
