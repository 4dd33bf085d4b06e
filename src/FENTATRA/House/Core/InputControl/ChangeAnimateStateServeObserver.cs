/*
 * Scrubs an Animator state by phase: the curve-shaped phase, optionally inverted, becomes
 * normalized time on layer 0.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeAnimateStateServeObserver : BaseServeObserver
    {
        [SerializeField] private Animator observingAnimator;

        [SerializeField] private string stateName = "anim";
        [SerializeField] private bool invertSourcePhase = false;

        private int IDStateName;

        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        private void Awake()
        {
            // Hashed once here, so changing stateName after Awake has no effect.
            IDStateName = Animator.StringToHash(stateName);
        }

        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            var evaluate = modificationCurve.Evaluate(phase);

            // Phase 0.25 on the linear curve plays at normalized time 0.25, or 0.75 when inverted.
            observingAnimator.Play(IDStateName, 0, !invertSourcePhase ? evaluate : 1 - evaluate);
        }
    }

}
