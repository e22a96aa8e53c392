/*
 * Drives the casino panel's buttons and texts from CasinoController events. StartGame and EndGame
 * bracket a spin, and every button is ignored while a spin runs; the money and stake texts refresh
 * as events arrive. While enabled, it keeps AppInfo's pause on, and only the close button releases
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CasinoUI : MonoBehaviour
{
    public Button playButton;
    public Text rateText;
    public Text moneyText;
    public Text wonText;

    bool isPlaying;

    /// <summary>
    /// These subscriptions need CasinoController.Instance, which that controller sets in Awake.
    /// </summary>
    private void OnEnable()
    {
        CasinoController.Instance.OnChangeRate += OnChangeRate;
        CasinoController.Instance.OnEnterCasino += OnEnterCasino;
        CasinoController.Instance.OnLeaveCasino += OnLeaveCasino;
        CasinoController.Instance.OnLostMoney += OnLostMoney;
        CasinoController.Instance.OnWonMoney += OnWonMoney;
        CasinoController.Instance.StartGame += StartGame;
        CasinoController.Instance.EndGame += EndGame;
    }

    private void OnDisable()
    {
        CasinoController.Instance.OnChangeRate -= OnChangeRate;
        CasinoController.Instance.OnEnterCasino -= OnEnterCasino;
        CasinoController.Instance.OnLeaveCasino -= OnLeaveCasino;
        CasinoController.Instance.OnLostMoney -= OnLostMoney;
        CasinoController.Instance.OnWonMoney -= OnWonMoney;
        CasinoController.Instance.StartGame -= StartGame;
        CasinoController.Instance.EndGame -= EndGame;
    }

    private void OnDestroy()
    {
        CasinoController.Instance.OnChangeRate -= OnChangeRate;
        CasinoController.Instance.OnEnterCasino -= OnEnterCasino;
        CasinoController.Instance.OnLeaveCasino -= OnLeaveCasino;
        CasinoController.Instance.OnLostMoney -= OnLostMoney;
        CasinoController.Instance.OnWonMoney -= OnWonMoney;
        CasinoController.Instance.StartGame -= StartGame;
        CasinoController.Instance.EndGame -= EndGame;
    }

    void EndGame()
    {
        isPlaying = false;
    }

    void StartGame()
    {
        isPlaying = true;
        MediatorUnityAnalytics.CasinoStartSpinButton(AchievementsManager.CurrentGold);
    }

    // Update is called once per frame
    void Update()
    {
        // The pause is set every frame, so it stays on even if something clears it in between.
        AppInfo.Instance.Pause = true;
	}

  

    void OnWonMoney(int count, int sessionCount)
    {
        UpdateMoneyText();
        // Shows the prize of this win, not the session total.
        wonText.text = count.ToString();
        MediatorUnityAnalytics.CasinoWonMoney(count);
    }

    void OnLostMoney(int count, int sessiconCount)
    {
        UpdateMoneyText();
        // A loss is the stake, shown with a minus sign.
        wonText.text = "-" + count.ToString();
        MediatorUnityAnalytics.CasinoLostMoney(count);
    }

    void OnLeaveCasino()
    {
        
    }

    void OnEnterCasino()
    {
        UpdateMoneyText();
    }

    void OnChangeRate(int rate)
    {
        rateText.text = rate.ToString();
    }

    void UpdateMoneyText()
    {
        moneyText.text = "" + AchievementsManager.CurrentGold;
        // The balance is also saved under the Money key each time the text refreshes.
        PlayerPrefs.SetInt("Money", AchievementsManager.CurrentGold);
    }

    public void PlayButton_OnClick()
    {
        // Ignored during a spin, so the stake cannot change and a second spin cannot start before
        // EndGame.
        if (isPlaying)
            return;


        CasinoController.Instance.PlayButton();
    }

    public void PlusButton_OnClick()
    {
        if (isPlaying)
            return;
        CasinoController.Instance.AddRate();
    }

    public void MinusButton_OnClick()
    {
        if (isPlaying)
            return;
        CasinoController.Instance.RemoveRate();
    }

    public void CloseButton_OnClick()
    {
        if (isPlaying)
            return;
        // The pause is cleared here because Update sets it again every frame while this component
        // runs.
        AppInfo.Instance.Pause = false;
        CasinoController.Instance.Close();
    }

   
}
