/*
 * A ScriptableObject describing one transition from StageOrigin to StageDestination. It bundles
 * the modules for the transition's condition, transformation, movement and post-processing,
 * together with two behaviour flags.
 */
using FENTATRA.House.Core.Cameras;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Stage
{
    [System.Serializable]
    public class StageTransition : ScriptableObject
    {
        public StageTransition()
        {
        }
        #region Public Exposed Attributes.
        public BaseTransitionConditionModule TransitionConditionModule;
        public BaseTransformationModule Transformation;
        public BaseTransitionModule TransitionModule;
        public BaseTransitionPostProcessModule TransitionPostProcessModule;
        public StageNode StageOrigin;
        public StageNode StageDestination;

        public bool DoNotStorePreviousStageAtTheEndOfTransition = false;
        public bool CancelingTransitionDisabled = false;
        #endregion
    }
}
