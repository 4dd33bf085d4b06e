/*
 * On entering the state, this sets the named integer parameter to a random value from 0 to
 * countRandomStates minus 1; with 2, it is 0 or 1.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class RandomState : StateMachineBehaviour
    {
        [SerializeField]
        private string nameCondition = "IdleIndex";
        [SerializeField]
        private int countRandomStates = 2;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetInteger(nameCondition, Random.Range(0, countRandomStates));
        }
    }
}
