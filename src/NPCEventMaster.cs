using System;
using UnityEngine;

// Hub of the characters' events: CharLife reports damage and deaths, spawners report new NPCs.
public class NPCEventMaster : MonoBehaviour
{
    private static NPCEventMaster _instance;

    public Action<CharLife, GameObject> OnNPCDamaged;
    public Action<CharLife> OnNPCDied;
    public Action<CharLife> OnNPCSpawned;

    public static NPCEventMaster Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<NPCEventMaster>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("NPCEventMaster").AddComponent<NPCEventMaster>();
            }
            return _instance;
        }
    }
}
