/*
 * Adds a delta-scaled Vector2 to the stage manager's internal module values for each delta that
 * reaches it.
 */
using FENTATRA.General.DesingPatterns;
using UnityEngine;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaCurrentStageInternalValuesServeObserver : BaseServeDeltaObserver
    {
        [SerializeField] private Vector2 InternalValueTotal;

        public override void Awake()
        {
            base.Awake();
        }

        protected override void updateServeDeltaObserver(float delta, float totalDeltaValue, BaseActionObject ao)
        {
            // Uses the per-call delta, not the total: (10, 4) with delta 0.1 adds (1, 0.4).
            StageManager.Instance().AddInternalModuleValues(InternalValueTotal * delta);
        }
    }

}
