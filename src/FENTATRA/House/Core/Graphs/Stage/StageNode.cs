/*
 * A ScriptableObject describing one stage: its name, camera and post-process modules, camera
 * settings, outgoing transitions, and flags for which progress is stored. Its two NonSerialized
 * fields hold runtime state that StageGraph saves and restores through its own persistence blocks
 * rather than through asset serialization.
 */
using FENTATRA.House.Core.Cameras;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Stage
{
    [System.Serializable]
    public class StageNode : ScriptableObject
    {
        public StageNode()
        {
        }

        #region Public Exposed Attributes
        /// <summary>
        /// Opts this stage into the visited-once tracking kept by StageGraph.
        /// </summary>
        [SerializeField]
        public bool StoreStageOnceVisitedValue = false;

        [System.NonSerialized]
        public bool StageOnceVisited = false;

        [System.NonSerialized]
        public StageControl PreviousStageControl;

        [SerializeField]
        public ObjectID PreviousStageBackupID;

        [SerializeField]
        public ObjectID StageControlID;

        [SerializeField]
        public BaseCameraModule StageCameraModule;

        [SerializeField]
        public StagePostProcessModule StagePostProcessModule;

        /// <summary>
        /// The key StageGraph uses to match saved data back to this stage, so renaming a stage
        /// detaches its stored progress.
        /// </summary>
        [SerializeField]
        public string StageName = "Stage";

        [SerializeField]
        public float StageFarPlane = 35.0f;

        [SerializeField]
        public float StageFOV = 55.0f;

        [SerializeField]
        public bool StoreLastVisitedStage = true;

        [SerializeField]
        public List<StageTransition> StageTransitions = new List<StageTransition>();

        // We want to be able to set a default over-shoulder camera values to have them better positioned
        [SerializeField]
        public Vector2 defaultInternalValuesForCamerModule = new Vector2(0.5f, 0.5f);

        #endregion
    }
}
