/*
 * Starts the fire stage when the player walks in. A coroutine looks for the Player-tagged object
 * once per second. When that object's root enters, the damage areas turn on, FireQuestHelper
 * reveals its NPCs, and this object deactivates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireStartPoint : MonoBehaviour 
{
    public FireQuestHelper fireQuestHelper;

    public GameObject damageAreas;

    Transform player;
    Coroutine corutineFindPlayer;

    // Use this for initialization
    void Start()
    {
        corutineFindPlayer = StartCoroutine("FindPlayer");
    }

    void OnDisable()
    {
        StopCoroutine(corutineFindPlayer);
    }

    IEnumerator FindPlayer()
    {
        while (true)
        {
            if (player == null && GameObject.FindGameObjectWithTag("Player") != null)
            {
                player = GameObject.FindGameObjectWithTag("Player").transform;
            }
            yield return new WaitForSeconds(1);
        }
    }

	void OnTriggerEnter(Collider col)
    {
        if(player == col.transform.root && enabled == true)
        {
            damageAreas.SetActive(true);
            GetComponent<SphereCollider>().enabled = true;
            GetComponent<MeshRenderer>().enabled = true;

            fireQuestHelper.SetActiveIndicators();
            // Deactivating runs OnDisable, which stops the polling coroutine.
            gameObject.SetActive(false);
        }
    }
}
