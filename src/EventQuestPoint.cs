using UnityEngine;

// A place where event quests of the listed types may spawn.
public class EventQuestPoint : MonoBehaviour
{
    public enum EventQuestTypeAvailable { Fight, Fire, Race }

    public EventQuestTypeAvailable[] questType = new EventQuestTypeAvailable[0];
}
