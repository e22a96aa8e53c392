using UnityEngine;

// Removes its object when a quest ends (kept subscribed while inactive).
public class IsQuestCompleteThenDestroyGO : MonoBehaviour
{
    void Awake()
    {
        GTAQuestSystem.OnQuestCompleted += QuestCompleted;
    }

    void OnDestroy()
    {
        GTAQuestSystem.OnQuestCompleted -= QuestCompleted;
    }

    void QuestCompleted(bool result)
    {
        if (this)
            Destroy(gameObject);
    }
}
