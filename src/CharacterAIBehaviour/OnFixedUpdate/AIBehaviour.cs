/*
 * Base class for per-tick AI behaviours. The constructor caches the owning AI character, its
 * transform and its third-person controller. Subclasses override the empty OnFixedUpdate to steer
 * that character, and GetRandomWayPoint gives them a reachable navmesh destination nearby.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
    public abstract class AIBehaviour
    {
        protected AICharacter _characterAI;
        protected GTAThirdPersonCharacter _characterController;
        protected Transform _transform;

        public AIBehaviour(AICharacter character)
        {
            _characterAI = character;
            _transform = _characterAI.transform;
            _characterController = _transform.GetComponent<GTAThirdPersonCharacter>();
        }

        public virtual void OnFixedUpdate()
        {

        }

        /// <summary>
        /// Example: a unit-circle sample of (0.3, -0.5) with radius 100 gives an offset of (30, 0,
        /// -50) from the character. That point is then snapped to the navmesh within the same
        /// radius.
        /// </summary>
        protected Vector3 GetRandomWayPoint(float radius = 100, int areaMask = 1)
        {
            Vector2 randomPointInRadius = Random.insideUnitCircle;
            Vector3 targetPosition = new Vector3(randomPointInRadius.x, 0, randomPointInRadius.y) * radius;
            targetPosition += _transform.position;
            NavMeshHit hit;


            if (NavMesh.SamplePosition(targetPosition, out hit, radius, areaMask))
            {
                NavMeshPath path = new NavMeshPath();
                if (NavMesh.CalculatePath(_transform.position, hit.position, areaMask, path))
                {
                    return path.corners[path.corners.Length - 1];
                }
                else if (NavMesh.SamplePosition(_transform.position, out hit, radius, areaMask))
                {
                    return hit.position;
                }
            }
            Debug.Log(_transform.name + ": Cant find Path!");
            // Vector3.zero is the failure result, and the sidewalk walker treats it as having no
            // target.
            return Vector3.zero;
        }
    }
}
