/*
 * Tracks which stage the player is viewing and moves the camera between stages, either instantly
 * or through a timed transition taken from the chapter's stage graph. SetNewStage is the entry
 * point: it sorts the move into stage or inventory cases, sets up CameraManager modules, sends
 * signal strings to the StageControls involved, and raises EnteredStage and
 * EnteredStageAfterTransition. A timed transition is finished by CoreTimingUpdate, which polls the
 * transition module's phase and calls the forward or backward finish. A back request can reverse a
 * running transition. initStage must run first, because most methods dereference
 * CurrentStageControl.
 */
using System;
using FENTATRA.General.Debugging;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Cameras;


namespace FENTATRA.House.Core.Managers
{
    public class StageManager : MonoSingleton<StageManager>, IUpdatedFromCoreTiming
    {
        /// <summary>
        /// Signal strings passed to StageControl.NewEvent through SendSignalToStageControl. The
        /// enter signal goes out when a stage becomes the target, and the after-transition signal
        /// goes out once the camera has settled there.
        /// </summary>
        private const string StageEnterSignal = "stageEnter";
        private const string StageEnterAfterTrSignal = "stageEnterAfterTr";
        private const string StageLeaveSignal = "stageLeave";
        private const string StageBackSignal = "back";

        /// <summary>
        /// Sent only to the abandoned target of a reversed transition, just before its leave
        /// signal.
        /// </summary>
        private const string CancelingTransition = "cancelingTr";

        /// <summary>
        /// tranDur is the camera transition duration. It is 0 for instant stage changes and for
        /// reversals.
        /// </summary>
        public delegate void StageAndTimingEventHandler(StageControl newStageControl, float tranDur);
        public delegate void StageEventHandler(StageControl newStageControl);

        /// <summary>
        /// EnteredStage fires when a stage becomes the target, at the start of a timed transition.
        /// EnteredStageAfterTransition fires when the camera arrives. For instant changes both fire
        /// one after the other.
        /// </summary>
        public event StageAndTimingEventHandler EnteredStage;
        public event StageEventHandler EnteredStageAfterTransition;

        /// <summary>
        /// Invoked once at the end of initStage, after the first stage has been set.
        /// </summary>
        public Action StageInited;

        [SerializeField]
        private StageGraph ChapterStageGraph;

        /// <summary>
        /// Fallback first stage, used by initStage when no stored last visited stage can be matched
        /// to a StageControl on the scene.
        /// </summary>
        [SerializeField]
        private ObjectID StartingStageControlID;
        [SerializeField]
        private bool InitStageInStart;

        //Reference for stageControl on the scene
        //Old references for the stage controls, that we might need to access when in transition
        //
        private StageControl CurrentStageControl;
        /// <summary>
        /// Non-null only while a timed transition runs. Every finish or instant path clears it.
        /// </summary>
        private StageControl MovingToStageControl;


        //Transition reference when in transition
        //
        private BaseTransitionModule CurrentTransitionModule;


        //Camera state module snapshots
        //
        private Vector2 cameraModuleInternalValuesFromMainStage;
        /// <summary>
        /// Default camera values of the current transition target, saved at transition start. If
        /// the inventory is opened mid-transition, these become the main-stage snapshot.
        /// </summary>
        private Vector2 cameraModuleInternalValuesFromNextStage;

        //Inner flags
        //
        private bool inTransition;
        /// <summary>
        /// Set by TransitionBackwardStart, which makes CoreTimingUpdate wait for phase 0 instead of
        /// 1.
        /// </summary>
        private bool transitionReversed;
        /// <summary>
        /// Records whether the running transition was requested as a backward move.
        /// handleTransition will not reverse such a transition.
        /// </summary>
        private bool transitionStartedWithMovingBackward;
        /// <summary>
        /// Records which of the two flag sets was locked, so that every exit path unlocks the same
        /// set.
        /// </summary>
        private bool inTransitionWithCancelTrFlag;

        /// <summary>
        /// Flag sets locked in LogicControllerManager for the length of a timed transition. One set
        /// is used when the transition may be canceled, the other when canceling is disabled.
        /// </summary>
        private LogicControllerManager.GameControlingFlagsEnum ControllFlags_FlagsForTransitionsWithCancelTr =
           (LogicControllerManager.GameControlingFlagsEnum)(-30);

        private LogicControllerManager.GameControlingFlagsEnum ControllFlags_FlagsForTransitionsWithoutCancelTr =
           (LogicControllerManager.GameControlingFlagsEnum)(-22);

        public bool InTransition
        {
            get
            {
                return inTransition;
            }
        }

        public bool TransitionReversed
        {
            get
            {
                return transitionReversed;
            }
        }

        public StageGraph ChapterStageGraphP
        {
            get
            {
                return ChapterStageGraph;
            }
        }

