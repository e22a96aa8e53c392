/*
 * Runs the slot-machine game. A spin charges the stake and starts every Barrel for a random time;
 * after the longest one plus half a second, it reads the numbers on the centre line and pays
 * prizes. Events tell UI and quests about entering, leaving, stake changes, wins, losses, and the
 * start and end of a spin. Show must run before a spin, because it activates the panel and only
 * then collects the barrels and elements. Gold goes through AchievementsManager, and winMoney
 * tracks the net total for the current visit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Text;

public class CasinoController : MonoBehaviour
{
    public RectTransform casinoPanel;
     
    #region

    public event Action<int, int> OnWonMoney;
    public event Action<int, int> OnLostMoney;
    public event Action OnEnterCasino;
    public event Action OnLeaveCasino;
    public event Action StartGame;
    public event Action EndGame;
    public event Action<int> OnChangeRate;

    #endregion

    public static CasinoController Instance;

    BarrelElement[] allElements;

    Barrel[] barrels;

    /// <summary>
    /// Стандартная ставка
    /// </summary>
    public int startRate = 100;

    /// <summary>
    /// Минимальная ставка
    /// </summary>
    public int minRate = 50;

    /// <summary>
    /// Максимальная ставка
    /// </summary>
    public int maxRate = 500;

    /// <summary> 
    /// Числа, которые находятся в данный момент по центру
    /// </summary>
    int[] centerElementsNumbers = new int[5];

    /// <summary>
    /// The current stake, moved in steps of 25 between minRate and maxRate.
    /// </summary>
    int rate;

    public bool debug;

    /// <summary>
    /// Net gold won in this casino visit; Show resets it, and it is passed to OnWonMoney and
    /// OnLostMoney listeners.
    /// </summary>
    int winMoney;

    float timeToCheck;

    #region Sounds

    public AudioClip startSound;
    public AudioClip rollSound;
    public AudioClip errorSound;
    public AudioClip wonSound;
    public AudioClip lostSound;

    #endregion

    #region Language

    string winMessage = "You win money";
    string lostMessage = "You lost money";
    string adsMessage = "Would you watch an ad to double your winning?";

    #endregion

    void Awake()
    {
        Instance = this;
    }


    // Use this for initialization
    void Start()
    {
        rate = startRate;

        if (!PlayerPrefs.HasKey("BonusDate"))
        {
            PlayerPrefs.SetString("BonusDate", "2014-01-01");
        }
    }



    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator _checkElements(float time)
    {
        // The wait uses real time, so a paused timeScale does not stall the result.
        yield return new WaitForSecondsRealtime(time + 0.5f);

        BarrelElement[] centerElements = new BarrelElement[5];

        int i = 0;
        foreach(var e in allElements)
        {
            // Cells resting exactly at y 0 form the centre line, one per slot of centerElements.
            if(e.transform.localPosition.y == 0)
            {
                centerElements[i] = e;
                i++;
            }
        }

        // заполняем числами
        i = 0;
        foreach(var e in centerElements)
        {
            centerElementsNumbers[i] = int.Parse(e.name);
            i++;
        }

        // группируем по числам
        var groups = centerElementsNumbers.GroupBy(v => v);
        // Each group of equal numbers pays on its own. With stake 100, a pair pays 150, three pay
        // 200, four pay 500 and five pay 2000, while two pairs pay 150 twice.
        foreach(var v in groups)
        {
            int prize = 0;
            if (v.Count() == 2)
            {
                prize = rate + rate/2;
                SoundPlayer.Instance.Play(wonSound);
            }
            else if (v.Count() == 3)
            {
                prize = rate * 2;
                SoundPlayer.Instance.Play(wonSound);
            }
            else if (v.Count() == 4)
            {
                prize = rate * 5;
                SoundPlayer.Instance.Play(wonSound);
            }
            else if (v.Count() == 5)
            {
                prize = rate * 20;
                SoundPlayer.Instance.Play(wonSound);
            }
            else if (groups.Count() == centerElementsNumbers.Length)
            {
                SoundPlayer.Instance.Play(lostSound);
            }

            if(prize > 0)
            {
                Win(prize);
            }
        }

        if (EndGame != null)
        {
            EndGame();
        }

        yield return null;
    }

    public void CheckElements(float time)
    {
        if (StartGame != null)
        {
            StartGame();
        }

        SoundPlayer.Instance.Play(startSound);
        SoundPlayer.Instance.Play(rollSound);
        StartCoroutine(_checkElements(time));
    }

    public void Show()
    {
        casinoPanel.gameObject.SetActive(true);
        winMoney = 0;

        if (OnEnterCasino != null)
            OnEnterCasino();


        // This runs after the panel is activated, because FindObjectsOfType skips inactive
        // objects.
        barrels = FindObjectsOfType<Barrel>();
        allElements = FindObjectsOfType<BarrelElement>();
    }

    public void Close()
    {
        casinoPanel.gameObject.SetActive(false);

        if (OnLeaveCasino != null)
            OnLeaveCasino();
    }

    public void AddRate()
    {
        // Starting from 100, presses go to 125, 150 and so on, stopping at 500, because the check
        // fails once rate equals maxRate.
        if (rate < maxRate)
            rate += 25;

        OnChangeRate(rate);
    }

    public void RemoveRate()
    {
        if (rate > minRate)
            rate -= 25;

        OnChangeRate(rate);
    }

    /// <summary>
    /// Grants 500 gold at most once per calendar day by comparing today's date with the stored
    /// BonusDate, which Start seeds with a fixed past value.
    /// </summary>
    public void GetBonus()
    {
        string str = string.Format("{0:D4}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        DateTime time = DateTime.Parse(str);

        if ((DateTime.Parse(PlayerPrefs.GetString("BonusDate")) < time))
        {
            AchievementsManager.AddGold(500);

            string res = string.Format("{0:D4}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            PlayerPrefs.SetString("BonusDate", res);
        }
    }

    public void Lost(int lost)
    {
        AchievementsManager.RemoveGold(lost);
        winMoney -= lost;

        if (OnLostMoney != null)
            OnLostMoney(lost, winMoney);
    }

    /// <summary>
    /// Credits the gold and offers a rewarded ad. Watching the ad calls Win again with increased
    /// set to true, which pays the same amount once more and makes no further offer.
    /// </summary>
    public void Win(int win, bool increased = false)
    {
        AchievementsManager.AddGold(win);
        winMoney += win;

        if (OnWonMoney != null)
            OnWonMoney(win, winMoney);

        UINotification.ShowNotification(null, XLocalization.Get(winMessage) + ": " + win.ToString(), 3, true, null, UINotificationParameters.TopSmall);

        if(!increased && AdsManager.IsReadyRewardedVideoStatic())
        {
            DialogWindow.Show(XLocalization.Get(adsMessage), () =>
            {
                MediatorUnityAnalytics.ClickButton("RV_offer_Casino_double_reward");
                MediatorUnityAnalytics.OfferRewardedVideo();

                AdsManager.Instance.ShowRewardedVideo(() =>
                {
                    MediatorUnityAnalytics.ClickButton("RV_Casino_double_reward");
                    MediatorUnityAnalytics.ShowRewardedVideo();
                    Win(win, true);

                    MediatorUnityAnalytics.CasinoRewardedVideo();
                });
            }, null);
        }
    }

    public void PlayButton()
    {
        // In debug mode, the player gets 500 gold whenever the balance drops under 100.
        if (debug && AchievementsManager.CurrentGold < 100) 
        {
            AchievementsManager.AddGold(500);
        }

        if(AchievementsManager.CurrentGold < rate)
        {
            SoundPlayer.Instance.Play(errorSound);
            return;
        }

        // The stake is charged before the spin, so winMoney dips by the stake and a later prize is
        // counted against it.
        Lost(rate);

        float time = 0;
        // The result check waits for the slowest barrel, whose random time falls between 0.5 and 7
        // seconds.
        foreach(var b in barrels)
        {
           float t = b.Play();
            if(t > time)
            {
                time = t;
            }
        }

        CheckElements(time);
    }
}
