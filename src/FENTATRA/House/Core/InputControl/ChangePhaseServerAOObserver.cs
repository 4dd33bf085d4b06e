using FENTATRA.House.Core.CustomBehaviour;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl{
    public class ChangePhaseServerAOObserver : BaseServeObserver
    {
        [SerializeField]
        private AnimationCurve modificationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        [SerializeField]
        public bool invertPhaseOnAO;

        [SerializeField]
        private List<BaseActionObject> objectsToSet = new List<BaseActionObject>();

        /// <summary>
        /// The curve result in mod is never used: targets receive the raw phase, or 1 minus phase
        /// when invertPhaseOnAO is set.
        /// </summary>
        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            float mod = modificationCurve.Evaluate(phase);
            float phaseToSet = invertPhaseOnAO == false ? phase : 1.0f - phase;
            for (int i = 0; i < objectsToSet.Count; i++)
            {
                // Objects the user is currently controlling are skipped, so this observer never
                // fights the user's input.
                if (objectsToSet[i].ControlByUser == false)
                {
                    // The order is fixed: initialise, stop any running motion, then set the phase
                    // value and the matching position.
                    objectsToSet[i].firstInitValues();
                    objectsToSet[i].stopObject();
                    objectsToSet[i].setObjectByPhase(phaseToSet);
                    objectsToSet[i].setObjectPositionByPhase(phaseToSet);
                }
            }
        }
    }
}