        #region Singleton methods
        /// <summary>
        /// Registers with CoreTimingManager, so CoreTimingUpdate runs in the StageManager priority
        /// slot.
        /// </summary>
        public override void Init()
        {
            base.Init();
            MonoSingleton<CoreTimingManager>.Instance().Register(this,CoreTimingManager.CoreTimingPriorityTableUpdate.StageManager);
        }

        public override void Start()
        {
            base.Start();
            // When InitStageInStart is off, other code must call initStage before any stage
            // navigation.
            if (InitStageInStart)
            {
                initStage();
            }
        }
        #endregion

        /// <summary>
        /// Runs while CurrentStageControl is still null, so SetNewStage takes its first-init branch
        /// and no transition is looked up.
        /// </summary>
        public void initStage()
        {
           
            // The name stored in the graph by ResolvePersistanceBeforeEnteringNewStage is resolved
            // back to a live scene object by matching stage names.
            string lastVisitedStageNameInChapter = ChapterStageGraph.GetStoredLastVisitedStage();
            StageControl lastVisitedStageControl = GetStageControlFromSceneByStageName(lastVisitedStageNameInChapter);

            // A null or empty stored name, or a name with no matching control on the scene, both
            // end up here.
            if (lastVisitedStageControl == null)
            {
                //No visited stages in chapter, starting from beginning
                //
                SetNewStage(StartingStageControlID.GetFromComponentsManager() as StageControl, false, false, false);
            }
            else
            {
                //Chapter has been visited before, so it will be placed on last visited position
                //
                SetNewStage(lastVisitedStageControl, false, false, false);
            }

            if (StageInited != null)
            {
                StageInited();
            }
        }


        /// <summary>
        /// Example: during a forward transition, a phase of 0.97 keeps waiting, and the next update
        /// at 1.02 calls TransitionForwardFinish. A reversed transition finishes once the phase
        /// drops to 0 or below.
        /// </summary>
        public void CoreTimingUpdate()
        {
            if (inTransition)
            {
                if (!transitionReversed)
                {
                    if (CurrentTransitionModule.TransitionPhase01 >= 1)
                    {
                        TransitionForwardFinish();
                    }
                }
                else
                {
                    if (CurrentTransitionModule.TransitionPhase01 <= 0)
                    {
                        TransitionBackwardFinish();
                    }
                }
            }
        }

        public void CoreTimingLateUpdate()
        {

        }

        #region Stage methods
        /// <summary>
        /// Returns the first StageControl in the scene array whose stage name matches. A null or
        /// empty name returns null.
        /// </summary>
        private StageControl GetStageControlFromSceneByStageName(string stageName)
        {
            StageControl[] stageControlsOnScene = FindObjectsOfType<StageControl>();
            StageControl stageControlToReturn = null;

            if (!string.IsNullOrEmpty(stageName))
            {
                foreach (StageControl sc in stageControlsOnScene)
                {
                    if (sc.ControledStage.StageName == stageName)
                    {
                        stageControlToReturn = sc;
                        break;
                    }
                }
            }
            
            return stageControlToReturn;
        }

        /// <summary>
        /// While moving forward this returns the target, and while reversed it returns the stage
        /// being returned to. Callers therefore always act on the stage the camera is heading for.
        /// </summary>
        public StageControl GetCurrentStageControl()
        {
           
            StageControl _sc;

            if (inTransition)
            {
                if (transitionReversed)
                {
                    _sc = CurrentStageControl;
                }
                else
                {
                    _sc = MovingToStageControl;
                }
            }
            else
            {
                _sc = CurrentStageControl;
            }
            return _sc;
        }

        public void SendSignalToCurrentStage(string signal)
        {
            SendSignalToStageControl(GetCurrentStageControl(), signal);
        }

        /// <summary>
        /// Has no null check, unlike GetInternalModuleValues, so it needs a stage to have been set
        /// by initStage.
        /// </summary>
        public void changeInternalModuleValues(Vector2 newValues)
        {
            GetCurrentStageControl().ControledStage.StageCameraModule.InternalModuleValues = newValues;
        }

        /// <summary>
        /// Returns Vector2.zero before any stage has been set.
        /// </summary>
        public Vector2 GetInternalModuleValues()
        {
            StageControl _sc = GetCurrentStageControl();
            if (_sc == null)
            {
                return Vector2.zero;
            }
            return _sc.ControledStage.StageCameraModule.InternalModuleValues;
        }

        public void AddInternalModuleValues(Vector2 addValue)
        {
            GetCurrentStageControl().ControledStage.StageCameraModule.InternalModuleValues += addValue;
        }

