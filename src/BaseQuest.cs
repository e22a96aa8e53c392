using UnityEngine;

// A quest root: its parts call Completed(result) to end it.
public class BaseQuest : MonoBehaviour
{
    [System.NonSerialized] public bool ended;

    protected virtual void OnEnable()
    {
        if (!ended)
            GTAQuestSystem.inst.currentQuest = this;
    }

    public void Completed(bool result)
    {
        GTAQuestSystem.inst.EndQuest(this, result, true);
    }

    public virtual void OnEnd(bool result)
    {
    }
}
