/*
 * Moves a part in steps driven by rotating a hexagon action object. While movement is not blocked,
 * the inverted rotation phase is shaped by the current step's curve and places MovingPart between
 * that step's start and end transforms. Entering LTrig or RTrig blocks movement and deactivates
 * the hexagon. If the zone matches the step's CorrectMove, that step is done. Otherwise every step
 * is cleared, and the part lerps from where it stopped to PositionToReset as the hexagon turns.
 * Stage switching is locked from snap start to snap end, and the end of a snap re-enables the
 * hexagon, clears both flags and checks for completion.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;

//////////////////////////////////////////////
/////USE IN THE HOUSE WITH ACTION OBJECT//////
//////////////////////////////////////////////
public class SixSidedBoxMiniGame : BaseMiniGame,
    IEndSnappingHandlerActionObject,
    IStartSnappingHandlerActionObject,
    IEnterTriggerZoneHandleActionObject,
    IEndMovingHandlerActionObject,
    IStartMovingHandlerActionObject,
    IMovingHandlerActionObject
{
    
    [SerializeField] private SnapNormalRotationActionObject Hexagon;
    [SerializeField] private Transform MovingPart;
    [SerializeField] private Transform PositionToReset;
    [SerializeField] private AnimationCurve ResetingMOD;

    [SerializeField] private List<StepInformation> minigameSteps = new List<StepInformation>();

    /// <summary>
    /// StepDone is not serialized, so progress is never stored with the inspector data and starts
    /// false.
    /// </summary>
    [Serializable]
    class StepInformation
    {
        public Transform StepPositionForMovingPartStart;
        public Transform StepPositionForMovingPartEnd;
        public AnimationCurve Mod;
        public CorrectMoveType CorrectMove;

        [NonSerialized]
        public bool StepDone = false;
    }

    enum CorrectMoveType
    { 
        Left,
        Right
    }

    private bool reseting = false;
    

    private Vector3 startintResetPos;
    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Needs the stage check and every step done; an empty step list counts as done.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool toReturn = false;

        if (correctStageUsage() && correctMinigameDone())
        {
            toReturn = true;
        }
       

        return toReturn;
    }

    private bool correctMinigameDone()
    {
        bool toReturn = true;
        foreach (StepInformation si in minigameSteps)
        {
            if (!si.StepDone)
            {
                toReturn = false;
                break;
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Returns the first unfinished step in list order, or null once all are done, so steps are
    /// completed strictly in sequence.
    /// </summary>
    private StepInformation FindStepIAmOn()
    {
        StepInformation toReturn = null;
        foreach (StepInformation si in minigameSteps)
        {
            if (!si.StepDone)
            {
                toReturn = si;
                break;
            }
        }

        return toReturn;
    }

   
    private void hexagonActivation(bool enable)
    {
        if (enable)
        {
            
                Hexagon.enabledAllRigidBodyColliders(enable);
            
        }
        else
        {
            Hexagon.deactivateAO();
        }
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();

        hexagonActivation(true);
        // HexagonMoving checks this flag, so movement callbacks outside the mini-game leave
        // MovingPart in place.
        InMinigame = true;
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();

        hexagonActivation(false);
        InMinigame = false;
    }
    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Stops moving between stages for the duration of the snap; OnEndSnappingActionObject
        // releases it.
        MonoSingleton<LogicControllerManager>.Instance().lockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        MonoSingleton<LogicControllerManager>.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
        hexagonActivation(true);
        block = false;
        reseting = false;
        // block and reseting are cleared before the end check, so the next rotation drives the
        // next unfinished step.
        CheckEndMiniGame();
    }

    private const string LTrig = "LTrig";
    private const string RTrig = "RTrig";

    private const string Center = "Center";

    private bool block = false;
    private bool InMinigame = false;
    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        // Runs before the step is updated, so the part's last position is computed for the step
        // that is still current.
        HexagonMoving();
        StepInformation si = FindStepIAmOn();
        if (triggerZone == LTrig || triggerZone == RTrig)
        {
            block = true;
            hexagonActivation(false);
        }

        if (si != null)
        {
            if (triggerZone == LTrig && si.CorrectMove == CorrectMoveType.Left)
            {
                si.StepDone = true;
            }
            else if (triggerZone == RTrig && si.CorrectMove == CorrectMoveType.Right)
            {
                si.StepDone = true;
            }
            else if ((triggerZone == LTrig && si.CorrectMove == CorrectMoveType.Right) || (triggerZone == RTrig && si.CorrectMove == CorrectMoveType.Left))
            {
                reseting = true;
                startintResetPos = MovingPart.transform.position;
                foreach (StepInformation si2 in minigameSteps)
                {
                    si2.StepDone = false;
                }

            }
        }
    }

    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        HexagonMoving();
    }

    public void OnMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        HexagonMoving();
    }

    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        HexagonMoving();
    }

    /// <summary>
    /// Example: a rotating phase of 0.25 gives 0.75, which the step's Mod curve maps before the
    /// lerp. While the hexagon is blocked and not resetting, the part does not move.
    /// </summary>
    public void HexagonMoving()
    {
        if (InMinigame)
        {
            if (!block)
            {
                var phase = 1 - Hexagon.getRotatingPhase();


                StepInformation si = FindStepIAmOn();
                if (si != null)
                {
                    MovingPart.transform.position = Vector3.Lerp(si.StepPositionForMovingPartStart.position, si.StepPositionForMovingPartEnd.position, si.Mod.Evaluate(phase));
                }
            }
            else if (reseting)
            {
                var phase = 1 - Hexagon.getRotatingPhase();

                MovingPart.transform.position = Vector3.Lerp(startintResetPos, PositionToReset.position, ResetingMOD.Evaluate(phase));
            }
        }
    }
}
