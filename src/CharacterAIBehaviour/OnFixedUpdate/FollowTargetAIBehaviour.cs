/*
 * Each tick sets the AI's follow point to the target's current position at walking speed. When the
 * follow target is null, it switches the AI back to its previous state.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class FollowTargetAIBehaviour : AIBehaviour
    {
        public FollowTargetAIBehaviour(AICharacter character) : base(character)
        {

        }

        public override void OnFixedUpdate()
        {
            if(_characterAI.FollowTarget == null)
            {
                _characterAI.ChangeState(_characterAI.PreviousState);
                return;
            }

            _characterAI.FollowPoint = _characterAI.FollowTarget.position;
            _characterAI.CurrentSpeed = _characterAI.walkSpeed;
        }
    }
}
