using UnityEngine;

// The player's parameters ("kostil": a crutch giving other scripts the player through inst).
public class CharParameters_Kostil : MonoBehaviour
{
    public static CharParameters_Kostil inst;

    public int Expirence
    {
        get { return AchievementsManager.CurrentXP; }
    }

    private void Awake()
    {
        inst = this;
    }
}
