/*
 * Runs a repeating cycle of timed event quests. Update counts down a random cooldown, then
 * SpawnNewEventQuest places one quest prefab at a random on-screen quest point. The quest's
 * OnEndQuest event calls back to restart the cooldown. The _eventQuestActivated flag pauses the
 * countdown while a quest is live, so at most one quest spawned here runs at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventQuestSystem : MonoBehaviour
{
    [SerializeField] private EventQuestBase[] _eventQuestBaseList;
    public EventQuestBase CurrentBaseEventQuest;
    private float _coolDownCurrent;

    public static EventQuestSystem Instance;
    [SerializeField] private GameObject _eventQuestPoints;
    [SerializeField] private EventQuestPoint[] _allEventQuestPoints;

    [SerializeField] private float _coolDownToEventMinimum = 5;
    [SerializeField] private float _coolDownToEventMaximum = 10;
    private bool _eventQuestActivated;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        
        if (_eventQuestPoints != null)
        {
            _allEventQuestPoints =
                _eventQuestPoints.GetComponentsInChildren<EventQuestPoint>();    
        }

        // Random.Range on floats can return either bound, so with the default fields the first
        // wait lies between 5 and 10 seconds.
        _coolDownCurrent = Random.Range(_coolDownToEventMinimum, _coolDownToEventMaximum);

    }

    private void Update()
    {
        if (!_eventQuestActivated)
        {
            _coolDownCurrent -= Time.deltaTime;

            if (_coolDownCurrent <= 0)
            {
                SpawnNewEventQuest();
            }
        }
    }

    private void SpawnNewEventQuest()
    {
        _eventQuestActivated = true;
        List<EventQuestPoint> visibleQuestPoints = new List<EventQuestPoint>();
        foreach (var point in _allEventQuestPoints)
        {
            if (point.GetComponent<Renderer>().isVisible)
            {
                visibleQuestPoints.Add(point);
            }
        }

        // With no quest point on screen the flag is cleared while the cooldown stays at or below
        // zero, so the next Update retries at once, every frame, until a point becomes visible.
        if (visibleQuestPoints.Count == 0)
        {
            _eventQuestActivated = false;
            return;
        }

        EventQuestPoint eventQuestPoint = visibleQuestPoints[Random.Range(0, visibleQuestPoints.Count)];
        EventQuestPoint.EventQuestTypeAvailable[] pointQuestTypes = eventQuestPoint.questType;

        List<EventQuestBase> questPrefab = new List<EventQuestBase>();

        foreach (var pointQuestType in pointQuestTypes)
        {
            for (int i = 0; i < _eventQuestBaseList.Length; i++)
            {
                // Point types and prefab types are compared by their enum names rather than their
                // values. A type listed twice on a point adds its prefabs again, which raises
                // their odds.
                if (_eventQuestBaseList[i].questType.ToString() == pointQuestType.ToString())
                {
                    questPrefab.Add(_eventQuestBaseList[i]);
                }
            }
        }

        EventQuestBase eventQuestPrefab = questPrefab[Random.Range(0, questPrefab.Count)];
        CurrentBaseEventQuest = Instantiate(eventQuestPrefab, eventQuestPoint.transform.position,
            eventQuestPoint.transform.rotation);

        CurrentBaseEventQuest.OnEndQuest += CurrentBaseEventEnd;
    }

    void CurrentBaseEventEnd()
    {
        _eventQuestActivated = false;
        _coolDownCurrent = Random.Range(_coolDownToEventMinimum, _coolDownToEventMaximum);
        CurrentBaseEventQuest.OnEndQuest -= CurrentBaseEventEnd;
    }
    
    private void OnDestroy()
    {
        if (CurrentBaseEventQuest != null)
        {
            CurrentBaseEventQuest.OnEndQuest -= CurrentBaseEventEnd;
        }
    }
}
