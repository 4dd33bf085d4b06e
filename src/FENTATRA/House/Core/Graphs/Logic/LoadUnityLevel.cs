/*
 * Logic-graph node that switches Unity scenes, either at once through SceneManager.LoadScene
 * (single or additive) or in the background with a camera fade before the new scene is activated.
 * On the async path, NodeExecutionStart starts LoadSceneAsync with activation held back.
 * NodeExecutionUpdate then steps a small phase machine: wait for progress 0.9, start and time a
 * camera fade, then allow activation. An optional BaseLoadStateImplementator found by ObjectID
 * receives the load progress on each update.
 */
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.UI;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "LoadUnityLevel", CategoryName = Categories.Utilities, Height = 200, Width = 250, colorR = 255, colorG = 255, colorB = 0, isEventVerifer = false)]
    public class LoadUnityLevel : BaseLogicNode
    {
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// The ID and Depedency values tie fields to the loadSceneFromCurrentProfile (1) and
        /// asyncLoad (2) toggles. In the code below, the fade settings and the load-state ID are
        /// read only on the async path, and additiveLoad only on the synchronous one.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "LevelToLoad", DepedencyANDNeg = 1u)]
        private string levelToLoad = string.Empty;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "AsyncLoad", ID = 2u)]
        private bool asyncLoad = false;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "AdditiveLoad", DepedencyANDNeg = 2u)]
        private bool additiveLoad = false;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "LoadSceneFromCurrentProfile", ID = 1u)]
        private bool loadSceneFromCurrentProfile = false;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "FadeOutDuration", DepedencyAND = 2u)]
        private float fadeOutDuration = 1f;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Color, FieldName = "FadeOutFinalColor", DepedencyAND = 2u)]
        private Color fadeOutFinalColor = Color.black;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "FadeOutCurve", DepedencyAND = 2u)]
        private AnimationCurve fadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "LoadStateImplementator", DepedencyAND = 2u)]
        private ObjectID loadStateImplementatorID = default(ObjectID);

        /// <summary>
        /// Runtime state for the async path, not serialized: the pending operation, the fade timer,
        /// the current phase and the optional progress receiver.
        /// </summary>
        private AsyncOperation async = null;
        private float ElapsedTime = 0f;
        private LoadingPhaseEnum LoadingPhase = LoadingPhaseEnum.Loading;
        private BaseLoadStateImplementator LSI = null;
        /// <summary>
        /// Phases advance in declaration order, at most one step per update. WaitingForTransition
        /// is the end state, where only progress reporting continues.
        /// </summary>
        private enum LoadingPhaseEnum
        {
            Loading,
            FadingOut,
            Finished,
            WaitingForTransition
        }

        public override bool SlotIn1
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 9999 when asyncLoad is set, the path whose work is spread over NodeExecutionUpdate
        /// calls. 0 for the synchronous load, which does all its work in NodeExecutionStart.
        /// </summary>
        public override float NodeDuration
        {
            get
            {
                return this.asyncLoad ? 9999f : 0f;
            }
        }

        public override List<LogicTransition> SlotOut1
        {
            get
            {
                return this.slotOut1;
            }
            set
            {
                this.slotOut1 = value;
            }
        }

        public override string GetHelpString()
        {
            return string.Empty;
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {
            // There is nothing to drive when no async operation exists: synchronous mode, the
            // profile option, or a null result from LoadSceneAsync.
            if (this.async == null)
            {
                return;
            }

            if(this.LSI != null)
            {
                this.LSI.UpdateLoadProgress(async.progress);
            }

            if (this.LoadingPhase == LoadingPhaseEnum.Loading)
            {
                // With allowSceneActivation false, Unity holds an async load at progress 0.9, so
                // reaching 0.9 means only activation remains.
                if (this.async.progress >= 0.9f)
                {
                    this.LoadingPhase = LoadingPhaseEnum.FadingOut;
                    this.ElapsedTime = 0f;
                    MonoSingleton<CameraManager>.Instance().StartCameraFading(this.fadeOutFinalColor, this.fadeOutDuration, this.fadeOutCurve, 10);
                }
            }
            else if (this.LoadingPhase == LoadingPhaseEnum.FadingOut)
            {
                // A zero duration skips the timing, which also keeps the division below from
                // running with a zero divisor.
                if (this.fadeOutDuration == 0f)
                {
                    this.LoadingPhase = LoadingPhaseEnum.Finished;
                }
                else
                {
                    this.ElapsedTime += deltaTime;

                    // Example: fadeOutDuration 1 with a steady deltaTime of 0.25 reaches progress
                    // 1 on the fourth update and moves to Finished. Activation is then released on
                    // the following update.
                    float progress = Mathf.Clamp01(this.ElapsedTime / this.fadeOutDuration);
                    if (progress >= 1f)
                    {
                        this.LoadingPhase = LoadingPhaseEnum.Finished;
                    }
                }
            }
            else if (this.LoadingPhase == LoadingPhaseEnum.Finished)
            {
                // Activation is released only after the timed fade has completed. The phase then
                // moves on, so this is set once per run.
                this.async.allowSceneActivation = true;
                this.LoadingPhase = LoadingPhaseEnum.WaitingForTransition;
            }
        }

        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            // Phase and timer are reset on each start, so a node that runs again begins from
            // Loading.
            if (this.asyncLoad)
            {
                this.LoadingPhase = LoadingPhaseEnum.Loading;
                this.ElapsedTime = 0f;
                if (this.loadSceneFromCurrentProfile)
                {
                    // The profile option only logs this error; no scene load is started here.
                    Logging.LogError("NOT SUPPORTED ANYMORE");
                }
                else
                {
                    async = SceneManager.LoadSceneAsync(this.levelToLoad);
                }

                if (this.async != null)
                {
                    // Held back so the new scene does not activate during loading. It is released
                    // in the Finished phase of NodeExecutionUpdate.
                    this.async.allowSceneActivation = false;

                    //get the LSI from cachedID. (this is optional)
                    IdentifiableComponent IDCOMP = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(loadStateImplementatorID);
                    // The load-state implementator is optional. Progress is reported to it only
                    // when one is found through this ID.
                    if (IDCOMP != null)
                    {
                        this.LSI = IDCOMP.GetComponent<BaseLoadStateImplementator>();
                    }
                }
            }
            else
            {
                if (this.loadSceneFromCurrentProfile)
                {
                    Logging.LogError("NOT SUPPORTED ANYMORE");
                }
                else
                {
                    // Synchronous load: additiveLoad decides between adding the scene and
                    // replacing the open ones.
                    SceneManager.LoadScene(this.levelToLoad, this.additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single);
                }
            }
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // Only the editor-set fields are copied, so the clone starts with fresh async state.
            // slotOut1 is shared by reference.
            LoadUnityLevel param = base.MakeCopyOfLogicNode(typeof(LoadUnityLevel)) as LoadUnityLevel;

            param.slotOut1 = this.slotOut1;
            param.levelToLoad = this.levelToLoad;
            param.asyncLoad = this.asyncLoad;
            param.additiveLoad = this.additiveLoad;
            param.loadSceneFromCurrentProfile = this.loadSceneFromCurrentProfile;
            param.fadeOutDuration = this.fadeOutDuration;
            param.fadeOutFinalColor = this.fadeOutFinalColor;
            param.fadeOutCurve = this.fadeOutCurve;
            param.loadStateImplementatorID = this.loadStateImplementatorID;

            return param;
        }
    }

}