        /// <summary>
        /// Back requests are dropped while the pause menu is showing.
        /// </summary>
        public void SendBackSignalToCurrentStage()
        {            
            //the PauseManger behaviour can be not in the scene therefore I check for null condition
            if (MonoSingleton<PauseManager>.Instance(true) != null)
            {
                if (!MonoSingleton<PauseManager>.Instance().PauseMenuShowed)
                {
                    handleTransition();
                }
            }
            else
            {
                handleTransition();
            }
        }

        /// <summary>
        /// When idle, the "back" signal goes to the current stage, and the stage itself decides
        /// where to go. During a transition, the request reverses it, unless that transition
        /// started as a backward move.
        /// </summary>
        private void handleTransition()
        {
            if (!inTransition)
            {
                SendSignalToStageControl(CurrentStageControl, StageBackSignal);
            }
            else
            {
                if (!transitionStartedWithMovingBackward)
                {
                    ReverseTransition();
                }
            }
        }

        ///<summary>
        /// Function that resolves stage related information to be constant, so that it can be stored in the game data
        /// This way after the game is loaded it will have stage information
        ///</summary> 
        private void ResolvePersistanceBeforeEnteringNewStage(StageControl fromStage, StageControl newStage, bool dontTrackPreviousStage = false, bool dontStorePreviousStage = false)
        {
            //Storing last visited stage
            //
            if (newStage.ControledStage.StoreLastVisitedStage)
            {
                // Saved by name in the chapter graph, so initStage can reopen this stage later.
                ChapterStageGraph.SetStoredLastVisitedStage(newStage.ControledStage.StageName);
            }

            if (newStage.ControledStage.StoreStageOnceVisitedValue)
            {
                if (!newStage.ControledStage.StageOnceVisited)
                {
                    // Only ever set to true here. It is never cleared.
                    newStage.ControledStage.StageOnceVisited = true;
                }
            }

            //Preserving previous stage control so that it can be returned to the same stage, after the stage has been open from inventory
            //
            //there's a condition that the stageControl does'n have the stageControl equal to null
            //therefore it we don't want to store the previous stage controll or we want to store it incorrecly it can cause problems!
            if (!dontTrackPreviousStage && !dontStorePreviousStage)
            {
                // The previous stage is written only when both flags are false and an origin is
                // given. Calls with a null origin, such as first init and the second call on the
                // instant path, only repeat the last-visited and once-visited writes.
                if (fromStage != null)
                {
                    newStage.ControledStage.PreviousStageControl = fromStage;
                }
            }
        }

        /// <summary>
        /// Used to go back. It prefers the PreviousStageControl recorded on entry, then falls back
        /// to the backup ID in ComponentsManager.
        /// </summary>
        public void SetNewStageAsPreviousStage(bool movingbackward)
        {
            StageControl previousStageControl = null;

            //if the previousStageControl is not equal to the null value we will use that value
            if (CurrentStageControl.ControledStage.PreviousStageControl != null)
            {
                previousStageControl = CurrentStageControl.ControledStage.PreviousStageControl;
            }
            //otherwise we will se the value from the ObjIDComponent
            else
            {
                StageControl objIDStageControl = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(CurrentStageControl.ControledStage.PreviousStageBackupID) as StageControl;
                if (objIDStageControl != null)
                {
                    previousStageControl = objIDStageControl;
                }
            }

            //if the previous stage has not been found loggin an error
            if (previousStageControl == null)
            {
                Logging.LogError("STAGE: " + CurrentStageControl.ControledStage.StageName + " MISSING PREVIOUS STAGE INFO!");
            }

            //if the previous stage has been found
            if (CurrentStageControl != null && previousStageControl != null)
            {
                // dontTrackPreviousStage is true here, so going back does not overwrite the
                // target's own previous stage with the stage being left.
                SetNewStage(previousStageControl, movingbackward, true, false);
            }
        }

        private Vector2 GetDefaultCamModuleValues(StageControl sc)
        {
            Vector2 values = sc.ControledStage.defaultInternalValuesForCamerModule;

            return values;

        }

