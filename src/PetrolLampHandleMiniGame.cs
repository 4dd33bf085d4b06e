/*
 * Runs a lamp puzzle in which each rotating handle must snap to its own finishSnap angle to slide
 * out the next telescopic tube. A snap to 45 or -45 is judged. A correct one marks the handle
 * done, deactivates it and runs moveFinishTube. A wrong one deactivates it and runs resetHandles.
 * indexTube is the state shared between these coroutines: it counts extended tubes, and
 * CheckEndMiniGame is called when it reaches 5. resetHandles locks all controls, rotates every
 * handle back, retracts only the extended tubes and then restores the handles.
 */
using System.Collections;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;

//////////////////////////////////////////////////
///////// USE IN HOUSE USE WITH HANDLER //////////
//////////////////////////////////////////////////
public class PetrolLampHandleMiniGame : BaseMiniGame, IEndSnappingHandlerActionObject
{
    #region Fields

    #region PrivateSerialized

    // Handles
    [SerializeField, Header("Handles")]
    private List<LampHandle> lampHandles = new List<LampHandle>();

    /// <summary>
    /// Duration and curve used only when resetHandles rotates handles back to their startRotation.
    /// </summary>
    [SerializeField] private float resetTime = .5f;
    [SerializeField] private AnimationCurve phaseCurveReset = AnimationCurve.Linear(0,0,1,1);

    // Tubes
    [SerializeField] private List<Transform> telescopicTubes = new List<Transform>();

    /// <summary>
    /// The tube at index 4 moves 0.5 along local Z, and every other tube moves 0.38. Extending,
    /// retracting and loading all use these same offsets, so a retracted tube returns to its
    /// earlier position.
    /// </summary>
    readonly Vector3 moveFirstTubeVector = new Vector3(0, 0, 0.5f);
    readonly Vector3 moveOtherTubesVector = new Vector3(0, 0, 0.38f);

    [SerializeField, Header("Tubes")]
    float durationTube = 0.7f;

    [SerializeField] private AnimationCurve phaseCurve = AnimationCurve.Linear(0, 0, 1, 1);

    #endregion

    #region PrivateNonSerialized

    // Tubes
    private int indexTube = 0;
    
    #endregion

    #region AudioClips

    [SerializeField] string moveRodAudioItem = "rod_move_S";
    [SerializeField] string resetRodAudioItem = "rod_reset_S";

    #endregion

    #endregion

    #region PrivateClass

    // Handles
    [System.Serializable]
    class LampHandle
    {
        /// <summary>
        /// finishSnap is the snap angle counted as correct. startRotation is the reset target.
        /// isDone is set after a correct snap and makes enableCircles skip the handle.
        /// </summary>
        public SnapNormalRotationActionObject circle;
        public float finishSnap;
        public Transform startRotation;
        [HideInInspector] public bool isDone = false;
    }

    #endregion
    
    #region Monobehaviour and Overrides Functions

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Depends only on correctStageUsage; handle and tube progress are not checked here.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool toReturn = false;

        if (correctStageUsage())
        {
            toReturn = true;
        }

