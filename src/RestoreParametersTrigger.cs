/*
 * Offers a rewarded video when the player enters this trigger, with a cooldown of _limitTime
 * seconds. A watched video restores health and/or stamina according to the serialized flags. The
 * flow matches CinimaTrigger, except that the reward callback also reports the player's health and
 * stamina to analytics and falls back to the EateryJob quest.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestoreParametersTrigger : MonoBehaviour {
	float _lastTime;

    [SerializeField] private bool _restoreHealth;
    [SerializeField] private bool _restoreStamina;
    [SerializeField] private string _message;
    [SerializeField] private string _messageWithAds;
    [SerializeField] private float _limitTime = 30;

	void OnTriggerEnter(Collider c)
	{
        if (c.transform.root == CharParameters_Kostil.inst.transform)
        if (Time.time - _lastTime >= _limitTime || _lastTime == 0)
        {
            _lastTime = Time.time;

            if(!AdsManager.IsInternetConection() || !AdsManager.IsReadyRewardedVideoStatic())
            {
                AlertWindow.Show("not_connection");
                return;
            }

            DialogWindow.Show(XLocalization.Get(_messageWithAds), OnAccept);
        }
	}

    void OnAccept()
    {
        MediatorUnityAnalytics.ClickButton("RV_offer_restore_trigger");
        MediatorUnityAnalytics.OfferRewardedVideo();
        AdsManager.Instance.ShowRewardedVideo(()=>{
            MediatorUnityAnalytics.ClickButton("RV_restore_trigger");
            MediatorUnityAnalytics.ShowRewardedVideo();
            var characterMovement = CharParameters_Kostil.inst.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
            var charLife = CharParameters_Kostil.inst.GetComponent<CharLife>();
            if (charLife != null && characterMovement != null)
            {
                if (_restoreHealth)
                {
                    // Values are logged before each restore, so analytics gets the values from
                    // before the reward; when both flags are set, the stamina report already sees
                    // health restored.
                    MediatorUnityAnalytics.OpenHotdog((int)charLife.currentHealth, (int)characterMovement.staminaParam);
                    charLife.RestoreHealth();
                }

                if (_restoreStamina)
                {
                    MediatorUnityAnalytics.OpenIcecream((int)charLife.currentHealth, (int)characterMovement.staminaParam);
                    characterMovement.staminaParam = characterMovement.staminaMaxParam;
                }
            }

            // A BaseQuest on this object takes priority over the quest on the first EateryJob
            // found.
            if (GetComponent<BaseQuest>())
                GetComponent<BaseQuest>().Completed(true);
            else
            if(FindObjectOfType<EateryJob>() != null)
            FindObjectOfType<EateryJob>().GetComponent<BaseQuest>().Completed(true);
        });
    }
}
