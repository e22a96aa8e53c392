/*
 * Holds a neutral AICharacter still until the Player-tagged object comes within
 * startFollowDistance. It then enables the AI and makes it follow the player, and after that
 * Update returns at once.
 */
using UnityEngine;

// An NPC that stays in place until the player comes near, then follows him.
public class FollowToPlayerNPC : MonoBehaviour
{
    public enum STAGE { WAIT, FOLLOW }

    public STAGE stageNPC = STAGE.WAIT;
    public float startFollowDistance = 5f;

    Transform player;
    AICharacter ai;

    void Update()
    {
        if (stageNPC != STAGE.WAIT)
            return;
        if (!ai)
            ai = GetComponent<AICharacter>();
        if (ai.CurrentState == AICharacterState.Neutral)
        {
            ai.Stop();
            ai.FollowPoint = Vector3.zero;
        }
        if (!player)
        {
            // The tag search repeats each frame until a Player object exists.
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            if (!go)
                return;
            player = go.transform;
        }
        // Compares squared lengths: with the default 5, the player triggers at a squared distance
        // of 25 or less.
        if ((player.position - transform.position).sqrMagnitude <= startFollowDistance * startFollowDistance)
        {
            stageNPC = STAGE.FOLLOW;
            ai.enabled = true;
            ai.Follow(player);
        }
    }
}
