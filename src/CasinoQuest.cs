/*
 * Turns casino results into a quest outcome on the BaseQuest beside it. The quest succeeds once
 * net session winnings reach wonCount, and fails when the player leaves the casino.
 */
using UnityEngine;

[RequireComponent(typeof(BaseQuest))]
public class CasinoQuest : MonoBehaviour
{
    BaseQuest baseQuest;
	public int wonCount;

    void Awake()
    {
        baseQuest = GetComponent<BaseQuest>();
    }

    /// <summary>
    /// CasinoController sets Instance in its Awake, so that object must exist before this component
    /// is enabled.
    /// </summary>
    void OnEnable()
    {
        CasinoController.Instance.OnWonMoney += WonMoney;
        CasinoController.Instance.OnLostMoney += LostMoney;
        CasinoController.Instance.OnLeaveCasino += LeaveCasino;
    }

    void OnDisable()
    {
        CasinoController.Instance.OnWonMoney -= WonMoney;
        CasinoController.Instance.OnLostMoney -= LostMoney;
        CasinoController.Instance.OnLeaveCasino -= LeaveCasino;
    }

    void OnDestroy()
    {
        CasinoController.Instance.OnWonMoney -= WonMoney;
        CasinoController.Instance.OnLostMoney -= LostMoney;
        CasinoController.Instance.OnLeaveCasino -= LeaveCasino;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void WonMoney(int count, int sessionCount)
    {
		// sessionCount is net of stakes, so a 100 stake followed by a 150 prize gives 50.
		if (sessionCount >= wonCount)
		{
			Debug.Log (sessionCount);
			baseQuest.Completed (true);
		}
	}

    public void LostMoney(int count, int sessionCount)
    {
		Debug.Log (sessionCount);
    }

    public void LeaveCasino()
    {
        baseQuest.Completed(false);
    }
}
