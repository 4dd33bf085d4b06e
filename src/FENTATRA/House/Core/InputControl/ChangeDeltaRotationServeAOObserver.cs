/*
 * Turns each listed rotation action object by adding the incoming delta to its current rotating
 * phase, skipping any the user controls. When a snap ends, it snaps those objects to the nearest
 * snap and re-checks their triggers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaRotationServeAOObserver : BaseServeDeltaObserver
    {
        public bool negativeDelta;

        [SerializeField] private List<SnapNormalRotationActionObject> objectsToSet = new List<SnapNormalRotationActionObject>();

        public override void updateOnEndSnap(BaseActionObject ao)
        {
            base.updateOnEndSnap(ao);

            for (int i = 0; i < objectsToSet.Count; i++)
            {
                if (!objectsToSet[i].ControlByUser)
                {
                    objectsToSet[i].snapToNearestSnap();
                    objectsToSet[i].checkAllTriggersOnce();
                }
            }
        }

        /// <summary>
        /// negativeDelta reverses the direction for every listed object.
        /// </summary>
        protected override void updateServeDeltaObserver(float delta, float totalDeltaValue, BaseActionObject ao)
        {
            delta = !negativeDelta ? delta : -delta;

            for (int i = 0; i < objectsToSet.Count; i++)
            {
                if (!objectsToSet[i].ControlByUser)
                {
                    objectsToSet[i].firstInitValues();
                    objectsToSet[i].stopObject(false);

                    // Example: a rotating phase of 0.3 with a delta of 0.05 sets both the object
                    // phase and the position phase to 0.35.
                    float currentPositionTemp = objectsToSet[i].getRotatingPhase() + delta;

                    objectsToSet[i].setObjectByPhase(currentPositionTemp);
                    objectsToSet[i].setObjectPositionByPhase(currentPositionTemp);

                    // Start and end constraints are checked after both setters and before the
                    // trigger check.
                    objectsToSet[i].checkStartEndConstraints();
                    objectsToSet[i].checkAllTriggersOnce();
                }
            }
        }
    }
}
