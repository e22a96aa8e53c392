/*
 * Offers the player a rewarded video on entering this trigger; a watched video restores health
 * and/or stamina and completes a quest. OnTriggerEnter checks for the player's root and a
 * cooldown, then checks that an ad is ready, and opens a localized dialog whose accept action is
 * OnAccept. OnAccept logs analytics and hands the reward work to AdsManager as a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class CinimaTrigger : MonoBehaviour
{
    /// <summary>
    /// Holds the instances that are enabled right now: OnEnable adds each one and OnDisable removes
    /// it.
    /// </summary>
    public static List<CinimaTrigger> listCinimas = new List<CinimaTrigger>();
    const string goNameMessage = "UICinimaMessage";
    public UnityEvent OnShowCinima;

    float lastTime;
    public bool restoreHealth;
    UICinimaMessage m_UICinimaMessage;

    public string message;
    [SerializeField] private string _messageWithAds;

    public float limitTime = 30f;
    public bool restoreStamina = true;
    public string goName = goNameMessage;

    void OnEnable ()
    {
        listCinimas.Add (this);
    }

    void OnDisable ()
    {
        listCinimas.Remove (this);
    }

	void OnTriggerEnter(Collider c)
	{
        // The cooldown test only runs for the player's root. A lastTime of 0 means never
        // triggered; otherwise, with limitTime 30 and a last trigger at 10 s, the next dialog can
        // open from 40 s.
        if(c.transform.root == CharParameters_Kostil.inst.transform)
        if (Time.time - lastTime >= limitTime || lastTime == 0)
        {
            // The time is stored before the ad check, so a no-connection alert also starts the
            // cooldown.
            lastTime = Time.time;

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
        MediatorUnityAnalytics.ClickButton("RV_offer_Cinima");
        MediatorUnityAnalytics.OfferRewardedVideo();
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

            // A BaseQuest on this object comes first; otherwise the BaseQuest on the first
            // CinimaJob found in the scene is completed.
            if(GetComponent<BaseQuest>())
                GetComponent<BaseQuest>().Completed(true);
            else
            if(FindObjectOfType<CinimaJob>() != null)
            FindObjectOfType<CinimaJob>().GetComponent<BaseQuest>().Completed(true);
        });
    }

    void OnShowCinimaFromMessage()
    {
        OnShowCinima.Invoke();
    }
}
