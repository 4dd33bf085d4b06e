/*
 * Runs a dial puzzle in which a pointer circle chooses which puzzle circle is parented to a
 * rotating main circle, so turning the main circle carries only that chosen puzzle. The choice
 * matches the pointer's snap angle against each circle's angleOfThisObserverByPointer. Any
 * received signal plays a button sequence: input is locked, a correct or wrong sound plays, the
 * button and symbol holders move, and the game either ends or everything moves back. The game is
 * finished when correctStageUsage holds and every circle's finish point lies inside its finish
 * zone box. Starting a drag on either circle deactivates the other and disables the button until
 * the snap ends.
 */
using System.Collections;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CirclesWithPointerMiniGame : BaseMiniGame, IReceiveSignalHandler, IEndSnappingHandlerActionObject, IInitializePotentialDragHandlerActionObject
{
    [Header("MainCircleMoving")]
    [SerializeField]
    private SnapNormalRotationActionObject mainCircle;
    
    [Header("PointerCircle")]
    [SerializeField]
    private SnapNormalRotationActionObject pointerCircle;
    
    [Header("MainButton")]
    [SerializeField]
    private Collider mainButton;

    [SerializeField]
    private Transform buttonDown;

    [SerializeField]
    private Transform buttonUp;

    /// <summary>
    /// The puzzle transform currently parented to the main circle; it starts as the first circle's
    /// puzzle.
    /// </summary>
    private Transform lastCircleTransform;

    [Header("Circles")]
    [SerializeField]
    private System.Collections.Generic.List<CircleInformation> circles = new System.Collections.Generic.List<CircleInformation>();
    
    [SerializeField]
    private float durationMainButtonClick = 0.5f;
    
    [SerializeField] 
    private AnimationCurve animCurveMainButtonClick = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("SymbolHolders")]
    [SerializeField]
    private System.Collections.Generic.List<SymbolHolder> symbolHolders = new System.Collections.Generic.List<SymbolHolder>();
    
    [SerializeField]
    private float durationSymbolHolders = 0.5f;
    
    [SerializeField] 
    private AnimationCurve animCurveSymbolHolders = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [System.Serializable]
    private class CircleInformation
    {
        public Transform puzzle;
        /// <summary>
        /// Pointer snap angle that selects this circle; compared by exact equality with the
        /// pointer's current snap angle.
        /// </summary>
        public float angleOfThisObserverByPointer;
        public BoxCollider finishZone;
        public Transform finishPoint;
    }
    
    [System.Serializable]
    private class SymbolHolder
    {
        public Transform mainHolder;
        public Transform start;
        public Transform end;
    }

    public override void Awake()
    {
        base.Awake();

        // Requires at least one circle; the first one is the puzzle attached when the game is
        // entered, before the pointer has snapped.
        lastCircleTransform = circles[0].puzzle.transform;
    }
    
    protected override bool IsMiniGameFinished()
    {
        bool result = false;
        
        if (correctStageUsage() && checkEndZones())
        {
            result = true;
            // A true result also exits the mini game, deactivating both circles and disabling the
            // button and the finish zones.
            exitMiniGame();
        }

        return result;
    }

    private bool checkEndZones()
    {
        bool result = true;

        foreach (var circle in circles)
        {
            // One finish point outside its oriented box fails the whole check; an empty list
            // passes.
            if (!MathematicFunctions.pointInOABB(circle.finishPoint.position, circle.finishZone))
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        
        {
            // Attaching the selected puzzle to the main circle makes it turn along with it.
            lastCircleTransform.SetParent(mainCircle.transform);
            
            pointerCircle.enabledAllRigidBodyColliders(true);
            mainCircle.enabledAllRigidBodyColliders(true);
            mainButton.enabled = true;
        }

        enableZones(true);
    }

    private void enableZones(bool enable)
    {
        foreach (var circle in circles)
        {
            circle.finishZone.enabled = enable;
        }
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();

        mainCircle.deactivateAO(true, true, true, false);
        pointerCircle.deactivateAO(true, true, true, false);
        mainButton.enabled = false;
        enableZones(false);
    }
    
    IEnumerator buttonClickHandle()
    {
        MonoSingleton<LogicControllerManager>.Instance().LockEverything();

        // This check decides only the sound; a true result here already calls exitMiniGame before
        // the press animation runs.
        if (IsMiniGameFinished())
        {
            MonoSingleton<AudioManager>.Instance().PlayAudioSound("button_correct_S");
        }
        else
        {
            MonoSingleton<AudioManager>.Instance().PlayAudioSound("button_wrong_S");
        }

        // The button press is awaited, then the symbol holders are sent to their end positions
        // without waiting on each move.
        yield return MonoSingleton<CustomCoroutinesManager>.Instance().move(mainButton.transform, buttonDown, durationMainButtonClick, animCurveMainButtonClick);

        foreach (var holder in symbolHolders)
        {
            MonoSingleton<CustomCoroutinesManager>.Instance().move(holder.mainHolder, holder.end, durationSymbolHolders, animCurveSymbolHolders);
        }
        
        // Waiting the holders' duration covers their unawaited moves; the two end-of-frame yields
        // delay the second check by two more frames.
        yield return new WaitForSeconds(durationSymbolHolders);
        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        
        // The finish check runs again here; on success the holders and button are left in their
        // end positions and CheckEndMiniGame is called, otherwise the holders return to start and
        // the button rises.
        if (IsMiniGameFinished())
        {
            CheckEndMiniGame();
        }
        else
        {
            foreach (var holder in symbolHolders)
            {
                MonoSingleton<CustomCoroutinesManager>.Instance().move(holder.mainHolder, holder.start, durationSymbolHolders, animCurveSymbolHolders);
            }
        
            yield return new WaitForSeconds(durationSymbolHolders);
            yield return MonoSingleton<CustomCoroutinesManager>.Instance().move(mainButton.transform, buttonUp, durationMainButtonClick, animCurveMainButtonClick);
        }
        
        // Reached on both branches, so input is unlocked whether the answer was right or wrong.
        MonoSingleton<LogicControllerManager>.Instance().UnlockEverything();
    }
    
    CircleInformation findCircleByAngle()
    {
        // Returns the first circle whose angle equals the pointer's snap angle, e.g. a pointer
        // snapped at 90 selects the circle set to 90; no match gives null.
        return circles.Find(i => i.angleOfThisObserverByPointer == pointerCircle.getCurrentSnapInfoIfExist().snapAngle);
    }

    public void OnReceiveSignal(MonoBehaviour from, string signal, bool sendOutOfCurrentStage = false)
    {
        // The sender and signal text are ignored; every signal starts a button sequence.
        StartCoroutine(buttonClickHandle());
    }

    private void resetAllCirclesParent()
    {
        foreach (var circle in circles)
        {
            // Puts every puzzle back under this object so only the newly chosen one follows the
            // main circle.
            circle.puzzle.SetParent(transform);
        }
    }
    
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Objects that are not rotation controls become null and match neither circle, but still
        // re-enable the button below.
        var candidate = currentAO as SnapNormalRotationActionObject;
        
        if (candidate == pointerCircle)
        {
            // Order matters: all puzzles are detached first, then the one matching the pointer's
            // new angle is attached, then the main circle is enabled again.
            resetAllCirclesParent();
            lastCircleTransform = findCircleByAngle().puzzle;
            lastCircleTransform.SetParent(mainCircle.transform);
            mainCircle.enabledAllRigidBodyColliders(true);
        }

        if (candidate == mainCircle)
        {
            pointerCircle.enabledAllRigidBodyColliders(true);
        }

        // Any finished snap re-enables the button, which was disabled when the drag began.
        mainButton.enabled = true;
    }

    public void OnInitializePotentialDragActionObject(PointerEventData eventData, BaseActionObject current)
    {
        var candidate = current as SnapNormalRotationActionObject;
        
        if (candidate == pointerCircle)
        {
            mainCircle.deactivateAO(true,true,true);
        }
        else if(candidate == mainCircle)
        {
            pointerCircle.deactivateAO(true,true,true);
        }
        
        // The button stays off during every drag, so a press cannot start while a circle is
        // mid-turn.
        mainButton.enabled = false;
    }
}
