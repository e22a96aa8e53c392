/*
 * Wanders by giving the AI a random navmesh waypoint within 100 m. It picks a new waypoint when
 * the follow point is zero or when the character is within 1 m of it, and sets walking speed on
 * every tick.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class WalkingOnSideWalkAIBehaviour : AIBehaviour
    {
        public WalkingOnSideWalkAIBehaviour(AICharacter character) : base(character)
        {

        }

        public override void OnFixedUpdate()
        {
            if (_characterAI.FollowPoint == Vector3.zero)
            {
                _characterAI.FollowPoint = GetRandomWayPoint();
            }
            else
            {
                if ((_transform.position - _characterAI.FollowPoint).magnitude < 1)
                {
                    _characterAI.FollowPoint = GetRandomWayPoint();
                }
            }

            _characterAI.CurrentSpeed = _characterAI.walkSpeed;
        }
    }
}
