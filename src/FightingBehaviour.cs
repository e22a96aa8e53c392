/*
 * Advances the animator's AttackIndex float each time this state exits, so successive attacks
 * cycle through animationsCount variants.
 */
using UnityEngine;

public class FightingBehaviour : StateMachineBehaviour 
{
    [SerializeField]
    private int animationsCount;
    private float attackIndexValue;
    private string attackIndexParam = "AttackIndex";

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        attackIndexValue = animator.GetFloat(attackIndexParam);
        // With animationsCount 3 the index goes 0, 1, 2, 0; any value at or above the last index
        // wraps to 0.
        attackIndexValue = (attackIndexValue < animationsCount - 1) ? attackIndexValue + 1 : (0f);
        animator.SetFloat(attackIndexParam, attackIndexValue);
    }
}
