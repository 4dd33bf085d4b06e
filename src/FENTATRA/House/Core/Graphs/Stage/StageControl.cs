/*
 * A handler that initialises the in-game camera module of the stage it controls, either on Start
 * or on an explicit PerformInit call, and does so only once per instance.
 */
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Cameras;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Stage
{
    public class StageControl : GraphicalLogicHandler
    {
        #region Unity API
        public override void Start()
        {
            base.Start();
            PerformInit();
        }

        public void PerformInit()
        {
            if(!InitPerformed)
            {
                ControledStage.StageCameraModule.InitInGameCameraModule();
                InitPerformed = true;
            }
        }
        #endregion

        #region Getters/Setters
        [SerializeField]
        public StageNode ControledStage;

        [SerializeField]
        public bool IsInventoryStage;

        #endregion

        /// <summary>
        /// Guards PerformInit, so the camera init runs once even when Start and an outside caller
        /// both invoke it.
        /// </summary>
        private bool InitPerformed;
    }
}
