/*
 * Scrubs an Animator state, using the magnitude of the base class's running total as normalized
 * time.
 */
using UnityEngine;
namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaAnimateStateServeObserver : BaseServeDeltaObserver
    {
        [Header("Anim info")]
        [SerializeField] private Animator observingAnimator;
        [SerializeField] private string stateName = "anim";

        private int IDStateName;
        public override void Awake()
        {
            // The base call is needed so the base class can build its signal data.
            base.Awake();
            IDStateName = Animator.StringToHash(stateName);
        }
        protected override void updateServeDeltaObserver(float delta, float currentValue, BaseActionObject ao)
        {
            // Totals of 0.3 and -0.3 both play at normalized time 0.3.
            observingAnimator.Play(IDStateName, 0, Mathf.Abs(currentValue));
        }
    }

}
