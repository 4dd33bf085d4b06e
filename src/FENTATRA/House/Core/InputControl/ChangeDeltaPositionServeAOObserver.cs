/*
 * Nudges the phase of each listed linear action object by the incoming delta, skipping any the
 * user controls, then re-checks their triggers.
 */
using System.Collections.Generic;
using UnityEngine;
namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaPositionServeAOObserver : BaseServeDeltaObserver
    {
        public bool negativeDelta;

        [SerializeField] private List<SnapLinearBasicMovementCustomDefinedActionObject> objectsToSet = new List<SnapLinearBasicMovementCustomDefinedActionObject>();
        protected override void updateServeDeltaObserver(float delta, float currentValue, BaseActionObject ao)
        {
            // negativeDelta reverses the direction for all listed objects.
            delta = !negativeDelta ? delta : -delta;

            for (int i = 0; i < objectsToSet.Count; i++)
            {
                if (!objectsToSet[i].ControlByUser)
                {
                    objectsToSet[i].firstInitValues();
                    objectsToSet[i].stopObject(false);

                    // Builds on each object's own current phase, not the base total: 0.4 plus a
                    // delta of 0.05 gives 0.45.
                    float currentPositionTemp = objectsToSet[i].GetPhaseofAOFromStartToEnd() + delta;

                    objectsToSet[i].setObjectPositionByPhase(currentPositionTemp);

                    // Runs after the new position is set, so it follows the updated phase.
                    objectsToSet[i].checkAllTriggersOnce();
                }
            }
        }
    }
}
