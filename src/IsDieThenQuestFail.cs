/*
 * Listens to the NPC hub's death event from Awake until destroy and, while enabled, calls the
 * quest system's QuestCompletedInter(false, true) when the CharLife that died is this object's
 * own.
 */
using UnityEngine;

// Fails the current quest when this NPC dies.
public class IsDieThenQuestFail : MonoBehaviour
{
    CharLife charLife;
    NPCEventMaster master;

    void Awake()
    {
        charLife = GetComponent<CharLife>();
        master = NPCEventMaster.Instance;
        master.OnNPCDied += OnNPCDied;
    }

    void OnDestroy()
    {
        if (master)
            master.OnNPCDied -= OnNPCDied;
    }

    void OnNPCDied(CharLife dead)
    {
        if (this && enabled && dead == charLife)
            GTAQuestSystem.inst.QuestCompletedInter(false, true);
    }
}
