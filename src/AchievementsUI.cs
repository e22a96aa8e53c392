/*
 * Opens the profile window and fills it with the level and gold from AchievementsManager. Instance
 * holds whichever copy woke last.
 */
using UnityEngine;
using UnityEngine.UI;

// The player's profile window (scene UI).
public class AchievementsUI : MonoBehaviour
{
    public static AchievementsUI Instance;

    public GameObject profileWindow;
    public Text levelText;
    public Text goldText;


    void Awake()
    {
        Instance = this;
    }

    public void ShowProfileWindow()
    {
        // Each UI part is optional, and unassigned ones are skipped.
        if (profileWindow)
            profileWindow.SetActive(true);
        if (levelText)
            levelText.text = AchievementsManager.CurrentLvl.ToString();
        if (goldText)
            goldText.text = AchievementsManager.CurrentGold.ToString();
    }
}
