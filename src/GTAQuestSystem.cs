using System;
using UnityEngine;

// Ends quests and tells listeners (arrows, taxi, quest NPCs) how the quest ended.
public class GTAQuestSystem : MonoBehaviour
{
    static GTAQuestSystem _inst;

    public static event Action<bool> OnQuestCompleted;

    public BaseQuest currentQuest;

    public static GTAQuestSystem inst
    {
        get
        {
            if (!_inst)
                _inst = FindObjectOfType<GTAQuestSystem>();
            if (!_inst)
                _inst = new GameObject("GTAQuestSystem").AddComponent<GTAQuestSystem>();
            return _inst;
        }
    }

    void Awake()
    {
        _inst = this;
    }

    // Ends the current quest from outside (e.g. its NPC died).
    public void QuestCompletedInter(bool result, bool destroyQuest)
    {
        EndQuest(currentQuest, result, destroyQuest);
    }

    public void EndQuest(BaseQuest quest, bool result, bool destroyQuest)
    {
        if (quest == null || quest.ended)
            return;
        quest.ended = true;
        if (currentQuest == quest)
            currentQuest = null;
        if (OnQuestCompleted != null)
            OnQuestCompleted(result);
        quest.OnEnd(result);
        if (destroyQuest)
            Destroy(quest.gameObject);
    }
}
