/*
 * Flee state: the character runs between random waypoints and picks a new one when FollowPoint is
 * Vector3.zero (meaning none) or less than one unit away. When the attack target is gone or beyond
 * escapeDistance, it returns to the previous state at walking speed with FollowPoint cleared to
 * zero.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class EscapeAIBehaviour : AIBehaviour
    {
        public EscapeAIBehaviour(AICharacter character) : base(character)
        {
        
        }

        public override void OnFixedUpdate ()
        {
            if(_characterAI.AttackTarget == null || Vector3.Distance(_characterAI.AttackTarget.position, _transform.position) > _characterAI.escapeDistance)
            {
                _characterAI.ChangeState(_characterAI.PreviousState);
                _characterAI.FollowPoint = Vector3.zero;
                _characterAI.CurrentSpeed = _characterAI.walkSpeed;
                return;
            }

            if(_characterAI.FollowPoint == Vector3.zero)
            {
                _characterAI.FollowPoint = GetRandomWayPoint(100, 1);
            } else if ((_transform.position - _characterAI.FollowPoint).magnitude < 1f)
            {
                _characterAI.FollowPoint = GetRandomWayPoint(100, 1);
            }

            _characterAI.CurrentSpeed = _characterAI.runSpeed;
        }
    }
}
