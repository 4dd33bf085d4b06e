/*
 * Drives an elevator from one normalized value, InternalState, where 0 puts the cabin at CabinUp
 * and 1 at CabinDown. The value changes in two ways: Update advances it by a velocity that a
 * coroutine ramps up (downward when no weight is hooked up, upward when it is), and dragging the
 * dummy wheel turns the wheel's phase into a delta. Every change passes through
 * ModifyInternalStateAdd, which applies a ratchet of eight evenly spaced brake points whose
 * allowed direction is set by the direction lever, plus a stop at the trapdoor point while the
 * trapdoors are closed. After each change the cabin, wheels, rope and weight are repositioned,
 * shared ValueNodes are updated and signals go to a handler cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Graphs.Value;


// Our steamy elevator mechanism
public class CH5ElevatorMechanism : MonoBehaviour, IStartMovingHandlerActionObject, IEndMovingHandlerActionObject, IMovingHandlerActionObject, IInitializePotentialDragHandlerActionObject, IPointerUpHandleActionObject {

    /// <summary>
    /// Its rotating phase, clamped to 0..1, selects ElevatorBrakeState in
    /// ResolveAllowedElevatorDirection.
    /// </summary>
    [SerializeField]
    private SnapNormalRotationActionObject ElevatorDirectionLever = null;

    /// <summary>
    /// While the user drags this wheel, its phase drives InternalState directly. At other times
    /// RefreshDummyWheelInternal sets the wheel from InternalState, so it follows the elevator.
    /// </summary>
    [SerializeField]
    private SnapNormalRotationActionObject ElevatorDummyWheel = null;

    /// <summary>
    /// Awake reads the IReceiveSignalHandler component from this object once. Every signal this
    /// class sends goes to that component.
    /// </summary>
    [SerializeField]
    private GameObject IReceiveSignalHandler = null;
  
    /// <summary>
    /// The left blocker receives the lever phase and the right blocker receives 1 - phase, so they
    /// move in opposite directions.
    /// </summary>
    [SerializeField]
    private DirectionBlocker DirectionBlockerLeftSide = null;

    [SerializeField]
    private DirectionBlocker DirectionBlockerRightSide = null;

    /// <summary>
    /// The cabin position is a lerp between CabinUp (state 0) and CabinDown (state 1).
    /// </summary>
    [SerializeField]
    private Transform Cabin = null;

    [SerializeField]
    private Transform CabinUp = null;

    [SerializeField]
    private Transform CabinDown = null;


    //===================

    [SerializeField]
    private Transform BigWheel = null;

    /// <summary>
    /// These Euler angles are lerped by InternalState, so the wheel's rotation matches the cabin
    /// position.
    /// </summary>
    [SerializeField]
    private Vector3 BigWheelAngleCabinUp = Vector3.zero;

    [SerializeField]
    private Vector3 BigWheelAngleCabinDown = Vector3.zero;

    [SerializeField]
    private Transform SmallWheel = null;

    [SerializeField]
    private Vector3 SmallWheelAngleCabinUp = Vector3.zero;

    [SerializeField]
    private Vector3 SmallWheelAngleCabinDown = Vector3.zero;

    //============

    [Header("Weight And Rope")]

    [SerializeField]
    private Transform WeightRope = null;

    /// <summary>
    /// The rope end points are in the opposite order from the cabin's: state 0 puts the rope at
    /// WeightRopeDown and state 1 at WeightRopeUp.
    /// </summary>
    [SerializeField]
    private Transform WeightRopeUp = null;

    [SerializeField]
    private Transform WeightRopeDown = null;


    [SerializeField]
    private Transform WeightHook = null;

    [SerializeField]
    private Transform WeightHookPlace = null;

    /// <summary>
    /// Awake fills these. The up position is the down position shifted by the full rope travel
    /// vector (WeightRopeUp minus WeightRopeDown), so the hook moves exactly as far as the rope.
    /// </summary>
    private Vector3 WeightHookDown_WorldPos = Vector3.zero;
    private Vector3 WeightHookUp_WorldPos = Vector3.zero;


    [SerializeField]
    private Transform WeightOnCart = null;

    [SerializeField]
    private Transform WeightOnCartOutsidePlace = null;

    /// <summary>
    /// Computed the same way as the hook positions, starting from WeightOnCartOutsidePlace.
    /// </summary>
    private Vector3 WeightOnCartDown_WorldPos = Vector3.zero;
    private Vector3 WeightOnCartUp_WorldPos = Vector3.zero;


    //===============================
    [SerializeField]
    [Header("Elevator Was Once Down")]
	ValueNode ElevatorWasOnceDown = null;

    [SerializeField]
    [Header("ElevatorWheelPlaced")]
    ValueNode ElevatorWheelPlaced = null; 


    /// <summary>
    /// Update and FireUpAcceleration move the elevator automatically only while this is true.
    /// </summary>
    public bool WheelPlaced {
        get {
            return this.ElevatorWheelPlaced.GetValueAsBool;
        }
    }

    [SerializeField]
    [Header("ElevatorWeightHookedUp")]
	ValueNode ElevatorWeightHookedUp = null; 

    public bool WeightHookedUp {
        get {
            return this.ElevatorWeightHookedUp.GetValueAsBool;
        }
    }

    [SerializeField]
    [Header("VAR_ElevatorSecuredInDownPos")]
    ValueNode VAR_ElevatorSecuredInDownPos = null; 

    public bool ElevatorSecuredInDownPos {
        get {
            return VAR_ElevatorSecuredInDownPos.GetValueAsBool;
        }
    }

    [SerializeField]
    [Header("VAR_ElevatorInDownPos")]
    ValueNode VAR_ElevatorInDownPos = null; 

    public bool ElevatorInDownPos {
        get {
            return this.VAR_ElevatorInDownPos.GetValueAsBool;
        }
    }

    [SerializeField]
    [Header("VAR_ElevatorInUpPos")]
    ValueNode VAR_ElevatorInUpPos = null; 

    [SerializeField]
    [Header("TrapDoorOpened")]
    ValueNode WeightTrapDoorOpened = null; 

    /// <summary>
    /// True when the ValueNode says so, or when both trapdoor transforms are physically open. The
    /// right door's range, 280..350, is the left door's 10..80 mirrored around 360 degrees.
    /// </summary>
    public bool TrapDoorOpened {
        get {
			bool val = WeightTrapDoorOpened.GetValueAsBool;

            if (!val) {
                if (TrapDoorLeft.localRotation.eulerAngles.z > 10.0f && TrapDoorLeft.localRotation.eulerAngles.z < 80.0f) {
                    if (TrapDoorRight.localRotation.eulerAngles.z > 280.0f && TrapDoorRight.localRotation.eulerAngles.z < 350.0f) {
                        val = true;
                    }
                }
            }

            return val;
        }
    }

    [SerializeField]
    [Header("VAR_ElevatorNewarDownPos")]
    ValueNode VAR_ElevatorNewarDownPos = null; 

    public bool ElevatorNewarDownPos {
        get {
            return this.VAR_ElevatorNewarDownPos.GetValueAsBool;
        }
    }

    [SerializeField]    
    [Header("VAR_ElevatorMoving")]
	ValueNode VAR_ElevatorMoving = null;


    //===============

    [Header("Trapdoors")]
    [SerializeField]
    private Transform TrapDoorLeft = null;

    [SerializeField]
    private Transform TrapDoorRight = null;

    //=======================

    private float currentElevatorVelocity = 0.0f;
    /// <summary>
    /// The setter also mirrors motion into VAR_ElevatorMoving: 1 for any positive speed, 0
    /// otherwise. Assigning 0 here is how a stop is published.
    /// </summary>
    private float CurrentElevatorVelocity {

        get {
            return this.currentElevatorVelocity;
        }

        set {
            this.currentElevatorVelocity = value;

            if (this.currentElevatorVelocity > 0.0f) {
                this.VAR_ElevatorMoving.Value = 1.0f;
            }
            else {
                this.VAR_ElevatorMoving.Value = 0.0f;
            }

        }


    }

    /// <summary>
    /// A reference to the running ramp is kept so that a new ramp, or a stop, can cancel the
    /// previous one first.
    /// </summary>
    private IEnumerator ElevatorAccelerationStoredRoutine = null;

    /// <summary>
    /// The speed grows by 0.05 per second for 3 seconds. It then holds just under 0.15 state units
    /// per second, so a full 0-to-1 trip takes roughly 7 seconds or more.
    /// </summary>
    private const float ElevatorAcceleration = 0.05f;
    private const float ElevatorAccelerationTime = 3.0f;

    private readonly string ElevatorCameIntoDownPosition = "ElevatorCameIntoDownPosition";
    private readonly string ElevatorCameIntoUpPosition = "ElevatorCameIntoUpPosition";
    private readonly string ElevatorStopped = "ElevatorStoppedSound";

    [SerializeField]
    private string SignalBBT_ElevLocked = "BBT_ElevLocked";


    //======

    private IReceiveSignalHandler receiveSignalHandlerCache = null;

    /// <summary>
    /// Awake fills this list with 0, 0.133, 0.266 … 0.931, in ascending order. Both
    /// FindNextBrakePoint methods depend on that order.
    /// </summary>
    private List<float> CurrentBrakePoints = new List<float>();

    /// <summary>
    /// Equal to the last brake point (0.133 × 7 = 0.931). Moving up past this point requires the
    /// trapdoors to be open.
    /// </summary>
    private float BrakePointForTrapDoors = 0.0f;

    private const float BRAKE_POINT_BASE = 0.133f;

    /// <summary>
    /// After a move, any state within this distance of 0 or 1 snaps to that end, so the exact
    /// comparisons with 0 and 1 in ModifyInternalStateAdd can succeed.
    /// </summary>
    [SerializeField]
    private float SmallRoundingOnEnds = 0.001f;


    private const float BIG_WHEEL_D = 2.03428f;
    private const float WEIGHT_WHEEL_D = 0.54786f;

    private const float TEETHS_SMALL_WHEEL = 10.0f;
    private const float TEETHS_BIG_WHEEL = 28.0f;

    private const float CABIN_HEIGHT = 12.0f;

    private const float FULL_OTOCKY_BIGWHEEL = 1.8776759f;
    private const float FULL_OTOCKY_SMALLWHEEL = 5.2574925f;





    //======




    //== INTERNAL ==
    public enum ElevatorBrakeStateType {
        ElevatorCanMoveOnlyUp,
        ElevatorCanMoveOnlyDown,
        ElevatorCanMoveUpAndDown
    }

    /// <summary>
    /// Until the lever is first resolved, this holds the enum's default, ElevatorCanMoveOnlyUp.
    /// </summary>
    private ElevatorBrakeStateType ElevatorBrakeState;













    /// <summary>
    /// The normalized cabin position, from 0 (up) to 1 (down). A positive delta moves the cabin
    /// down.
    /// </summary>
    private float InternalState = 0.0f;

    /// <summary>
    /// Set on pointer-down on the dummy wheel and cleared on pointer-up. While set, Update and the
    /// acceleration ramp stop driving the elevator.
    /// </summary>
    private bool OperatingDummyWheel = false;


    //====================


    private void Awake() {
        this.receiveSignalHandlerCache = this.IReceiveSignalHandler.GetComponent<IReceiveSignalHandler>();

        this.CurrentBrakePoints.Clear();
        // Eight points spaced 0.133 apart. The highest is 0.931, so nothing stops the cabin
        // between 0.931 and 1.
        for (int i = 0; i < 8; ++i) {
            this.CurrentBrakePoints.Add(BRAKE_POINT_BASE * i);
        }

        this.BrakePointForTrapDoors = 0.931f;

        this.WeightHookDown_WorldPos = this.WeightHookPlace.position;
        // Adds the rope's travel vector to the hook's resting place. All positions here are world
        // positions.
        this.WeightHookUp_WorldPos = this.WeightHookDown_WorldPos + this.WeightRopeUp.position - this.WeightRopeDown.position;


        this.WeightOnCartDown_WorldPos = this.WeightOnCartOutsidePlace.position;
        this.WeightOnCartUp_WorldPos = this.WeightOnCartDown_WorldPos + this.WeightRopeUp.position - this.WeightRopeDown.position;
    }

    private void Start() {
        this.ElevatorDummyWheel.firstInitValues();
    }

    private void Update() {

        // The velocity is in state units per second. For example, 0.15 × a 0.02-second frame moves
        // the state by 0.003. With the weight hooked up the cabin goes up (negative delta),
        // otherwise down.
        if (!this.OperatingDummyWheel && this.WheelPlaced && !this.ElevatorSecuredInDownPos) {

            if (this.WeightHookedUp) {
                ModifyInternalStateAdd(-this.CurrentElevatorVelocity * Time.deltaTime);
            }
            else {
                ModifyInternalStateAdd(this.CurrentElevatorVelocity * Time.deltaTime);
            }
        }
    }



    /// <summary>
    /// Overload that sends to the handler cached in Awake.
    /// </summary>
    private void sendCustomSignal(string signal) {
        sendCustomSignal(signal, this.receiveSignalHandlerCache);
    }

    private void sendCustomSignal(string signal, IReceiveSignalHandler signalHandler) {
        signalHandler.OnReceiveSignal(this, signal, true);
    }


    //===================
    public void CheckIfWeShouldFireAcceleration() {
        // FireUpAcceleration checks all the conditions, so external callers can invoke this at any
        // time.
        FireUpAcceleration();
    }

    private void FireUpAcceleration() {

        // The zero-speed check stops a ramp that is already running, or a held speed, from being
        // restarted from 0.
        if (this.CurrentElevatorVelocity == 0.0f && !this.OperatingDummyWheel && this.WheelPlaced && !this.ElevatorSecuredInDownPos) {

            if (this.ElevatorAccelerationStoredRoutine != null) {
                StopCoroutine(this.ElevatorAccelerationStoredRoutine);
            }

            this.ElevatorAccelerationStoredRoutine = ElevatorAccelerationRoutine();
            StartCoroutine(this.ElevatorAccelerationStoredRoutine);
        }

    }

    /// <summary>
    /// Cancels the ramp, zeroes the speed (which also clears VAR_ElevatorMoving) and snaps the
    /// dummy wheel to the current state, so the wheel can never stay ahead of a stopped cabin.
    /// </summary>
    private void SafeStopAcceleration() {

        if (this.ElevatorAccelerationStoredRoutine != null) {
            StopCoroutine(this.ElevatorAccelerationStoredRoutine);
        }

        this.CurrentElevatorVelocity = 0.0f;

        RefreshDummyWheelInternal();
    }

    /// <summary>
    /// Raises the speed linearly each frame. When the loop ends, the last speed is left in place,
    /// so the elevator keeps moving until something calls SafeStopAcceleration.
    /// </summary>
    private IEnumerator ElevatorAccelerationRoutine() {

        this.CurrentElevatorVelocity = 0.0f;

        float sumTime = 0.0f;
        while (sumTime < ElevatorAccelerationTime) {

            this.CurrentElevatorVelocity = ElevatorAcceleration * sumTime;
            sumTime += Time.deltaTime;

            yield return null;
        }


    }

    //==============================

    public void OnInitializePotentialDragActionObject(PointerEventData eventData, BaseActionObject current) {
        // Grabbing the dummy wheel stops automatic motion, so that only the user's drag changes
        // the state.
        if (current == this.ElevatorDummyWheel) {
            this.OperatingDummyWheel = true;
            SafeStopAcceleration();


            // The wheel can still be grabbed while the elevator is secured, but
            // HandleElevatorDummyWheelOnlyByUser then ignores the drag. The signal reports the
            // lock.
            if (this.ElevatorSecuredInDownPos) {
                sendCustomSignal(this.SignalBBT_ElevLocked);
            }
        }
    }

    public void OnPointerUpActionObject(PointerEventData eventData, BaseActionObject current) {

        if (current == this.ElevatorDummyWheel) {
            this.OperatingDummyWheel = false;

            // Releasing the wheel restarts the automatic ramp, provided the speed is 0 and the
            // other conditions hold.
            FireUpAcceleration();
        }
    }


    /// <summary>
    /// The start, moving and end callbacks all route the same way, so both the lever and the wheel
    /// are re-evaluated on each drag phase.
    /// </summary>
    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO) {

        if (currentAO == ElevatorDirectionLever) {
            ResolveAllowedElevatorDirection();
        }

        if (currentAO == ElevatorDummyWheel) {
            HandleElevatorDummyWheelOnlyByUser();
        }
    }

    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO) {

        if (currentAO == ElevatorDirectionLever) {
            ResolveAllowedElevatorDirection();
        }

        if (currentAO == ElevatorDummyWheel) {
            HandleElevatorDummyWheelOnlyByUser();
        }
    }

    public void OnMovingActionObject(bool controlledByUser, BaseActionObject currentAO) {

        if (currentAO == ElevatorDirectionLever) {
            ResolveAllowedElevatorDirection();
        }

        if (currentAO == ElevatorDummyWheel) {
            HandleElevatorDummyWheelOnlyByUser();
        }

    }

    /// <summary>
    /// Lever phase 0..0.4 allows only downward motion, (0.4, 0.6] allows both, and above 0.6 allows
    /// only upward motion. For example, 0.5 gives ElevatorCanMoveUpAndDown.
    /// </summary>
    private void ResolveAllowedElevatorDirection() {
        float phase  = Mathf.Clamp01(this.ElevatorDirectionLever.getRotatingPhase());


        ElevatorBrakeStateType prevBrakeState = this.ElevatorBrakeState;

        if (phase >= 0.0f && phase <= 0.4f) {
            this.ElevatorBrakeState = ElevatorBrakeStateType.ElevatorCanMoveOnlyDown;
        }
        else if (phase > 0.4f && phase <= 0.6f) {
            this.ElevatorBrakeState = ElevatorBrakeStateType.ElevatorCanMoveUpAndDown;
        }
        else { // later than 0.6
            this.ElevatorBrakeState = ElevatorBrakeStateType.ElevatorCanMoveOnlyUp;
        }

        // A new direction rule may release a cabin held at a brake point, so the ramp is attempted
        // again.
        if (prevBrakeState != this.ElevatorBrakeState) {
            FireUpAcceleration();
        }
           

        this.DirectionBlockerLeftSide.Resolve(phase);
        this.DirectionBlockerRightSide.Resolve(1.0f - phase);

        // Resynchronizes the wheel in case a previous drag left its phase different from
        // InternalState.
        RefreshDummyWheelInternal();
    }

    private void RefreshDummyWheelInternal() {
        this.ElevatorDummyWheel.setObjectByPhase(this.InternalState);
        this.ElevatorDummyWheel.setObjectPositionByPhase(this.InternalState);
    }

    /// <summary>
    /// Applies the wheel's absolute phase as a delta, so the same brake and trapdoor rules hold for
    /// user drags as for automatic motion.
    /// </summary>
    private void HandleElevatorDummyWheelOnlyByUser() {

        if (this.OperatingDummyWheel && !this.ElevatorSecuredInDownPos) {

            ModifyInternalStateNewPhase(this.ElevatorDummyWheel.getRotatingPhase());
        }

    }

    //======================================================

    private void ModifyInternalStateNewPhase(float newInternal) {
        // For example, with the state at 0.25 and the wheel at 0.30, the delta is +0.05, a
        // downward move.
        float add = newInternal - this.InternalState;

        ModifyInternalStateAdd(add);
    }

    /// <summary>
    /// Uses approximate equality, because NewInternalState places the state exactly on values from
    /// this list. State 0 counts as a brake point too.
    /// </summary>
    private bool IsOnBrakePoint(float val) {

        bool onBrakePoint = false;
        foreach (float value in this.CurrentBrakePoints) {
            if (Mathf.Approximately(val, value)) {
                onBrakePoint = true;
                break;
            }
        }

        return onBrakePoint;
    }

    private float FindNextBrakePointElevatorMovingDown(float val) {

        // Returns the first point strictly above val. Above 0.931 nothing is found, and
        // float.MaxValue ensures the downward brake never triggers.
        float retValue = float.MaxValue;

        for (int i = 0; i < this.CurrentBrakePoints.Count; ++i) {
            if (this.CurrentBrakePoints[i] > val) {
                retValue = this.CurrentBrakePoints[i];
                break;
            }
        }

        return retValue;
    }

    private float FindNextBrakePointElevatorMovingUp(float val) {

        // Returns the last point strictly below val, or float.MinValue when val is at or below 0,
        // so the upward brake never triggers.
        float retValue = float.MinValue;

        for (int i = this.CurrentBrakePoints.Count - 1; i >= 0; --i) {
            if (this.CurrentBrakePoints[i] < val) {
                retValue = this.CurrentBrakePoints[i];
                break;
            }
        }

        return retValue;
    }


    private void NewInternalState(float add, bool elevatorDirectionDown) {

        bool brakeOnPoint = false;


        if (elevatorDirectionDown) {
            float brakePoint = FindNextBrakePointElevatorMovingDown(this.InternalState);

            // For example, from 0.2 with delta 0.1 and rule OnlyUp, the next point is 0.266. The
            // result 0.3 reaches it, so the state stops at 0.266.
            float result = Mathf.Clamp01(this.InternalState + add);

            float newIS = result;


            if (result >= brakePoint && this.ElevatorBrakeState == ElevatorBrakeStateType.ElevatorCanMoveOnlyUp) {
                brakeOnPoint = true;
                newIS = brakePoint;

                SafeStopAcceleration();

                sendCustomSignal(this.ElevatorStopped);
            }


            this.InternalState = Mathf.Clamp01(newIS);
        }
        else {

            float brakePoint = FindNextBrakePointElevatorMovingUp(this.InternalState);

            float result = Mathf.Clamp01(this.InternalState + add);
            float newIS = result;

            // Moving up, the cabin is held at the next lower point when the rule is OnlyDown.
            // Otherwise it is held only at the trapdoor point, while the doors are closed and the
            // weight is hooked up.
            if (result <= brakePoint) {

                if (this.ElevatorBrakeState == ElevatorBrakeStateType.ElevatorCanMoveOnlyDown) {
                    brakeOnPoint = true;
                    newIS = brakePoint;

                    SafeStopAcceleration();

                    sendCustomSignal(this.ElevatorStopped);
                }
                else {

                    if (Mathf.Approximately(this.BrakePointForTrapDoors, brakePoint) && !this.TrapDoorOpened && this.WeightHookedUp) {
                        brakeOnPoint = true;
                        newIS = brakePoint;

                        SafeStopAcceleration();

                        sendCustomSignal(this.ElevatorStopped);
                    }
                }
            }


            this.InternalState = Mathf.Clamp01(newIS);
        }

        // rounding small numbers
        if (this.InternalState <= this.SmallRoundingOnEnds) {
            // Uses the serialized SmallRoundingOnEnds. With the default 0.001, a state of 0.9995
            // becomes 1.
            this.InternalState = 0.0f;
        }
        else if (this.InternalState >= (1.0f - this.SmallRoundingOnEnds)) {
            this.InternalState = 1.0f;
        }


        this.InternalState = Mathf.Clamp01(this.InternalState);

        // An unblocked move tries to resume the ramp. A stop at a brake point must not, or it
        // would immediately push the cabin on again.
        if (!brakeOnPoint) {
            FireUpAcceleration();
        }
    }

    /// <summary>
    /// The single entry point for every change of InternalState. It applies the ratchet rules and
    /// then publishes state, signals and object positions.
    /// </summary>
    private void ModifyInternalStateAdd(float add) {
        // Pushing past either end stops motion without moving anything.
        if (this.InternalState == 0.0f && add < 0.0f) {
            SafeStopAcceleration();
            return;
        }

        if (this.InternalState == 1.0f && add > 0.0f) {
            SafeStopAcceleration();
            return;
        }

        // A zero delta returns before the object refresh, so nothing is repositioned.
        if (add == 0.0f) {
            return;
        }

        // A positive delta means downward motion.
        bool elevatorDirectionDown = Mathf.Sign(add) > 0.0f ? true : false;


        float prevValue = this.InternalState;

        // On a brake point, the lever rule decides whether any motion may start. Between points,
        // NewInternalState decides where the motion stops.
        if (IsOnBrakePoint(this.InternalState)) {

            switch (this.ElevatorBrakeState) {

                case ElevatorBrakeStateType.ElevatorCanMoveOnlyDown:

                if (elevatorDirectionDown) {
                    NewInternalState(add, true);
                }
                else {
                    SafeStopAcceleration();
                }
                break;

                case ElevatorBrakeStateType.ElevatorCanMoveOnlyUp:

                if (!elevatorDirectionDown) {
                    // At the trapdoor point, closed doors hold the cabin regardless of the weight.
                    // This differs from the check in NewInternalState, which also requires
                    // WeightHookedUp.
                    if (Mathf.Approximately(this.BrakePointForTrapDoors, this.InternalState) &&  !this.TrapDoorOpened) {
                        SafeStopAcceleration();
                        break;
                    }
                    else {
                        NewInternalState(add, false);
                    }
                }
                else {
                    SafeStopAcceleration();
                }
                    break;

                case ElevatorBrakeStateType.ElevatorCanMoveUpAndDown:
                    if (elevatorDirectionDown) {
                        NewInternalState(add, true);
                    }
                    else { 

                        if (Mathf.Approximately(this.BrakePointForTrapDoors, this.InternalState) && !this.TrapDoorOpened) {
                            SafeStopAcceleration();
                        }
                        else {
                            NewInternalState(add, false);
                        }
                    }

                    break;
            } // === switch ===
        }
        else {
            // Between brake points every direction is allowed. The ratchet only acts when the next
            // point is reached.
            NewInternalState(add, elevatorDirectionDown);
        }


        // ValueNodes and signals are updated only when the state actually changed, so a blocked
        // push does not resend them.
        if (prevValue != this.InternalState) {
            RefreshDummyWheelInternal();

            // ElevatorWasOnceDown is only ever set to 1 here and never cleared in this class.
            if (this.InternalState == 1.0f) { // cabin reached its most lowest position
                if (!this.ElevatorWasOnceDown.GetValueAsBool) {
                    this.ElevatorWasOnceDown.Value = 1.0f;
                }

                this.VAR_ElevatorInDownPos.Value = 1.0f;

                SafeStopAcceleration();

                sendCustomSignal(this.ElevatorCameIntoDownPosition);
                sendCustomSignal(this.ElevatorStopped);
            } else {
                this.VAR_ElevatorInDownPos.Value = 0.0f;
            }

            if (this.InternalState == 0.0f) {
                this.VAR_ElevatorInUpPos.Value = 1.0f;

                SafeStopAcceleration();

                sendCustomSignal(this.ElevatorCameIntoUpPosition);
                sendCustomSignal(this.ElevatorStopped);
            } else {
                this.VAR_ElevatorInUpPos.Value = 0.0f;
            }

            // The near-down flag covers the lowest 10% of travel, from 0.9 up to and including 1.
            if (this.InternalState <= 1.0f && this.InternalState >= 0.9f) {
                this.VAR_ElevatorNewarDownPos.Value = 1.0f;
            }
            else {
                this.VAR_ElevatorNewarDownPos.Value = 0.0f;
            }



        }

        // Runs even when the state did not change, so that objects follow moved reference
        // transforms and changes of WeightHookedUp.
        RefreshObjectsPositionsBasedOnInternalState();
    }



    private void RefreshObjectsPositionsBasedOnInternalState() {

        // All placements are plain lerps by InternalState, with no easing, so the visuals track
        // the state exactly.
        this.Cabin.position = Vector3.Lerp(this.CabinUp.position, this.CabinDown.position, this.InternalState);

        Vector3 bigWheelAngleValue = Vector3.Lerp(this.BigWheelAngleCabinUp, this.BigWheelAngleCabinDown, this.InternalState);
        this.BigWheel.localRotation = Quaternion.Euler(bigWheelAngleValue);

        Vector3 smallWheelAngleValue = Vector3.Lerp(this.SmallWheelAngleCabinUp, this.SmallWheelAngleCabinDown, this.InternalState);
        this.SmallWheel.localRotation = Quaternion.Euler(smallWheelAngleValue);

        this.WeightRope.position = Vector3.Lerp(this.WeightRopeDown.position, this.WeightRopeUp.position, this.InternalState);

        // When the weight is not hooked up, the hook and the cart weight stay wherever they were
        // last placed.
        if (this.WeightHookedUp) {
            this.WeightHook.position = Vector3.Lerp(this.WeightHookDown_WorldPos, this.WeightHookUp_WorldPos, this.InternalState);
            this.WeightOnCart.position = Vector3.Lerp(this.WeightOnCartDown_WorldPos, this.WeightOnCartUp_WorldPos, this.InternalState);
        }
    }




    /// <summary>
    /// Turns a 0..1 phase into either a rope position or a hinge limit. Which one is used depends
    /// on whether a rope is assigned.
    /// </summary>
    [System.Serializable]
    private class DirectionBlocker {

        [SerializeField]
        private HingeJoint DirectionBlockerJoint = null;

        [SerializeField]
        private float HingleMaxLimitWhenDown = 0.0f;

        [SerializeField]
        private float HingleMaxLimitWhenUp = 0.0f;

        [SerializeField]
        private Transform rope = null;

        [SerializeField]
        private Transform ropeLowPosition = null;

        [SerializeField]
        private Transform ropeHighPosition = null;




        public void Resolve(float phase) {

            // If a rope is set, only the rope moves and the hinge is left untouched.
            if (this.rope != null) {
                this.rope.position = Vector3.Lerp(this.ropeLowPosition.position, this.ropeHighPosition.position, phase);
            }
            else {
                // JointLimits is a struct, so it must be copied, changed and assigned back for the
                // new limit to take effect.
                JointLimits lim = this.DirectionBlockerJoint.limits;

                lim.max = Mathf.Lerp(this.HingleMaxLimitWhenDown, this.HingleMaxLimitWhenUp, phase);

                this.DirectionBlockerJoint.limits = lim;
            }

        }
    }


}
