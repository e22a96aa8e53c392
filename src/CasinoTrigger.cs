/*
 * Asks a player-controlled character that enters the trigger whether to open the casino. On
 * confirm, it reports level and gold to analytics and shows CasinoController.
 */
using UnityEngine;
using UnityEngine.UI;

public class CasinoTrigger : MonoBehaviour
{

    public string question = "Go to casino?";



    void OnTriggerEnter(Collider c)
    {
        // Only a collider carrying an enabled GTAThirdPersonUserControl counts as the player.
        if (c.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl>()
            && c.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl>().enabled)
        {
            DialogWindow.Show(XLocalization.Get(question), ShowPanel, null);
        }

    }

    void OnTriggerExit(Collider c)
    {
    }

    void ShowPanel()
    {
        MediatorUnityAnalytics.OpenCasino(AchievementsManager.CurrentLvl, AchievementsManager.CurrentGold);
        CasinoController.Instance.Show();
    }
}
