/*
 * Idle behaviour: keeps the base class's empty tick, so it issues no movement commands.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class NothingBehaviour : AIBehaviour
    {
        public NothingBehaviour(AICharacter character) : base(character)
        {
        }
    }
}
