/*
 * On enable, fills an image with the player's progress between the current and next level
 * thresholds; for example, thresholds 100 and 250 with 175 experience give 75 / 150 = 0.5.
 */
using UnityEngine;
using System.Linq;

public class ImageCurExp : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
	    int nextExpirence = AchievementsManager.PlayerLevels[Mathf.Min(AchievementsManager.CurrentLvl+1 ,98)];
	    int lastExpirence = AchievementsManager.PlayerLevels[Mathf.Min(AchievementsManager.CurrentLvl ,97)];
		GetComponent<UnityEngine.UI.Image>().fillAmount = (float) (CharParameters_Kostil.inst.Expirence - lastExpirence) / (nextExpirence - lastExpirence);
    }
}
