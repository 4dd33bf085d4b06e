/*
 * Switches listed colliders on or off from a phase. A positive curve value enables them, zero or
 * below disables them, and negativeCollidersValue swaps the two.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeColliderStateServeObserver : BaseServeObserver
    {
        [SerializeField] private bool invertSourcePhase = false;

        [SerializeField] private bool negativeCollidersValue = false;

        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField] private List<Collider> collidersToEnable = new List<Collider>();

        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            var evaluate = modificationCurve.Evaluate(phase);

            for (int i = 0; i < collidersToEnable.Count; i++)
            {
                // With the linear curve, phase 0 disables the colliders and any phase above 0,
                // such as 0.01, enables them. Reshaping the curve moves this threshold.
                if (evaluate > 0)
                {
                    collidersToEnable[i].enabled = !negativeCollidersValue ? true : false;
                }
                else
                {
                    collidersToEnable[i].enabled = !negativeCollidersValue ? false : true;
                }
            }
        }
    }
}