        /// <summary>
        /// There are four cases. The first call sets up instantly. Stage-to-stage or
        /// inventory-to-inventory without an item jump uses a graph transition. Stage-to-inventory
        /// or inventory-to-stage without an item jump switches instantly and cuts any running
        /// transition. Inventory-to-inventory with JumpBetweenItems swaps instantly. Any other
        /// combination, for example two normal stages with JumpBetweenItems set, does nothing.
        /// </summary>
        public void SetNewStage(StageControl moveToStageControl, bool movingBackward, bool dontTrackPreviousStage, bool JumpBetweenItems)
        {
            bool setStageOnFirstInit = false;

            if (CurrentStageControl == null)
            {
                setStageOnFirstInit = true;
            }


            // First init: the camera jumps straight to the stage defaults, both enter signals are
            // sent, and both events fire with duration 0.
            if (setStageOnFirstInit)
            {
                CurrentStageControl = moveToStageControl;
                MovingToStageControl = null;
                CurrentTransitionModule = null;

                inTransition = false;
                transitionReversed = false;

                //Setting modules to the camera
                //
                MonoSingleton<CameraManager>.Instance().SetCameraModule(CurrentStageControl.ControledStage.StageCameraModule);
                MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);
                MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(null);

                //Initing values to the module
                //
                MonoSingleton<CameraManager>.Instance().InstantTransitionToCurrentModuleWithValues(CurrentStageControl.ControledStage.defaultInternalValuesForCamerModule);
                MonoSingleton<CameraManager>.Instance().ApplyInstantPostProcessingFromModule(CurrentStageControl.ControledStage.StagePostProcessModule);
                MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);

                // The origin is null, so no previous stage is recorded for the first stage.
                ResolvePersistanceBeforeEnteringNewStage(null, CurrentStageControl, dontTrackPreviousStage);
                SendSignalToStageControl(CurrentStageControl, StageEnterSignal);
                SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);


                //Setting camera properties related to the stageControl
                //
                MonoSingleton<CameraManager>.Instance().FarClipPlane = CurrentStageControl.ControledStage.StageFarPlane;
                MonoSingleton<CameraManager>.Instance().FieldOfView = CurrentStageControl.ControledStage.StageFOV;


                if (EnteredStage != null)
                {
                    EnteredStage(CurrentStageControl, 0f);
                }

                if (EnteredStageAfterTransition != null)
                {
                    EnteredStageAfterTransition(CurrentStageControl);
                }

