/*
 * Runs a rescue quest. Start spawns a hidden passenger NPC at each capsule collider under the
 * parent and then removes those markers. SetActiveIndicators, called by FireStartPoint, turns the
 * NPCs on with map indicators. Update shows the end-point marker while any tracked NPC follows the
 * player. A following NPC that reaches this trigger is destroyed and removed from the list, and
 * emptying the list completes the parent BaseQuest.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireQuestHelper : MonoBehaviour 
{
    public IndicateObjOnMap markBasePoint;
    public IndicateObjOnMap markEndPoint;

    List<AICharacter> npcs = new List<AICharacter>(); // peoples who need to save


    /// <summary>
    /// Collider, renderer and indicator are switched together; Update reads markEndPoint.enabled as
    /// the current state.
    /// </summary>
    void SetStateSphereEndPoint (bool state)
    {
        markEndPoint.GetComponent<SphereCollider>().enabled = state;
        markEndPoint.GetComponent<MeshRenderer>().enabled = state;
        markEndPoint.enabled = state;
    }
    void Update()
    {
        bool needActiveEndPoint = false;
        // Destroyed NPCs are skipped, and one following NPC is enough to keep the end point shown.
        foreach (var npc in npcs)
        {
            if (!npc)
                continue;

            var script = npc.GetComponent<FollowToPlayerNPC>();

            if (script.stageNPC == FollowToPlayerNPC.STAGE.FOLLOW)
            {
                if (!markEndPoint.enabled)
                {
                    SetStateSphereEndPoint(true);
                }
                needActiveEndPoint = true;
                break;
            }
        }
        if (!needActiveEndPoint && markEndPoint.enabled)
        {
            SetStateSphereEndPoint(false);
        }
    }

    AICharacter SpawnNPC(CapsuleCollider capsuleCollider)
    {
        var prefabNpc = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers);

        var instNpc = Instantiate(prefabNpc, capsuleCollider.transform.position, capsuleCollider.transform.rotation);
        var gameObjNpc = instNpc.gameObject;
        gameObjNpc.AddComponent<FollowToPlayerNPC>();
        gameObjNpc.AddComponent<IsDieThenQuestFail>();
        gameObjNpc.AddComponent<IsQuestCompleteThenDestroyGO>();

        gameObjNpc.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>().enabled = true;
        JoinArrow.TargetArrowNPC(gameObjNpc, JoinArrow.ColorArrow.GREEN);

        // put the npc on the ground
        RaycastHit hit;
        // Casts at most 10 units down from the marker; if nothing is hit, the NPC stays at the
        // marker's height.
        if (Physics.Raycast(capsuleCollider.transform.position, Vector3.down, out hit, 10))
        {
            instNpc.position = hit.point;
        }
        return gameObjNpc.GetComponent<AICharacter>();
    }

	void Start () 
    {
        // Searches the whole hierarchy under the parent, so every capsule collider among the
        // siblings and their children becomes a spawn point.
        CapsuleCollider[] capsuleCol = transform.parent.GetComponentsInChildren<CapsuleCollider>();

        foreach (var capCol in capsuleCol)
        {
            var itemNpc = SpawnNPC(capCol);
            npcs.Add(itemNpc);
            // NPCs stay inactive until SetActiveIndicators turns them on.
            itemNpc.gameObject.SetActive(false);
        }

        for (int i = 0, len = capsuleCol.Length; i < len; i++)
            Destroy(capsuleCol[i].gameObject);
	}

    void OnTriggerEnter(Collider col)
    {
        // Only an NPC spawned by this helper and currently in FOLLOW stage counts as rescued.
        var npc = col.transform.root.GetComponent<AICharacter>();

        if (npc && npcs.Contains(npc))
        {
            var script = npc.GetComponent<FollowToPlayerNPC>();
            if (script.stageNPC == FollowToPlayerNPC.STAGE.FOLLOW)
            {
                var isDie = npc.GetComponent<IsDieThenQuestFail>();
                isDie.enabled = false;
                Destroy(isDie);
                // Destroy is deferred to the end of the frame, so RemoveNPC can still read
                // components from npc.
                Destroy(npc.gameObject);

                RemoveNPC(npc);
            }
        }
    }

    private void AddNPC(AICharacter npc)
    {
        npcs.Add(npc);
    }

    private void RemoveNPC(AICharacter npc)
    {
        npcs.Remove(npc);
        npc.GetComponent<FollowToPlayerNPC>().enabled = false;

        // Removing the last NPC completes the parent BaseQuest and destroys this helper; if no
        // parent has a BaseQuest, nothing more happens.
        if (npcs.Count == 0)
        {
            BaseQuest mainQuest = GetComponentInParent<BaseQuest>();
            if(mainQuest)
            {
                mainQuest.Completed(true);
                Destroy(gameObject);
            }
        }
    }

    public void SetActiveIndicators()
    {
        markBasePoint.enabled = false;

        foreach (var npc in npcs)
        {
            var indicatorOnMap = npc.gameObject.GetComponent<IndicateObjOnMap>();
            // Only NPCs without an indicator get one and are activated, so repeat calls leave them
            // as they are.
            if (!indicatorOnMap)
            {
                npc.gameObject.AddComponent<IndicateObjOnMap>();
                npc.gameObject.SetActive(true);
            }
        }
    }
}
