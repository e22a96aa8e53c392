using System;
using UnityEngine;

// A quest spawned by EventQuestSystem at a point whose types include questType.
public class EventQuestBase : BaseQuest
{
    public enum EventQuestType { Fight, Fire, Taxi }

    public EventQuestType questType;
    public string questText;

    public event Action OnEndQuest;

    protected virtual void Start()
    {
        if (EventQuestUI.Instance && !string.IsNullOrEmpty(questText))
            EventQuestUI.Instance.ShowTextUI(XLocalization.Get(questText));
    }

    public override void OnEnd(bool result)
    {
        if (OnEndQuest != null)
            OnEndQuest();
    }
}