                MonoSingleton<PowersManager>.Instance().RecalculateBetweenWorldPosition();

            }
            else
            {
                // Exactly one of these four is true for any pair of stages.
                bool fromInventoryToInventory = CurrentStageControl.IsInventoryStage && moveToStageControl.IsInventoryStage;
                bool fromStageToStage = !CurrentStageControl.IsInventoryStage && !moveToStageControl.IsInventoryStage;
                bool fromStageToInventory = !CurrentStageControl.IsInventoryStage && moveToStageControl.IsInventoryStage;
                bool fromInventoryToStage = CurrentStageControl.IsInventoryStage && !moveToStageControl.IsInventoryStage;

                if ((fromStageToStage || fromInventoryToInventory) && !JumpBetweenItems)
                {
                    // While a transition runs, a new request is ignored unless it matches the
                    // reverse case below.
                    if (!inTransition)
                    {
                        // While the MoveBetweenStages control flag is locked, the request is
                        // dropped.
                        if (MonoSingleton<LogicControllerManager>.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages))
                        {
                            // Picks the first graph transition whose condition passes for the
                            // current camera values and direction. This lookup also starts the
                            // traversing sound.
                            StageTransition localTransition = GetStageTransition(CurrentStageControl.ControledStage, moveToStageControl.ControledStage, movingBackward, CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues);
                            if (localTransition == null)
                            {
                                Logging.LogError("Transition not found: " + CurrentStageControl.ControledStage.StageName + " --> " + moveToStageControl.ControledStage.StageName);
                            }
                            else if (localTransition.TransitionModule.GetTransitionDuration() > 0)
                            {
                                // Timed path. The old stage stays current until
                                // TransitionForwardFinish swaps it out.
                                CurrentTransitionModule = localTransition.TransitionModule;
                                MovingToStageControl = moveToStageControl;

                                //saving the values that are going to be used when the inventory stage layer will be active
                                cameraModuleInternalValuesFromNextStage = GetDefaultCamModuleValues(MovingToStageControl);
                                // The target's camera module starts from the current values mapped
                                // through the transition's Transformation. The target's defaults
                                // were saved just before, for the inventory case.
                                MovingToStageControl.ControledStage.StageCameraModule.InternalModuleValues = localTransition.Transformation.TransformValues(CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues);

                                localTransition.TransitionModule.InitTransition(CurrentStageControl.ControledStage.StageCameraModule, MovingToStageControl.ControledStage.StageCameraModule, CurrentStageControl.ControledStage, MovingToStageControl.ControledStage);

                                // A nonzero override duration drives the post-process blend on its
                                // own timing. Otherwise the blend uses the camera transition
                                // duration.
                                if (localTransition.TransitionPostProcessModule.GetTransitionDurationOVERRIDE() == 0)
                                {
                                    if (localTransition.TransitionModule.GetTransitionDuration() == 0)
                                    {
                                        MonoSingleton<CameraManager>.Instance().ApplyInstantPostProcessingFromModule(MovingToStageControl.ControledStage.StagePostProcessModule);
                                    }
                                    else
                                    {
                                        localTransition.TransitionPostProcessModule.InitTransition(localTransition.TransitionModule.GetTransitionDuration(), CurrentStageControl.ControledStage.StagePostProcessModule, MovingToStageControl.ControledStage.StagePostProcessModule);
                                        MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(localTransition.TransitionPostProcessModule);
                                    }
                                }
                                else
                                {
                                    localTransition.TransitionPostProcessModule.InitTransition(localTransition.TransitionPostProcessModule.GetTransitionDurationOVERRIDE(), CurrentStageControl.ControledStage.StagePostProcessModule, MovingToStageControl.ControledStage.StagePostProcessModule);
                                    MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(localTransition.TransitionPostProcessModule);
                                }

                                MonoSingleton<CameraManager>.Instance().SetTransitionModule(CurrentTransitionModule);

                                // Order matters: the old stage gets its leave signal, controls are
                                // locked, the direction is recorded, persistence is resolved while
                                // CurrentStageControl is still the origin, and only then does the
                                // target receive its enter signal and the event fire.
                                SendSignalToStageControl(CurrentStageControl, StageLeaveSignal);
                                TransitionForwardStart(localTransition.CancelingTransitionDisabled);
                                // Read by handleTransition and by the reverse check further down.
                                transitionStartedWithMovingBackward = movingBackward;

                                ResolvePersistanceBeforeEnteringNewStage(CurrentStageControl, MovingToStageControl, dontTrackPreviousStage, localTransition.DoNotStorePreviousStageAtTheEndOfTransition);

                                SendSignalToStageControl(MovingToStageControl, StageEnterSignal);

                                //Setting camera properties related to the stageControl
                                //
                                MonoSingleton<CameraManager>.Instance().FarClipPlane = MovingToStageControl.ControledStage.StageFarPlane;

                                if (EnteredStage != null)
                                {
                                    EnteredStage(MovingToStageControl, localTransition.TransitionModule.GetTransitionDuration());
                                }
                            }
                            else
                            {
                                //NONTIMING transition
                                SendSignalToStageControl(CurrentStageControl, StageLeaveSignal);

                                ResolvePersistanceBeforeEnteringNewStage(CurrentStageControl, moveToStageControl, dontTrackPreviousStage, localTransition.DoNotStorePreviousStageAtTheEndOfTransition);
                                // Computed before CurrentStageControl is replaced, because it
                                // reads the old stage's camera values.
                                Vector2 finalIMValues = localTransition.Transformation.TransformValues(CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues);

                                if (localTransition.TransitionPostProcessModule.GetTransitionDurationOVERRIDE() == 0)
                                {
                                    MonoSingleton<CameraManager>.Instance().ApplyInstantPostProcessingFromModule(moveToStageControl.ControledStage.StagePostProcessModule);
                                }
                                else
                                {
                                    localTransition.TransitionPostProcessModule.InitTransition(localTransition.TransitionPostProcessModule.GetTransitionDurationOVERRIDE(), CurrentStageControl.ControledStage.StagePostProcessModule, moveToStageControl.ControledStage.StagePostProcessModule);
                                    MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(localTransition.TransitionPostProcessModule);

                                }

                                CurrentStageControl = moveToStageControl;
                                MovingToStageControl = null;
                                CurrentTransitionModule = null;

                                inTransition = false;
                                transitionReversed = false;

                                //Setting modules to the camera
                                //
                                MonoSingleton<CameraManager>.Instance().SetCameraModule(CurrentStageControl.ControledStage.StageCameraModule);
                                MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);

                                //Initing values to the module
                                //
                                MonoSingleton<CameraManager>.Instance().InstantTransitionToCurrentModuleWithValues(finalIMValues);
                                MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);

                                // Second persistence call, with a null origin. It leaves the
                                // previous stage recorded just above unchanged.
                                ResolvePersistanceBeforeEnteringNewStage(null, CurrentStageControl, dontTrackPreviousStage);
                                SendSignalToStageControl(CurrentStageControl, StageEnterSignal);
                                SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);

                                //Setting camera properties related to the stageControl
                                //
                                MonoSingleton<CameraManager>.Instance().FarClipPlane = CurrentStageControl.ControledStage.StageFarPlane;
                                MonoSingleton<CameraManager>.Instance().FieldOfView = CurrentStageControl.ControledStage.StageFOV;

                                if (EnteredStage != null)
                                {
                                    EnteredStage(CurrentStageControl, 0);
                                }

                                if (EnteredStageAfterTransition != null)
                                {
                                    EnteredStageAfterTransition(CurrentStageControl);
                                }

                            }

                        }

                    }
                    else
                    {
                        //We are trying to move to already undergoing transition stage in backward direction
                        if (transitionStartedWithMovingBackward && CurrentStageControl == moveToStageControl)
                        {
                            // Reached when a transition that began as a backward move is asked to
                            // go to the stage it is leaving. handleTransition refuses to reverse
                            // these, so this is the route that reverses them.
                            ReverseTransition();
                        }
                    }
                }
                else if ((fromStageToInventory || fromInventoryToStage) && !JumpBetweenItems)
                {
                    // Switching to or from an inventory cuts a running transition. The finish
                    // methods will not run, so the locked flag set is released here.
                    if (inTransition)
                    {
                        //unlocking flags so the drawing of the inventory can be safely played
                        //
                        if (inTransitionWithCancelTrFlag)
                        {
                            MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithCancelTr);
                        }
                        else
                        {
                            MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithoutCancelTr);
                        }
                    }

                    //setting snapshot values to be used as default for the next stage
                    Vector2 defValues = GetDefaultCamModuleValues(moveToStageControl);

                    if (!CurrentStageControl.IsInventoryStage && moveToStageControl.IsInventoryStage)
                    {
                        if (inTransition)
                        {
                            // Mid-transition, the live camera values belong to a stage that has
                            // not been reached yet, so the target's saved defaults become the
                            // values to restore later.
                            cameraModuleInternalValuesFromMainStage = cameraModuleInternalValuesFromNextStage;
                        }
                        else
                        {
                            // Captures the live values of the normal stage being left, for the
                            // return trip.
                            cameraModuleInternalValuesFromMainStage = CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues;
                        }
                    }
                    else if(fromInventoryToStage)
                    {

                        //Returning snapshot values to the next stage
                        defValues = cameraModuleInternalValuesFromMainStage;


                        //saving internal values from our inventory stage
                        CurrentStageControl.ControledStage.defaultInternalValuesForCamerModule = CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues;

                    }

                    // No persistence step runs in this branch, so these switches record no
                    // last-visited or previous stage.
                    SendSignalToStageControl(CurrentStageControl, StageLeaveSignal);

                    // Any transition target is dropped, and the camera modules are replaced
                    // without blending.
                    CurrentStageControl = moveToStageControl;
                    MovingToStageControl = null;
                    CurrentTransitionModule = null;

                    inTransition = false;
                    transitionReversed = false;

                    //Setting modules to the camera
                    //
                    MonoSingleton<CameraManager>.Instance().SetCameraModule(CurrentStageControl.ControledStage.StageCameraModule);
                    MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);
                    MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(null);


                    //Initing values to the module
                    //
                    MonoSingleton<CameraManager>.Instance().InstantTransitionToCurrentModuleWithValues(defValues);
                    MonoSingleton<CameraManager>.Instance().ApplyInstantPostProcessingFromModule(CurrentStageControl.ControledStage.StagePostProcessModule);
                    MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);

                    SendSignalToStageControl(CurrentStageControl, StageEnterSignal);
                    SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);


                    //Setting camera properties related to the stageControl
                    //
                    MonoSingleton<CameraManager>.Instance().FarClipPlane = CurrentStageControl.ControledStage.StageFarPlane;
                    MonoSingleton<CameraManager>.Instance().FieldOfView = CurrentStageControl.ControledStage.StageFOV;


                    if (EnteredStage != null)
                    {
                        EnteredStage(CurrentStageControl, 0);
                    }

                    if (EnteredStageAfterTransition != null)
                    {
                        EnteredStageAfterTransition(CurrentStageControl);
                    }
                }
                else if (fromInventoryToInventory && !fromInventoryToStage && !fromStageToInventory && JumpBetweenItems)
                {
                    //Same as before EnteredStage from non-inventory to inventory
                    if (inTransition)
                    {
                        //unlocking flags so the drawing of the inventory can be safely played
                        //
                        if (inTransitionWithCancelTrFlag)
                        {
                            MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithCancelTr);
                        }
                        else
                        {
                            MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithoutCancelTr);
                        }
                    }

                    //setting snapshot values to be used as default for the next stage
                    Vector2 defValues = moveToStageControl.ControledStage.defaultInternalValuesForCamerModule;

                    //saving internal values from our inventory stage
                    CurrentStageControl.ControledStage.defaultInternalValuesForCamerModule = CurrentStageControl.ControledStage.StageCameraModule.InternalModuleValues;

                    // Item jump: the target inventory stage starts from its saved defaults, and
                    // the stage being left stores its live values as its defaults for the next
                    // visit.
                    SendSignalToStageControl(CurrentStageControl, StageLeaveSignal);

                    CurrentStageControl = moveToStageControl;
                    MovingToStageControl = null;
                    CurrentTransitionModule = null;

                    inTransition = false;
                    transitionReversed = false;

                    //Setting modules to the camera
                    //
                    MonoSingleton<CameraManager>.Instance().SetCameraModule(CurrentStageControl.ControledStage.StageCameraModule);
                    MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);
                    MonoSingleton<CameraManager>.Instance().SetTransitionPostProcessModule(null);


                    //Initing values to the module
                    //
                    MonoSingleton<CameraManager>.Instance().InstantTransitionToCurrentModuleWithValues(defValues);
                    MonoSingleton<CameraManager>.Instance().ApplyInstantPostProcessingFromModule(CurrentStageControl.ControledStage.StagePostProcessModule);
                    MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);

                    SendSignalToStageControl(CurrentStageControl, StageEnterSignal);
                    SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);


                    //Setting camera properties related to the stageControl
                    //
                    MonoSingleton<CameraManager>.Instance().FarClipPlane = CurrentStageControl.ControledStage.StageFarPlane;
                    MonoSingleton<CameraManager>.Instance().FieldOfView = CurrentStageControl.ControledStage.StageFOV;


                    if (EnteredStage != null)
                    {
                        EnteredStage(CurrentStageControl, 0);
                    }

                    if (EnteredStageAfterTransition != null)
                    {
                        EnteredStageAfterTransition(CurrentStageControl);
                    }
                }
            }

        }

        private void ReverseTransition()
        {
            // Reversal needs a running transition that is not already reversed, and the
            // CancelingTransition control flag must be open.
            if (inTransition && MonoSingleton<LogicControllerManager>.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.CancelingTransition) && !transitionReversed)
            {

                //stop audio sound at the end of the transition in case the backward rotation
                MonoSingleton<AudioManager>.Instance().StopAudioSound("ui_zoom_in_S");
                MonoSingleton<AudioManager>.Instance().StopAudioSound("ui_zoom_out_S");

                // Looks for a graph edge from the target back to the current stage. If none
                // exists, nothing changes and the forward transition continues.
                StageTransition localTransition = GetStageTransitionForReverse(MovingToStageControl.ControledStage, CurrentStageControl.ControledStage);

                if (localTransition != null)
                {
                    TransitionBackwardStart(localTransition.DoNotStorePreviousStageAtTheEndOfTransition);
                }
            }
        }

        /// <summary>
        /// A null stage is skipped, so signals sent before init or to a missing stage do nothing.
        /// </summary>
        private void SendSignalToStageControl(StageControl sc, string signal)
        {
            if (sc != null)
            {
                CustomSignalEventData customSignalEvent = new CustomSignalEventData(signal);
                sc.NewEvent(customSignalEvent, false);
            }
        }
        #endregion


        #region Transitions
        /// <summary>
        /// Re-initialises the running transition with the same two stages. Outside a timed
        /// transition MovingToStageControl is null, so this does nothing.
        /// </summary>
        public void RefreshCurrentTransitionModule()
        {
            if (CurrentTransitionModule !=null &&  CurrentStageControl != null && MovingToStageControl != null)
            {
                CurrentTransitionModule.InitTransition(CurrentStageControl.ControledStage.StageCameraModule, MovingToStageControl.ControledStage.StageCameraModule, CurrentStageControl.ControledStage, MovingToStageControl.ControledStage);
            }
        }

        /// <summary>
        /// The flag set chosen here is recorded in inTransitionWithCancelTrFlag so the finish
        /// methods unlock the same one.
        /// </summary>
        private void TransitionForwardStart(bool cancelTransitionDisabled)
        {
            inTransition = true;

            if (cancelTransitionDisabled)
            {
                MonoSingleton<LogicControllerManager>.Instance().lockControl(ControllFlags_FlagsForTransitionsWithoutCancelTr);
                inTransitionWithCancelTrFlag = false;
            }
            else
            {
                MonoSingleton<LogicControllerManager>.Instance().lockControl(ControllFlags_FlagsForTransitionsWithCancelTr);
                inTransitionWithCancelTrFlag = true;
            }
        }

        /// <summary>
        /// Called only for a non-reversed transition, so transitionReversed is already false. The
        /// target becomes current, and the camera switches from the transition module to its
        /// module.
        /// </summary>
        private void TransitionForwardFinish()
        {

            CurrentStageControl = MovingToStageControl;
            MovingToStageControl = null;
            CurrentTransitionModule = null;

            inTransition = false;

            //Setting modules to the camera
            //
            MonoSingleton<CameraManager>.Instance().SetCameraModule(CurrentStageControl.ControledStage.StageCameraModule);
            MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);
            MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);


            if (inTransitionWithCancelTrFlag)
            {
                MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithCancelTr);
            }
            else
            {
                MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithoutCancelTr);
            }

            // Only the after-transition signal is sent here, because the enter signal already went
            // out when the transition started.
            SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);

            if (EnteredStageAfterTransition != null)
            {
                EnteredStageAfterTransition(CurrentStageControl);
            }
        }

        /// <summary>
        /// Only marks the reversal. The transition module stays installed, and CoreTimingUpdate now
        /// waits for its phase to reach 0.
        /// </summary>
        private void TransitionBackwardStart(bool dontStorePreviousStage)
        {
            SendSignalToStageControl(MovingToStageControl, CancelingTransition);
            SendSignalToStageControl(MovingToStageControl, StageLeaveSignal);
            transitionReversed = true;
            // dontTrackPreviousStage is true, so a reversal never writes a previous stage.
            ResolvePersistanceBeforeEnteringNewStage(MovingToStageControl, CurrentStageControl, true , dontStorePreviousStage);
            SendSignalToStageControl(CurrentStageControl, StageEnterSignal);

            //Setting camera  farPlane properties related to the stageControl
            //
            MonoSingleton<CameraManager>.Instance().FarClipPlane = CurrentStageControl.ControledStage.StageFarPlane;
            MonoSingleton<CameraManager>.Instance().FieldOfView = CurrentStageControl.ControledStage.StageFOV;

            if (EnteredStage != null)
            {
                EnteredStage(CurrentStageControl, 0);
            }
        }

        /// <summary>
        /// CurrentStageControl was never replaced during the transition, so only the transition
        /// state is cleared and the camera module is not set again.
        /// </summary>
        private void TransitionBackwardFinish()
        {
            MovingToStageControl = null;
            CurrentTransitionModule = null;

            inTransition = false;
            transitionReversed = false;

            //Setting modules to the camera
            //
            MonoSingleton<CameraManager>.Instance().SetTransitionModule(null);

            MonoSingleton<CameraManager>.Instance().FinishPostProcessingInStageControl(CurrentStageControl);


            if (inTransitionWithCancelTrFlag)
            {
                MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithCancelTr);
            }
            else
            {
                MonoSingleton<LogicControllerManager>.Instance().unlockControl(ControllFlags_FlagsForTransitionsWithoutCancelTr);
            }

            // Completes the enter sequence begun in TransitionBackwardStart for the stage returned
            // to.
            SendSignalToStageControl(CurrentStageControl, StageEnterAfterTrSignal);

            if (EnteredStageAfterTransition != null)
            {
                EnteredStageAfterTransition(CurrentStageControl);
            }
        }


        /// <summary>
        /// Unlike GetStageTransition, this ignores condition modules and plays no sound. The first
        /// edge matching both ends is returned.
        /// </summary>
        private StageTransition GetStageTransitionForReverse(StageNode fromStage, StageNode toStage)
        {
            //Finding right transition from SC graph data
            //
            StageTransition localTransition = null;
            foreach (StageTransition _st in fromStage.StageTransitions)
            {
                if (_st.StageOrigin == fromStage && _st.StageDestination == toStage)
                {
                    localTransition = _st;
                    break;
                }
            }

            return localTransition;
        }

        /// <summary>
        /// Candidates are checked in StageTransitions order, and the first one whose condition
        /// passes is chosen, even if later edges would also pass.
        /// </summary>
        private StageTransition GetStageTransition(StageNode fromStage, StageNode toStage, bool movingBackwards, Vector2 curStageModVals)
        {
            //Finding right transition from SC graph data
            //
            StageTransition localTransition = null;
            foreach (StageTransition _st in fromStage.StageTransitions)
            {
                if (_st.StageOrigin == fromStage && _st.StageDestination == toStage)
                {
                    bool transitionConditionSatisfied = ((_st.TransitionConditionModule as BasicTransitionConditionModule)).Eval(curStageModVals, movingBackwards);
                    if (transitionConditionSatisfied)
                    {
                        localTransition = _st;
                        break;
                    }

                }
            }

            if (localTransition != null)
            {
                // MoveBackAndForth plays the zoom-out sound when moving backward and zoom-in
                // otherwise. MoveForwardOnly always plays zoom-in. Any other type plays nothing.
                // The sound starts at lookup, even when the transition turns out to have zero
                // duration.
                if (localTransition.TransitionModule.TraversingSound == BaseTransitionModule.TraversingSoundType.MoveBackAndForth)
                {
                    if (movingBackwards)
                    {
                        MonoSingleton<AudioManager>.Instance().PlayAudioSound("ui_zoom_out_S");
                    }
                    else
                    {
                        MonoSingleton<AudioManager>.Instance().PlayAudioSound("ui_zoom_in_S");
                    }
                }
                else if(localTransition.TransitionModule.TraversingSound == BaseTransitionModule.TraversingSoundType.MoveForwardOnly)
                {
                    MonoSingleton<AudioManager>.Instance().PlayAudioSound("ui_zoom_in_S");
                }
            }

            return localTransition;
        }
        #endregion

    }
}
