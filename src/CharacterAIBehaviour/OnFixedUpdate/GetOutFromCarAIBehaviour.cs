/*
 * Car-jacking state: the character runs to FollowTarget and, after staying within 4 units for 3
 * seconds of physics steps, makes one try. If it can stand, the car moves slower than 5 and the
 * car's CarSeatsSystem has a HumanDriver, that driver is taken out with SitInCar(null, false) and
 * attacked. Leaving range resets the timer, as does each try, so tries repeat every 3 seconds. A
 * null FollowTarget returns to the previous state.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public class GetOutFromCarAIBehaviour : AIBehaviour
    {
        /// <summary>
        /// Seconds accumulated within range, compared with _getoutDelay.
        /// </summary>
        float _getoutTimer,
            _getoutDelay = 3;

        public GetOutFromCarAIBehaviour(AICharacter character) : base(character)
        {
            
        }

        public override void OnFixedUpdate ()
        {
            if (_characterAI.FollowTarget == null) 
            {
                _characterAI.ChangeState(_characterAI.PreviousState);
                return;
            }

            _characterAI.FollowPoint = _characterAI.FollowTarget.position;
            _characterAI.CurrentSpeed = _characterAI.runSpeed;

            if (Vector3.Distance(_transform.position, _characterAI.FollowTarget.position) > 4)
            {
                _getoutTimer = 0;
                return;
            }

            if (_getoutTimer < _getoutDelay)
            {
                _getoutTimer += Time.fixedDeltaTime;
                return;
            }

            if (_characterController.GetIsStandable()) 
            {
                if (_characterAI.FollowTarget.GetComponent<Rigidbody>().velocity.magnitude < 5) 
                {
                    if (_characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>() &&
                        _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver)
                    {
                        _characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver.
                            GetComponent<GTAThirdPersonCharacter>().SitInCar(null, false);

                        _characterAI.Attack(_characterAI.FollowTarget.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
                    }
                }
            }

            _getoutTimer = 0;
        }
    }
}
