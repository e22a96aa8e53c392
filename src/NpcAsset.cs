/*
 * Holds lists of NPC prefabs and loads one shared copy from the "NpcAsset" resource on first use.
 * When nothing loads, it falls back to an empty asset made in memory. GetRandomNpc picks evenly
 * from the list for the given type.
 */
using System.Collections.Generic;
using UnityEngine;

// The NPC prefabs by kind (scene data the host registers as the "NpcAsset" resource).
public class NpcAsset : ScriptableObject
{
    static NpcAsset instance;

    public List<Transform> footPassangers = new List<Transform>();
    public List<Transform> criminals = new List<Transform>();
    public List<Transform> cops = new List<Transform>();

    public static NpcAsset Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load<NpcAsset>("NpcAsset");
            if (instance == null)
                instance = CreateInstance<NpcAsset>();
            return instance;
        }
    }

    public Transform GetRandomNpc(NpcTypes.NpcType type)
    {
        List<Transform> list = type == NpcTypes.NpcType.criminals ? criminals
            : type == NpcTypes.NpcType.cops ? cops : footPassangers;
        // An empty criminals or cops list falls back to the foot passengers; if that list is empty
        // too, the result is null.
        if (list.Count == 0)
            list = footPassangers;
        return list.Count == 0 ? null : list[Random.Range(0, list.Count)];
    }
}
