/*
 * Tracks the enemies of one character for melee fighting. Damage events add whoever this character
 * hits or is hit by, and death events remove the dead. Each physics step prunes destroyed or
 * distant enemies and, when no current enemy is set, picks the nearest. IsActiveEnemy ranks
 * enemies by distance so that only the nearest MaxActiveEnemies count as active. PossibleTarget
 * flags any living, unseated character within 2 units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class FightningController : MonoBehaviour
{
    private Transform _transform;
    private GTAThirdPersonCharacter _tpc;
    private CharLife _charLife;

    public float MaxActiveEnemies
    {
        get
        {
            return _maxActiveEnemies;
        }
    }

    [SerializeField]
    private float _farDistance;
    [SerializeField]
    private float _nearDistance;
    [SerializeField]
    private float _maxActiveEnemies;

    private bool _possibleTarget;

    public bool PossibleTarget
    {
        get
        {
            return _possibleTarget;
        }
    }

    private List<GTAThirdPersonCharacter> _enemies = new List<GTAThirdPersonCharacter>();

    public List<GTAThirdPersonCharacter> Enemies
    {
        get
        {
            return _enemies;
        }
    }

    private GTAThirdPersonCharacter _currentEnemy;

    public GTAThirdPersonCharacter CurrentEnemy
    {
        get { return _currentEnemy; }
    }

    /// <summary>
    /// Instance caches the first FightningController found in the scene. With several controllers
    /// present, it refers to only one of them.
    /// </summary>
    private static FightningController _instance;

    public static FightningController Instance
    {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FightningController>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        InitialiazeComponents();
        SubscribeOnEvents();
    }

    private void FixedUpdate()
    {
        // Refreshed every step, even when the enemy list is empty.
        _possibleTarget = FindPossibleTarget();

        if (_enemies.Count == 0)
        {
            return;
        }

        CheckEnemiesList();

        // A current enemy is kept until it dies, is destroyed or drifts past _farDistance. Only
        // then is the nearest one chosen.
        if (_currentEnemy == null)
        {
            _currentEnemy = GetNearEnemy();
        }
    }

    private void OnDestroy()
    {
        UnsubscribeFromEvents();
    }

    private void InitialiazeComponents()
    {
        _transform = transform;
        _tpc = GetComponent<GTAThirdPersonCharacter>();
        _charLife = GetComponent<CharLife>();
    }

    private void SubscribeOnEvents()
    {
        NPCEventMaster.Instance.OnNPCDied += OnNPCDied;
        NPCEventMaster.Instance.OnNPCDamaged += OnNPCDamaged;
    }

    private void UnsubscribeFromEvents()
    {
        if (NPCEventMaster.Instance != null)
        {
            NPCEventMaster.Instance.OnNPCDied -= OnNPCDied;
            NPCEventMaster.Instance.OnNPCDamaged -= OnNPCDamaged;
        }
    }

    private void OnNPCDamaged(CharLife charLife, GameObject source)
    {
        GTAThirdPersonCharacter sourceTPC = source.GetComponentInParent<GTAThirdPersonCharacter>();

        if (sourceTPC)
        {
            // When this character is the attacker, the victim becomes an enemy and is focused at
            // once. When it is the victim, the attacker is added but the current focus is left
            // unchanged.
            if (sourceTPC == _tpc)
            {
                GTAThirdPersonCharacter target = charLife.GetComponent<GTAThirdPersonCharacter>();
                if (target)
                {
                    AddEnemy(target);
                    _currentEnemy = target;
                }
            }
            else if (charLife == _charLife)
            {
                AddEnemy(sourceTPC);
            }
        }
    }

    private void OnNPCDied(CharLife obj)
    {
        GTAThirdPersonCharacter tpc = obj.GetComponent<GTAThirdPersonCharacter>();

        if (tpc)
        {
            // Matching is by instance ID, so only the exact same component counts.
            GTAThirdPersonCharacter enemy = _enemies.Find(x => x.GetInstanceID() == tpc.GetInstanceID());

            if (enemy)
            {
                RemoveEnemy(enemy);

                if (_currentEnemy == tpc)
                {
                    _currentEnemy = null;
                }
            }
        }
    }

    private GTAThirdPersonCharacter GetNearEnemy()
    {
        if (_enemies.Count == 0)
        {
            return null;
        }

        if (_enemies.Count == 1)
        {
            return _enemies[0];
        }

        // Sorting works on a copy, so the order of _enemies itself never changes.
        GTAThirdPersonCharacter[] sortedEnemies = _enemies.ToArray();
        SortEnemiesByDistance(sortedEnemies);

        if (sortedEnemies[0] != null)
        {
            return sortedEnemies[0];
        }

        return null;
    }

    private void CheckEnemiesList()
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (int i = _enemies.Count - 1; i >= 0; i--)
        {
            if (_enemies[i] == null)
            {
                _enemies.RemoveAt(i);
            }
            else if (Vector3.Distance(transform.position, _enemies[i].transform.position) > _farDistance)
            {
                if (_enemies[i] == _currentEnemy)
                {
                    _currentEnemy = null;
                }
                _enemies.RemoveAt(i);
            }
        }
    }

    private void SortEnemiesByDistance(GTAThirdPersonCharacter[] tArray)
    {
        System.Array.Sort(tArray, (x, y) =>
        {
            // Null entries compare as equal to everything.
            if (x == null || y == null)
            {
                return 0;
            }

            float xDistance = Vector3.Distance(_transform.position, x.transform.position);
            float yDistance = Vector3.Distance(_transform.position, y.transform.position);

            if (xDistance > yDistance)
            {
                return 1;
            }
            else if (xDistance < yDistance)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        });
    }

    public bool IsActiveEnemy(GTAThirdPersonCharacter tpc)
    {
        GTAThirdPersonCharacter[] sortedEnemies = _enemies.ToArray();
        SortEnemiesByDistance(sortedEnemies);
        GTAThirdPersonCharacter tempTPC = _enemies.Find(x => x.GetInstanceID() == tpc.GetInstanceID());

        if (tempTPC != null)
        {
            // A character not in the list counts as active (true). Example: with _maxActiveEnemies
            // 2, the third-nearest enemy has index 2, which is not below 2, so it is inactive.
            return System.Array.IndexOf(sortedEnemies, tempTPC) < _maxActiveEnemies;
        }

        return true;
    }

    public void AddEnemy(GTAThirdPersonCharacter tpc)
    {
        // Skips duplicates by instance ID. Find returns null when there is no match, and that
        // converts to false.
        if (!_enemies.Find(x => x.GetInstanceID() == tpc.GetInstanceID()))
        {
            _enemies.Add(tpc);
        }
    }

    public void RemoveEnemy(GTAThirdPersonCharacter tpc)
    {
        _enemies.Remove(tpc);
    }

    public void SetCurrentEnemy(GTAThirdPersonCharacter tpc)
    {
        _currentEnemy = tpc;
    }

    private bool FindPossibleTarget()
    {
        foreach (var possibleEnemies in CharLife.charlifes)
        {
            // Counts any character within 2 units that is not this one, has no
            // CharSitInCarController and still has health above 0.
            if(Vector3.Distance(transform.position, possibleEnemies.transform.position) < 2
                && _charLife != possibleEnemies && !possibleEnemies.GetComponent<CharSitInCarController>()
                && possibleEnemies.CurrentHealth > 0)
                return true;
        }
        return false;
    }
}
