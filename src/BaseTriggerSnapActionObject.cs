/*
 * Adds snapping state to zone action objects. callStartSnap and callEndSnap toggle inSnap, may
 * lock or unlock three game-control flags through the LogicControllerManager singleton, and notify
 * handlers found in Awake from the receivers set in the inspector. Each call acts only when inSnap
 * is in the opposite state, so repeated starts or ends are ignored. HandleFinishAO calls
 * callEndSnap after the base finish, so finishing ends any snap still in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;
using FENTATRA.General.DesingPatterns;


public abstract class BaseTriggerSnapActionObject : BaseZoneActionObject
{
    /// <summary>
    /// Distinct bits so one receiver can request both start and end notifications with the value 3.
    /// </summary>
    [System.Serializable]
    [Flags]
    public enum SnapEvents
    {
        IStartSnappingHandlerActionObject = 1,
        IEndSnappingHandlerActionObject= 2,
    }
    [System.Serializable]
    protected class SnapEventReceivers
    {
        public GameObject receiver;
        public SnapEvents receiveEvents;
    }
    [Header("Snap")]
    public float snapSpeed = 1.0f;
    [SerializeField]
    protected float snapDistance = 0.5f;
    [SerializeField]
    protected AnimationCurve snapSpeedCurve = AnimationCurve.Constant(0f, 1f, 1f);
    public bool ignoreCollisionInSnap = false;
    public bool blockControl = true;
    public bool snapEnabled = true;

    /// <summary>
    /// Pairs start and end: in this file it is set only by callStartSnap and cleared only by
    /// callEndSnap.
    /// </summary>
    protected bool inSnap = false;

    /// <summary>
	/// Seznam objektu, ktere chtej dostavat informace o snapovani
	/// </summary>
    [Header("SendSnapEvents")]
    [SerializeField]
    protected List<SnapEventReceivers> snapEventReceivers = new List<SnapEventReceivers>();
    private List<IStartSnappingHandlerActionObject> IStartSnappingHandlerMonoBehaviours = new List<IStartSnappingHandlerActionObject>();
    private List<IEndSnappingHandlerActionObject> IEndSnappingHandlerMonoBehaviours = new List<IEndSnappingHandlerActionObject>();   

    public override void Awake()
    {
        base.Awake();
        // Handler lists are built only when sendTriggers is true at Awake; otherwise snap
        // notifications reach nobody for the object's lifetime.
        if (sendTriggers)
        {
            foreach (SnapEventReceivers item in snapEventReceivers)
            {
                    if (MathematicFunctions.checkEventFlag((int)item.receiveEvents, (int)SnapEvents.IStartSnappingHandlerActionObject))
                    {
                        this.AddComponentsToList(item.receiver, IStartSnappingHandlerMonoBehaviours);
                    }
                    if (MathematicFunctions.checkEventFlag((int)item.receiveEvents, (int)SnapEvents.IEndSnappingHandlerActionObject))
                    {
                        this.AddComponentsToList(item.receiver, IEndSnappingHandlerMonoBehaviours);
                    }
            }
        }
    }
    public override void HandleFinishAO()
    {
        base.HandleFinishAO();
        // Runs after the base finish so any control lock taken at snap start is released when the
        // action object finishes.
        callEndSnap();
    }
    protected void callStartSnap()
    {
        // callEndSnap also requires snapEnabled, so if snapEnabled is cleared during a snap,
        // inSnap stays set and, with blockControl, the control lock stays held until snapping is
        // enabled again.
        if (!inSnap && snapEnabled)
        {
            if (blockControl)
            {
                // The three control flags are combined with bitwise OR into one mask, so the lock
                // and the unlock in callEndSnap cover the same set.
                MonoSingleton<LogicControllerManager>.Instance(false).lockControl(LogicControllerManager.GameControlingFlagsEnum.UseInventory |
                                                                                     LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages |
                                                                                     LogicControllerManager.GameControlingFlagsEnum.UseDiary);
            }
            inSnap = true;
            foreach (IStartSnappingHandlerActionObject item in IStartSnappingHandlerMonoBehaviours)
            {
                item.OnStartSnappingActionObject(controlByUser, this);
            }
        }
    }
    protected void callEndSnap()
    {
        if (inSnap && snapEnabled)
        {
            // blockControl is read again here, so lock and unlock pair up only if it has the same
            // value at start and end.
            if (blockControl)
            {
                MonoSingleton<LogicControllerManager>.Instance(false).unlockControl(LogicControllerManager.GameControlingFlagsEnum.UseInventory |
                                                                                       LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages |
                                                                                       LogicControllerManager.GameControlingFlagsEnum.UseDiary);
            }
            inSnap = false;
            // Ending a snap first raises end-moving to the inherited end-moving handlers, then
            // end-snapping to its own list.
            foreach (IEndMovingHandlerActionObject item in IEndMovingHandlerActionMonoBehaviours)
            {
                item.OnEndMovingActionObject(controlByUser, this);
            }
            foreach (IEndSnappingHandlerActionObject item in IEndSnappingHandlerMonoBehaviours)
            {
                item.OnEndSnappingActionObject(controlByUser, this);
            }

        }

    }
}
