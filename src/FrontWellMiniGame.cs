/*
 * Runs an ordered placement puzzle in which circles slide along curves into snap points, and each
 * must land on its assigned snap in a fixed sequence. A snap start locks all input, disables the
 * circle and records the matching SnapsInfo. The snap end turns that snap's lock object and, half
 * a second later, checks the placement. A right placement advances the shared order counter. A
 * wrong one slides the current circle and every earlier placed circle back to their fallback
 * points, turns their locks back and restarts the count at 1. Input comes back through
 * waitForFinishAndUnlock only after the check has run, and that coroutine then re-enables the
 * circles still to be placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;
using FENTATRA.House.Core.Managers;

public class FrontWellMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame, IEndSnappingHandlerActionObject, IStartSnappingHandlerActionObject
{
    /// <summary>
    /// Pairs a movable circle with the snap point it must end on and its position in the required
    /// sequence, which is compared for equality with the order field.
    /// </summary>
    [System.Serializable]
    class CircleInformation
    {
        public SnapLinearCustomCurveMovementActionObject circle;
        public CustomSnapForCurvePoint finishSnap;
        public int order;
    }
    /// <summary>
    /// Ties a finish snap to the lock transform that turns when a circle snaps there and to the
    /// fallback transform that a wrongly placed circle returns to.
    /// </summary>
    [System.Serializable]
    class SnapsInfo
    {
        public CustomSnapForCurvePoint finishSnap;
        public Transform lockObject;
        public Transform fallBack;


        /// <summary>
        /// Filled in Awake from the fallBack transform. deactivateAllLocks and activateLockBySnap
        /// toggle this collider, not one on lockObject.
        /// </summary>
        [HideInInspector] public Collider collider;

    }
    /// <summary>
    /// Degrees added to a lock's local Y angle on each snap end and subtracted again on reset.
    /// </summary>
    private const float ROTATION_LOCK = 25f;
    private const float WAIT_FOR_RESET_MINIGAME = .5f;
    private const float TOTAL_WAIT_FOR_UNLOCK = .75f;

    [SerializeField]
    private List<CircleInformation> circles = new List<CircleInformation>();
    [SerializeField]
    private List<SnapsInfo> snapsInfo = new List<SnapsInfo>();

    /// <summary>
    /// Sequence number the next correct placement must carry. It starts at 1, goes up by one per
    /// correct placement and is set back to 1 on any wrong one.
    /// </summary>
    private int order = 1;

    [Header("FallBackInfo")]
    [SerializeField]
    private float movingTimeFallBack = .25f;
    [SerializeField]
    private AnimationCurve phaseCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [Header("LocksRotationInfo")]
    [SerializeField]
    private float rotationTime = .2f;
    [SerializeField]
    private AnimationCurve phaseCurveRotation = AnimationCurve.Linear(0, 0, 1, 1);

    [SerializeField]
    private string correctAudioItem = "symbol_correct_S";
    [SerializeField]
    private string incorrectAudioItem = "symbol_wrong_S";

    /// <summary>
    /// Set when a snap starts on a listed finish snap and cleared once input is unlocked.
    /// OnEndSnappingActionObject does nothing while it is null.
    /// </summary>
    private SnapsInfo currentSnapInfo;
    /// <summary>
    /// False from a snap start until waitForFinishAndUnlock finishes, so no second round starts
    /// while one is running.
    /// </summary>
    private bool finishRound = true;
    /// <summary>
    /// Cleared on snap start and set again at the end of waitForRotationLock.
    /// waitForFinishAndUnlock polls it before giving input back.
    /// </summary>
    private bool placementResolved = true;

    public override void Awake()
    {
        base.Awake();

        // Each fallBack is expected to carry a Collider, because the lock methods enable and
        // disable it without a null check.
        for (int i = 0; i < snapsInfo.Count; i++)
        {
            this.snapsInfo[i].collider = this.snapsInfo[i].fallBack.GetComponent<Collider>();
        }

    }

    protected override bool IsMiniGameFinished()
    {
        bool isFinished = false;

        // order reaches 8 after seven correct placements in a row since the last reset (1 to 8).
        // Once finished, input is unlocked here and all coroutines on this component are stopped,
        // so a pending waitForFinishAndUnlock cannot later run checkStateMiniGame.
        if (correctStageUsage() && this.order == 8)
        {
            isFinished = true;
            MonoSingleton<LogicControllerManager>.Instance(false).UnlockEverything();
            StopAllCoroutines();
        }

        return isFinished;
    }

    void enableAllCircles(bool enable)
    {
        for (int i = 0; i < circles.Count; i++)
        {

            if (enable)
            {
                circles[i].circle.enabledAllRigidBodyColliders(enable);
            }
            else
            {
                circles[i].circle.deactivateAO();
            }

        }
    }

    /// <summary>
    /// Slides the circle from where it is to the fallback over movingTimeFallBack seconds, shaped
    /// by phaseCurve, with snapping off so no snap point catches it on the way. The loop runs until
    /// counter passes the duration, so the last frame lands at phase 1. With a duration of 0 it
    /// runs once and jumps straight to the end, because the division gives infinity and Clamp01
    /// turns that into 1.
    /// </summary>
    IEnumerator moveObject(Transform endPosition, SnapLinearCustomCurveMovementActionObject movingObject)
    {
        
        movingObject.snapEnabled = false;
        Vector3 actualPosition = movingObject.transform.position;
        float counter = 0;
        float phase = 0f;


        while (movingTimeFallBack >= counter)
        {
            counter += Time.deltaTime;
            phase = Mathf.Clamp01(counter / movingTimeFallBack);
            movingObject.transform.position = Vector3.Lerp(actualPosition, endPosition.transform.position, phaseCurve.Evaluate(phase));
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        }

        movingObject.snapEnabled = true;
        
    }

    /// <summary>
    /// Turns the transform by angle degrees about its local Y axis over rotationTime, starting from
    /// the angles read at the start. For example, a lock at Y 10 goes to 35 with ROTATION_LOCK and
    /// back to 10 with -ROTATION_LOCK.
    /// </summary>
    IEnumerator rotationObject(Transform rotationObject, float angle)
    {
        float counter = 0;
        float phase = 0f;
        Quaternion actualRotation = rotationObject.transform.localRotation;
        Quaternion endRotation = Quaternion.Euler(
            rotationObject.localEulerAngles.x,
            rotationObject.localEulerAngles.y + angle,
            rotationObject.localEulerAngles.z
            );

        while (rotationTime >= counter)
        {
            counter += Time.deltaTime;
            phase = Mathf.Clamp01(counter / rotationTime);
            rotationObject.transform.localRotation = Quaternion.Lerp(actualRotation, endRotation, phaseCurveRotation.Evaluate(phase));
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        }
    }

    /// <summary>
    /// A placement is right only if some circle entry matches all three conditions: its finish snap
    /// is the one recorded at snap start, its order equals the current order, and its circle is the
    /// one that snapped. On a match, all circles and lock colliders are turned off, and
    /// checkStateMiniGame turns the needed ones back on after the unlock.
    /// </summary>
    bool checkRightPlacement(SnapLinearCustomCurveMovementActionObject current)
    {
        bool correct = false;
        for (int i = 0; i < circles.Count; i++)
        {
            
            if (circles[i].finishSnap == currentSnapInfo.finishSnap && this.order == circles[i].order && circles[i].circle == current)
            {
                correct = true;
                enableAllCircles(false);
                this.deactivateAllLocks();
            }
        }

        return correct;
    }

    /// <summary>
    /// Undoes the round. The circle that just snapped and every circle placed earlier (order below
    /// the current count) have their locks turned back by ROTATION_LOCK and slide to their
    /// fallbacks, and then the count restarts at 1. Lookups for the current circle use the snap it
    /// is on now, which may differ from its assigned finishSnap.
    /// </summary>
    void resetMiniGame(SnapLinearCustomCurveMovementActionObject current)
    {
        StartCoroutine(rotationObject(findLockObjectBySnap(current.getCurrentSnapInfoIfExist() as CustomSnapForCurvePoint), -ROTATION_LOCK));
        StartCoroutine(moveObject(findFallBackBySnap(current.getCurrentSnapInfoIfExist() as CustomSnapForCurvePoint), current));
        for (int i =0; i< circles.Count;i++)
        {
            if (circles[i].order < this.order && circles[i].circle != current)
            {
                StartCoroutine(rotationObject(findLockObjectBySnap(circles[i].finishSnap), -ROTATION_LOCK));
                StartCoroutine(moveObject(findFallBackBySnap(circles[i].finishSnap), circles[i].circle));
            }
        }

        this.deactivateAllLocks();

        order=1;

        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound(incorrectAudioItem);

    }

    /// <summary>
    /// Linear search that returns the first matching entry's lock, or null when no SnapsInfo uses
    /// that snap.
    /// </summary>
    Transform findLockObjectBySnap(CustomSnapForCurvePoint snap)
    {
        Transform snapInfo = null;
        for (int i = 0; i < snapsInfo.Count;i++)
        {
            if (snapsInfo[i].finishSnap == snap)
            {
                snapInfo = snapsInfo[i].lockObject;
                break;
            }
        }

        return snapInfo;
    }

    /// <summary>
    /// Same lookup as findLockObjectBySnap, but it returns the fallback point.
    /// </summary>
    Transform findFallBackBySnap(CustomSnapForCurvePoint snap)
    {
        Transform transform = null;

        for (int i = 0; i < snapsInfo.Count; i++)
        {
            if (snapsInfo[i].finishSnap == snap)
            {
                transform = snapsInfo[i].fallBack;
                break;
            }
        }

        return transform;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        // Rebuilds the state for the current order, so reentering keeps earlier correct
        // placements.
        checkStateMiniGame();
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        enableAllCircles(false);
        deactivateAllLocks();
    }

    

    private void deactivateAllLocks()
    {
        for (int i = 0; i < snapsInfo.Count; i++)
        {
            snapsInfo[i].collider.enabled = false;
        }
    }

    private void activateLockBySnap(CustomSnapForCurvePoint snap)
    {
        for(int i = 0; i < snapsInfo.Count; i++)
        {
            if(snapsInfo[i].finishSnap == snap)
            {
                snapsInfo[i].collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Circles not yet placed (order at or above the count) get their colliders enabled, while
    /// circles already placed only get the collider on their finish snap's fallback enabled. With
    /// order 3, circles 1 and 2 have only their fallback colliders on, and circles 3 and up are
    /// enabled again.
    /// </summary>
    private void checkStateMiniGame()
    {
        for (int i = 0; i < circles.Count; i++)
        {
            
            if (circles[i].order >= order)
            {
                circles[i].circle.enabledAllRigidBodyColliders(true);
            }
            if(circles[i].order < order)
            {
                activateLockBySnap(circles[i].finishSnap);
            }

        }       
    }

    void resolveLockRotation(SnapsInfo snapInfo, float angle)
    {
        StartCoroutine(rotationObject(snapInfo.lockObject, angle));
    }

    /// <summary>
    /// Only a snap onto one of the listed finish snaps starts a round; any other snap leaves the
    /// state untouched.
    /// </summary>
    void checkLockMiniGame(SnapLinearCustomCurveMovementActionObject current)
    {
        for (int i = 0; i < snapsInfo.Count; i++)
        {

            if (snapsInfo[i].finishSnap == current.getCurrentSnapInfoIfExist() as CustomSnapForCurvePoint)
            {
                // Input stays locked for at least TOTAL_WAIT_FOR_UNLOCK (0.75 s) and until the
                // check in waitForRotationLock has run, so the check runs before control returns.
                MonoSingleton<LogicControllerManager>.Instance(false).LockEverything();
                StartCoroutine(waitForFinishAndUnlock());
                this.finishRound = false;
                this.placementResolved = false;
                current.deactivateAO(true, true, true);
                currentSnapInfo = snapsInfo[i];
           
            }
        }      
    }

    /// <summary>
    /// The correct sound plays before the check, so a wrong placement is followed by the incorrect
    /// sound from resetMiniGame. placementResolved is set last, so waitForFinishAndUnlock only
    /// unlocks after the order change or the reset has been applied.
    /// </summary>
    IEnumerator waitForRotationLock(SnapLinearCustomCurveMovementActionObject current)
    {
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound(correctAudioItem);

        yield return new WaitForSeconds(WAIT_FOR_RESET_MINIGAME);

        if(checkRightPlacement(current))
        {
            order++;
            CheckEndMiniGame();
        }
        else
        {
            resetMiniGame(current);
        }        
        placementResolved = true;
    }

    /// <summary>
    /// The wait starts at snap start, so input stays locked for at least 0.75 s and then until the
    /// placement check has finished, whichever comes later.
    /// </summary>
    IEnumerator waitForFinishAndUnlock()
    {
        yield return new WaitForSeconds(TOTAL_WAIT_FOR_UNLOCK);

        while (!placementResolved)
        {
            yield return null;
        }

        MonoSingleton<LogicControllerManager>.Instance(false).UnlockEverything();
        // Runs with the order left by the check, so after a reset (order 1) every circle gets its
        // colliders back.
        checkStateMiniGame();

        this.finishRound = true;
        this.currentSnapInfo = null;
    }

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        if (finishRound)
        {
            SnapLinearCustomCurveMovementActionObject choose = currentAO as SnapLinearCustomCurveMovementActionObject;
            checkLockMiniGame(choose);
        }
    }

    /// <summary>
    /// Reacts only when a snap start recorded a SnapsInfo. The lock turn and the delayed check then
    /// run side by side.
    /// </summary>
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        SnapLinearCustomCurveMovementActionObject choose = currentAO as SnapLinearCustomCurveMovementActionObject;
        if (currentSnapInfo != null)
        {
            resolveLockRotation(currentSnapInfo, ROTATION_LOCK);
            StartCoroutine(waitForRotationLock(choose));
        }
    }
}
