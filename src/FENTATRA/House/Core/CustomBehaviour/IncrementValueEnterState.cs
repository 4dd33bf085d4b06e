/*
 * Each time the animator enters the state, this adds one to the named integer parameter; nothing
 * here resets or wraps it.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class IncrementValueEnterState : StateMachineBehaviour
    {
        [SerializeField]
        private string nameCondition = "IdleIndex";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            int v_value = animator.GetInteger(nameCondition);
            v_value++;

            animator.SetInteger(nameCondition, v_value);
        }
    }
}