        return toReturn;
    }


    /// <summary>
    /// Enabling skips handles already done, so a correctly set handle stays inactive. Disabling
    /// deactivates every handle whatever its state.
    /// </summary>
    private void enableCircles(bool enable)
    {
        // Handles
        for (int i = 0; i < lampHandles.Count; i++)
        {
            if (enable)
            {
                if (!lampHandles[i].isDone)
                {
                    lampHandles[i].circle.enabledAllRigidBodyColliders(enable);
                }

            }
            else
            {
                lampHandles[i].circle.deactivateAO();
            }
        }
    }

    #endregion

    #region Start-Enter-ExitMiniGame

    public override void enterMiniGame()
    {
        // Handles
        base.enterMiniGame();

        enableCircles(true);
    }

    public override void exitMiniGame()
    {
        // ExitMiniGame
        base.exitMiniGame();

        enableCircles(false);
    }




    #endregion

    #region Otherfunction


    IEnumerator resetHandles()
    {
        // Handles
        MonoSingleton<LogicControllerManager>.Instance().LockEverything();
        // Each handle is made kinematic with snapping off before its rotation back starts, so
        // physics and snapping do not fight the animated reset.
        foreach (var item in lampHandles)
        {
            item.circle.firstInitValues();

            item.circle.RigidBody.isKinematic = true;
            item.circle.snapEnabled = false;

            MonoSingleton<CustomCoroutinesManager>.Instance().rotation(item.circle.transform, item.startRotation,
                resetTime, phaseCurveReset);
        }

        // Telescopic tubes
        for (int i = indexTube -1; 0<=i; i--)
        {
            Vector3 target = Vector3.zero;
            
            if(i == 4)
                target = -moveFirstTubeVector + telescopicTubes[i].localPosition;
            else
                target = -moveOtherTubesVector + telescopicTubes[i].localPosition;

            MonoSingleton<AudioManager>.Instance().PlayAudioSound(resetRodAudioItem);
            MonoSingleton<CustomCoroutinesManager>.Instance().move(telescopicTubes[i], target, durationTube, phaseCurve);

        }

        // Waits durationTube (0.7 by default), which is longer than the default 0.5 resetTime of
        // the handle rotations.
        yield return new WaitForSeconds(durationTube);

        // Handles
        foreach (var item in lampHandles)
        {
            item.isDone = false;
            item.circle.RigidBody.isKinematic = false;
            item.circle.snapEnabled = true;
            // The delta is zeroed and applied to the object, so the handle's rotation state starts
            // again from its restored pose.
            item.circle.SignedTotalDeltaAngle = 0;
            item.circle.setObjectPositionByCurrentDelta();
        }

        enableCircles(true);

        // Tubes
        indexTube = 0;

        // Pairs with LockEverything at the start of the coroutine; every path in this coroutine
        // reaches this unlock.
        MonoSingleton<LogicControllerManager>.Instance().UnlockEverything();

    }

    /// <summary>
    /// The target is computed from the tube's current local position. The coroutine waits for the
    /// move to finish before incrementing indexTube.
    /// </summary>
    IEnumerator moveFinishTube()
    {
        // Telescopic tubes

        Vector3 target = Vector3.zero;
        
        if (indexTube == 4)
            target = moveFirstTubeVector + telescopicTubes[indexTube].localPosition;
        else
            target = moveOtherTubesVector + telescopicTubes[indexTube].localPosition;

        MonoSingleton<AudioManager>.Instance().PlayAudioSound(moveRodAudioItem);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance().move(telescopicTubes[indexTube], target, durationTube, phaseCurve, false, LogicControllerManager.GameControlingFlagsEnum.None);
        indexTube++;

        // Five extended tubes end the puzzle, with tube index 4 taking the 0.5 offset.
        if (indexTube == 5)
        {
            CheckEndMiniGame();
        }
    }


    /// <summary>
    /// Returns null when no handle in the list uses this action object.
    /// </summary>
    private LampHandle getLampHandle(SnapNormalRotationActionObject ao)
    {
        return lampHandles.Find(f => f.circle == ao);
    }

    #region ReflectionMethods
    /// <summary>
    /// Moves every tube outward by its offset with zero duration, placing them at once in the
    /// finished layout; indexTube is left unchanged.
    /// </summary>
    [Reflection]
    public void loadMiniGameDone()
    {
        for (int i = 0; i < telescopicTubes.Count; i++)
        {
            Vector3 target = new Vector3();

            if (i == 4)
                target = moveFirstTubeVector + telescopicTubes[i].localPosition;
            else
                target = moveOtherTubesVector + telescopicTubes[i].localPosition;

            MonoSingleton<CustomCoroutinesManager>.Instance().move(telescopicTubes[i], target, 0, phaseCurve);
        }
    }
    #endregion

    /// <summary>
    /// Exact float comparison between the configured finishSnap and the angle of the current snap.
    /// </summary>
    private bool checkCorrectHandle(LampHandle lh)
    {
        return lh.finishSnap == lh.circle.getCurrentSnapInfoIfExist().snapAngle;
    }

    #endregion

    #region BaseActionObject

    #region IEndSnappingHandlerActionObject
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        SnapNormalRotationActionObject sa = currentAO as SnapNormalRotationActionObject;

        // Only snaps to 45 or -45 are judged; snaps to any other angle leave every handle and tube
        // as they are.
        if (sa.getCurrentSnapInfoIfExist().snapAngle == -45 || sa.getCurrentSnapInfoIfExist().snapAngle == 45)
        {
            LampHandle lh = getLampHandle(sa);

            if (checkCorrectHandle(lh))
            {
                lh.isDone = true;
                lh.circle.deactivateAO();
                StartCoroutine(moveFinishTube());
            }
            else
            {
                lh.circle.deactivateAO();
                StartCoroutine(resetHandles());
            }
        }
    }
    #endregion
    #endregion
}
