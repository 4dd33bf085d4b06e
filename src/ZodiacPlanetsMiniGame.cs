/*
 * Runs a puzzle in which turning one zodiac selector rotates four planet covers in 45-degree steps
 * until each reaches its target angle. Every movement report re-reads the selector's signed total
 * angle and maps it, through angle ranges built in Awake, to one of twelve positions. When the
 * position moves by one step, a turn is queued on the cover that owns the new position. Queued
 * turns run as one animation coroutine per cover at a time; each holds a stage-movement lock while
 * it runs and chains the next queued turn when it ends. Sliding a cover's lock into its locked
 * zone blocks new turns for that cover and animates the other covers' locks back to their unlocked
 * positions.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three movement handlers and the trigger-zone handler are the entry points; all cover state
/// lives in the four PlanetCover fields and the PocetKorutin counter.
/// </summary>
public class ZodiacPlanetsMiniGame : BaseMiniGame, IEnterTriggerZoneHandleActionObject,
                            IStartMovingHandlerActionObject, IMovingHandlerActionObject, IEndMovingHandlerActionObject
{
    /// <summary>
    /// Twelve selector positions, three per cover. SpracujRozsahy compares their underlying values
    /// 0..11 as integers, so member order ties each position to a cover: 0-2 LeftBot, 3-5 RightBot,
    /// 6-8 RightTop, 9-11 LeftTop.
    /// </summary>
    public enum ZodiacSelectorState
    { 
        BotLeft_0, BotLeft_1, BotLeft_2,
        BotRight_0, BotRight_1, BotRight_2,
        TopRight_0, TopRight_1, TopRight_2,
        TopLeft_0, TopLeft_1, TopLeft_2
    }

    /// <summary>
    /// ClockWise raises a cover's angle by 45 and CounterClockWise lowers it, each wrapping within
    /// 0..315.
    /// </summary>
    public enum TurnType
    { 
        ClockWise,
        CounterClockWise
    }

    /// <summary>
    /// Underlying values are the degrees used as the cover's local Z rotation, so adding or
    /// subtracting 45 from one member gives its neighbour.
    /// </summary>
    public enum TurnAngleType
    { 
        Ang_0=0,
        Ang_45=45,
        Ang_90=90,
        Ang_135=135,
        Ang_180=180,
        Ang_225=225,
        Ang_270=270,
        Ang_315=315
    }

    /// <summary>
    /// Per-cover state set in the inspector: the transform that rotates, its start and target
    /// angles, and the lock object with the point it returns to when released.
    /// </summary>
    [System.Serializable]
    private class PlanetCover
    { 
        public Transform CoverTransform;
        /// <summary>
        /// Updated only after a turn animation finishes, so during a turn it still holds the angle
        /// the turn started from.
        /// </summary>
        public TurnAngleType CoverCurrentAngle;
        /// <summary>
        /// IsMiniGameFinished needs every cover's current angle to equal this.
        /// </summary>
        public TurnAngleType CoverFinalAngle;
        /// <summary>
        /// True while a turn coroutine for this cover is running. TryToFireCoroutines and the
        /// chaining at the end of a turn both check it, so a cover never runs two turns at once.
        /// </summary>
        [HideInInspector]
        public bool InRotation;
        /// <summary>
        /// While set, Set drops new turns for this cover rather than deferring them; turns already
        /// queued still play.
        /// </summary>
        [HideInInspector]
        public bool CoverLocked;

        public SnapLinearBasicMovementCustomDefinedActionObject LockAO;
        /// <summary>
        /// Its world position is where the lock slides to when another cover's lock is locked.
        /// </summary>
        public Transform UnlockedPosition;
        /// <summary>
        /// Pending turns in arrival order; each turn coroutine dequeues exactly one.
        /// </summary>
        [HideInInspector]
        public Queue<TurnType> TurningQueue = new Queue<TurnType>();
    }


    [SerializeField]
    private PlanetCover LeftBotPlanetCover;
    [SerializeField]
    private PlanetCover RightBotPlanetCover;
    [SerializeField]
    private PlanetCover RightTopPlanetCover;
    [SerializeField]
    private PlanetCover LeftTopPlanetCover;
    /// <summary>
    /// Its SignedTotalDeltaAngle is the only input used to choose the selector position.
    /// </summary>
    [SerializeField]
    private SnapNormalRotationActionObject ZodiacSelector;

    [HeaderAttribute("ZodiacSwitchDone")]
    [SerializeField]
    private ValueNode ZodiacSwitchDoneNode;
    /// <summary>
    /// Reads the value node on every access; enterMiniGame enables the selector's colliders only
    /// when this is true.
    /// </summary>
    public bool ZodiacSwitchDone
    { get { return ZodiacSwitchDoneNode.GetValueAsBool; } }
    

    /// <summary>
    /// Seconds per 45-degree cover step. At zero or below the animation loop is skipped and the
    /// cover snaps to the target.
    /// </summary>
    [SerializeField]
    private float CoverTurnDuration = 0.25f;

    /// <summary>
    /// Maps the elapsed fraction 0..1 to an interpolation weight; the flat tangents at both keys
    /// give an ease-in, ease-out turn.
    /// </summary>
    [SerializeField]
    private AnimationCurve CoverTurnAnimCurv = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
    [SerializeField]
    private float LockBackDuration = 0.5f;

    /// <summary>
    /// Curve for the lock's return slide, driven the same way as the cover curve but over
    /// LockBackDuration.
    /// </summary>
    [SerializeField]
    private AnimationCurve LockBackAnimCurv = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 2, 2));
    /// <summary>
    /// Starts at BotLeft_1, the position for angles near zero, so a selector at rest produces no
    /// turn on the first movement report.
    /// </summary>
    private ZodiacSelectorState CurrentSelectorState = ZodiacSelectorState.BotLeft_1;

    /// <summary>
    /// Closed interval of degrees. Both ends are inclusive, so neighbouring intervals share their
    /// boundary value.
    /// </summary>
    private struct Rozsah
    {
        public float minRozsah;
        public float maxRozsah;
        public Rozsah(float min, float max)
        {
            minRozsah = min;
            maxRozsah = max;
        }

        public bool IsHere(float v)
        {
            if (v >= minRozsah && v <= maxRozsah)
                return true;
            return false;
        }
    }
    /// <summary>
    /// One selector position with every interval that maps to it; an empty list matches nothing.
    /// </summary>
    private class RozsahOnSelector
    {
        public ZodiacSelectorState selectorPosition;
        public List<Rozsah> ListRozsahov = new List<Rozsah>();

        public bool IsHere(float angle)
        {
            bool toReturn = false;
            foreach (Rozsah r in ListRozsahov)
            {
                if (r.IsHere(angle))
                {
                    toReturn = true;
                    break;
                }
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Filled once in Awake. SpracujRozsahy takes the first match in this order, so at a shared
    /// boundary such as 15 degrees the earlier entry wins (BotLeft_1 before BotLeft_0).
    /// </summary>
    private List<RozsahOnSelector> Rozsahy = new List<RozsahOnSelector>();

    /// <summary>
    /// Builds twelve 30-degree sectors. Each is listed once as a positive and once as a negative
    /// angle, so a signed total on either side of zero lands in the same position. Lower angles
    /// step to higher positions: -20 falls in -45..-15 and gives BotLeft_2, while -100 falls in
    /// -105..-75 and gives BotRight_1. Only -360..360 is covered.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // BL_1
        RozsahOnSelector newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(345f, 360f));
        newRozsah.ListRozsahov.Add(new Rozsah(0f, 15f));
        newRozsah.ListRozsahov.Add(new Rozsah(-360f, -345f));
        newRozsah.ListRozsahov.Add(new Rozsah(-15f, 0f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotLeft_1;
        Rozsahy.Add(newRozsah);


        // BL_2
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-45f, -15f));
        newRozsah.ListRozsahov.Add(new Rozsah(315f, 345f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotLeft_2;
        Rozsahy.Add(newRozsah);


        // BR_0
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-75f, -45f));
        newRozsah.ListRozsahov.Add(new Rozsah(285f, 315f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotRight_0;
        Rozsahy.Add(newRozsah);
        

        // BR_1
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-105f, -75f));
        newRozsah.ListRozsahov.Add(new Rozsah(255f, 285f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotRight_1;
        Rozsahy.Add(newRozsah);


        // BR_2
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-135f, -105f));
        newRozsah.ListRozsahov.Add(new Rozsah(225f, 255f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotRight_2;
        Rozsahy.Add(newRozsah);


        // TR_0
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-165f, -135f));
        newRozsah.ListRozsahov.Add(new Rozsah(195f, 225f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopRight_0;
        Rozsahy.Add(newRozsah);
        
        // TR_1
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-195f, -165f));
        newRozsah.ListRozsahov.Add(new Rozsah(165f, 195f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopRight_1;
        Rozsahy.Add(newRozsah);


        // TR_2
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-225f, -195f));
        newRozsah.ListRozsahov.Add(new Rozsah(135f, 165f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopRight_2;
        Rozsahy.Add(newRozsah);


        // TL_0
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-255f, -225f));
        newRozsah.ListRozsahov.Add(new Rozsah(105f, 135f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopLeft_0;
        Rozsahy.Add(newRozsah);

        // TL_1
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-285f, -255f));
        newRozsah.ListRozsahov.Add(new Rozsah(75f, 105f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopLeft_1;
        Rozsahy.Add(newRozsah);


        // TL_2
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-315f, -285f));
        newRozsah.ListRozsahov.Add(new Rozsah(45f, 75f));
        newRozsah.selectorPosition = ZodiacSelectorState.TopLeft_2;
        Rozsahy.Add(newRozsah);

        // BL_0
        newRozsah = new RozsahOnSelector();
        newRozsah.ListRozsahov.Add(new Rozsah(-345f, -315f));
        newRozsah.ListRozsahov.Add(new Rozsah(15f, 45f));
        newRozsah.selectorPosition = ZodiacSelectorState.BotLeft_0;
        Rozsahy.Add(newRozsah);
    }
    /// <summary>
    /// Queues the turn number times, so a number of zero or below adds nothing. For a locked cover
    /// the request is discarded, not held for later.
    /// </summary>
    private void Set(PlanetCover c, TurnType tt, int number)
    {
        if (!c.CoverLocked)
        {
            for (int i = 0; i < number; i++)
            {
                c.TurningQueue.Enqueue(tt);
            }
        }
    }

    /// <summary>
    /// Converts the selector angle to a position and compares it with the last one. Only a one-step
    /// move queues a turn, on the cover that owns the new position. Moving up one index (prev = cur
    /// - 1, with 11 to 0 counted too) queues CounterClockWise; moving down one (prev = cur + 1,
    /// with 0 to 11) queues ClockWise. A jump of two or more positions queues nothing, yet the new
    /// position is still stored.
    /// </summary>
    private void SpracujRozsahy()
    {
        if (!MinigameAlreadyFinished)
        {
            ZodiacSelectorState prew = CurrentSelectorState;
            // Fallback when the angle matches no range, which happens for values beyond -360..360.
            ZodiacSelectorState current = ZodiacSelectorState.BotLeft_0;
            foreach (RozsahOnSelector ros in Rozsahy)
            {
                if (ros.IsHere(ZodiacSelector.SignedTotalDeltaAngle))
                {
                    current = ros.selectorPosition;
                    break;
                }
            }

            // Example: going from BotLeft_2 (2) to BotRight_0 (3) queues one CounterClockWise turn
            // on the right bottom cover, not the left bottom one.
            if (current != prew)
            {
                int curNumb = (int)current;
                int prevNumb = (int)prew;

                if (curNumb == 0)
                {
                    if (prevNumb == 11)
                    {
                        Set(LeftBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 1)
                    {
                        Set(LeftBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 1)
                {
                    if (prevNumb == 0)
                    {
                        Set(LeftBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 2)
                    {
                        Set(LeftBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 2)
                {
                    if (prevNumb == 1)
                    {
                        Set(LeftBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 3)
                    {
                        Set(LeftBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 3)
                {
                    if (prevNumb == 2)
                    {
                        Set(RightBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 4)
                    {
                        Set(RightBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 4)
                {
                    if (prevNumb == 3)
                    {
                        Set(RightBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 5)
                    {
                        Set(RightBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 5)
                {
                    if (prevNumb == 4)
                    {
                        Set(RightBotPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 6)
                    {
                        Set(RightBotPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 6)
                {
                    if (prevNumb == 5)
                    {
                        Set(RightTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 7)
                    {
                        Set(RightTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 7)
                {
                    if (prevNumb == 6)
                    {
                        Set(RightTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 8)
                    {
                        Set(RightTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 8)
                {
                    if (prevNumb == 7)
                    {
                        Set(RightTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 9)
                    {
                        Set(RightTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 9)
                {
                    if (prevNumb == 8)
                    {
                        Set(LeftTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 10)
                    {
                        Set(LeftTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 10)
                {
                    if (prevNumb == 9)
                    {
                        Set(LeftTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 11)
                    {
                        Set(LeftTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }
                else if (curNumb == 11)
                {
                    if (prevNumb == 10)
                    {
                        Set(LeftTopPlanetCover, TurnType.CounterClockWise, 1);
                    }
                    else if (prevNumb == 0)
                    {
                        Set(LeftTopPlanetCover, TurnType.ClockWise, 1);
                    }
                }

                // Runs whether or not a turn was queued; it starts nothing for covers that are
                // already turning or have an empty queue.
                TryToFireCoroutines();
                CurrentSelectorState = current;
            }
        }
    }

    /// <summary>
    /// StartCoroutine runs each coroutine up to its first yield at once. InRotation is therefore
    /// already true when this returns, and a second call cannot start a duplicate for the same
    /// cover.
    /// </summary>
    private void TryToFireCoroutines()
    {
        if (!LeftBotPlanetCover.InRotation && LeftBotPlanetCover.TurningQueue.Count > 0)
        {
            StartCoroutine(CoverRotateCoroutine(LeftBotPlanetCover));
        }
        if (!RightBotPlanetCover.InRotation && RightBotPlanetCover.TurningQueue.Count > 0)
        {
            StartCoroutine(CoverRotateCoroutine(RightBotPlanetCover));
        }
        if (!RightTopPlanetCover.InRotation && RightTopPlanetCover.TurningQueue.Count > 0)
        {
            StartCoroutine(CoverRotateCoroutine(RightTopPlanetCover));
        }
        if (!LeftTopPlanetCover.InRotation && LeftTopPlanetCover.TurningQueue.Count > 0)
        {
            StartCoroutine(CoverRotateCoroutine(LeftTopPlanetCover));
        }
    }

    /// <summary>
    /// Plays one queued 45-degree turn, then starts itself again for the next queued turn, so each
    /// cover drains its queue one step at a time. Nothing is dequeued once the minigame has
    /// finished.
    /// </summary>
    IEnumerator CoverRotateCoroutine(PlanetCover cover)
    {
        if (!MinigameAlreadyFinished)
        {
            TurnType tt = cover.TurningQueue.Dequeue();
            TurnAngleType nextAngle = TurnAngleType.Ang_0;

            // Example: Ang_315 turned ClockWise wraps to Ang_0, Ang_0 turned CounterClockWise
            // wraps to Ang_315, and Ang_90 turned CounterClockWise gives Ang_45.
            if (tt == TurnType.ClockWise)
            {
                if (cover.CoverCurrentAngle == TurnAngleType.Ang_315)
                    nextAngle = TurnAngleType.Ang_0;
                else
                    nextAngle = cover.CoverCurrentAngle + 45;
            }
            else if (tt == TurnType.CounterClockWise)
            {
                if(cover.CoverCurrentAngle==TurnAngleType.Ang_0)
                    nextAngle = TurnAngleType.Ang_315;
                else
                    nextAngle = cover.CoverCurrentAngle - 45;
            }

            cover.InRotation = true;
            // Each running turn holds one stage-movement lock and counts itself in PocetKorutin.
            // Both are released together after the animation, and IsMiniGameFinished uses the
            // count to release the locks of turns it stops.
            LogicControllerManager.Instance().lockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
            PocetKorutin += 1;
            float current = 0.0f;

            Quaternion source_rotation = cover.CoverTransform.localRotation;
            // The target is an absolute Z angle, so the whole local rotation is replaced by a pure
            // Z rotation and each turn ends exactly on a 45-degree step.
            Quaternion target_rotation = Quaternion.Euler(0, 0, (int)nextAngle);

            while (current < CoverTurnDuration)
            {
                current += Time.deltaTime;

                // current can pass CoverTurnDuration on the last frame, so the curve may be
                // evaluated slightly past 1; the assignment after the loop sets the exact target.
                float val = CoverTurnAnimCurv.Evaluate(current / CoverTurnDuration);
                cover.CoverTransform.localRotation = Quaternion.Lerp(source_rotation, target_rotation, val);

                yield return null;
            }

            cover.CoverTransform.localRotation = target_rotation;

            // The angle is committed only here, after the turn, which is why IsMiniGameFinished
            // also requires every cover's InRotation to be false.
            cover.CoverCurrentAngle = nextAngle;

            PocetKorutin -= 1;
            LogicControllerManager.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);

            cover.InRotation = false;

            // The angle and InRotation are settled before this call, so a check made here sees the
            // finished turn.
            CheckEndMiniGame();

            // Chains the next queued turn. TryToFireCoroutines skipped this cover while InRotation
            // was true, so this is what drains turns queued during the animation.
            if (!MinigameAlreadyFinished && !cover.InRotation && cover.TurningQueue.Count > 0)
                StartCoroutine(CoverRotateCoroutine(cover));
        }
    }

    /// <summary>
    /// Slides a lock in world space from its current position to finish over LockBackDuration; only
    /// UnLockIfLocked uses it.
    /// </summary>
    IEnumerator CoverRotateCoroutine(Transform myLock,Transform finish)
    {
        float current = 0.0f;

        Vector3 source_position = myLock.position;
        Vector3 target_position = finish.position;

        while (current < LockBackDuration)
        {
            current += Time.deltaTime;

            float val = LockBackAnimCurv.Evaluate(current / LockBackDuration);
            myLock.position = Vector3.Lerp(source_position, target_position, val);

            yield return null;
        }

        // Snaps to the exact end position, since the last frame's fraction need not be exactly 1.
        myLock.position = target_position;
    }

    /// <summary>
    /// Audio item key passed to AudioManager whenever a locked cover is released.
    /// </summary>
    [SerializeField]
    private string lockUnlockAudioItem = "lock_locks_S";

    /// <summary>
    /// Releases a locked cover: plays the sound, starts the lock's slide back, and clears
    /// CoverLocked at once, so turns are accepted again before the slide ends. An unlocked cover is
    /// left alone.
    /// </summary>
    private void UnLockIfLocked(PlanetCover c)
    {
        if (c.CoverLocked)
        {
            AudioManager.Instance().PlayAudioSound(lockUnlockAudioItem);
            StartCoroutine(CoverRotateCoroutine(c.LockAO.transform,c.UnlockedPosition));
            c.CoverLocked = false;
        }
    }

    /// <summary>
    /// Handles only the four LockAO objects and only the "locked" and "unlocked" zones; anything
    /// else is ignored. Locking one cover releases the other three, so through this handler at most
    /// one cover stays locked, and that is the cover whose selector turns are discarded.
    /// </summary>
    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        if (currentAO == LeftBotPlanetCover.LockAO)
        {
            if (triggerZone == "locked")
            {
                LeftBotPlanetCover.CoverLocked = true;
                UnLockIfLocked(RightBotPlanetCover);
                UnLockIfLocked(RightTopPlanetCover);
                UnLockIfLocked(LeftTopPlanetCover);
            }
            else if (triggerZone == "unlocked")
            {
                LeftBotPlanetCover.CoverLocked = false;
            }
        }
        else if (currentAO == RightBotPlanetCover.LockAO)
        {
            if (triggerZone == "locked")
            {
                RightBotPlanetCover.CoverLocked = true;
                UnLockIfLocked(LeftBotPlanetCover);
                UnLockIfLocked(RightTopPlanetCover);
                UnLockIfLocked(LeftTopPlanetCover);
            }
            else if (triggerZone == "unlocked")
            {
                RightBotPlanetCover.CoverLocked = false;
            }
        }
        else if (currentAO == RightTopPlanetCover.LockAO)
        {

            if (triggerZone == "locked")
            {
                RightTopPlanetCover.CoverLocked = true;
                UnLockIfLocked(LeftBotPlanetCover);
                UnLockIfLocked(RightBotPlanetCover);
                UnLockIfLocked(LeftTopPlanetCover);
            }
            else if (triggerZone == "unlocked")
            {
                RightTopPlanetCover.CoverLocked = false;
            }
        }
        else if (currentAO == LeftTopPlanetCover.LockAO)
        {
            if (triggerZone == "locked")
            {
                LeftTopPlanetCover.CoverLocked = true;
                UnLockIfLocked(LeftBotPlanetCover);
                UnLockIfLocked(RightBotPlanetCover);
                UnLockIfLocked(RightTopPlanetCover);
            }
            else if (triggerZone == "unlocked")
            {
                LeftTopPlanetCover.CoverLocked = false;
            }
        }
    }

    /// <summary>
    /// True only when all four covers sit at their final angles and none is turning. On success it
    /// stops every coroutine on this component, lock slides included, and releases one
    /// stage-movement lock per turn still counted in PocetKorutin, since stopped turns never reach
    /// their own unlock.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool returnValue = LeftBotPlanetCover.CoverCurrentAngle == LeftBotPlanetCover.CoverFinalAngle &&
           RightBotPlanetCover.CoverCurrentAngle == RightBotPlanetCover.CoverFinalAngle &&
           RightTopPlanetCover.CoverCurrentAngle == RightTopPlanetCover.CoverFinalAngle &&
           LeftTopPlanetCover.CoverCurrentAngle == LeftTopPlanetCover.CoverFinalAngle &&
           !LeftBotPlanetCover.InRotation && !RightBotPlanetCover.InRotation &&
           !RightTopPlanetCover.InRotation && !LeftTopPlanetCover.InRotation;

        if (returnValue)
        {
            // Ak sa nepodari odpojit korutiny lockujuce hodiny do miniGamuze v priebehu odchodu z layeru, tak ich tu pre istotu odpojim
            StopAllCoroutines();
            for (int i = 0; i < PocetKorutin; i++)
            {
                LogicControllerManager.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Enables colliders on all four locks on every entry; the selector gets its colliders only
    /// once ZodiacSwitchDone is true.
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();

        LeftBotPlanetCover.LockAO.enabledAllRigidBodyColliders(true);
        RightBotPlanetCover.LockAO.enabledAllRigidBodyColliders(true);
        RightTopPlanetCover.LockAO.enabledAllRigidBodyColliders(true);
        LeftTopPlanetCover.LockAO.enabledAllRigidBodyColliders(true);

        if (ZodiacSwitchDone)
        {
            ZodiacSelector.enabledAllRigidBodyColliders(true);
        }
    }

    /// <summary>
    /// Deactivates the four locks and the selector with the same flags; cover turns already running
    /// are not stopped here.
    /// </summary>
    public override void exitMiniGame()
    {
        base.exitMiniGame();

        LeftBotPlanetCover.LockAO.deactivateAO(true, true, true, false);
        RightBotPlanetCover.LockAO.deactivateAO(true, true, true, false);
        RightTopPlanetCover.LockAO.deactivateAO(true, true, true, false);
        LeftTopPlanetCover.LockAO.deactivateAO(true, true, true, false);
        ZodiacSelector.deactivateAO(true, true, true, false);
    }

    /// <summary>
    /// Number of cover-turn coroutines that have taken the stage-movement lock and not yet released
    /// it.
    /// </summary>
    private int PocetKorutin = 0;

    /// <summary>
    /// currentAO is not checked, so any movement reported here re-reads the selector angle; nothing
    /// is queued unless the selector's position changed.
    /// </summary>
    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        SpracujRozsahy();
    }

    /// <summary>
    /// Called throughout the movement, so positions are tracked step by step. If one report's angle
    /// skips a position, that move queues no turn.
    /// </summary>
    public void OnMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        SpracujRozsahy();
    }

    /// <summary>
    /// A final re-read catches the position where the movement stopped.
    /// </summary>
    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        SpracujRozsahy();
    }
}
