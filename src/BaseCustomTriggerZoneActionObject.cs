/*
 * Adds custom trigger-zone notifications on top of snapping. In Awake, the receivers set in the
 * inspector are turned into three typed handler lists, one per flag. Subclasses then call the
 * protected enter, in and exit methods, which pass a zone name and this object to every handler in
 * the matching list. Building the lists depends on the inherited sendTriggers flag at Awake time.
 * Sending depends separately on sendTriggerZoneEvents at call time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;


public abstract class BaseCustomTriggerZoneActionObject : BaseTriggerSnapActionObject
{
    /// <summary>
    /// Values are distinct bits so one receiver can ask for several events; for example 5 selects
    /// enter (1) and exit (4) but not in-zone (2).
    /// </summary>
    [System.Serializable]
    [Flags]
    public enum TriggerEvents
    {
        IEnterTriggerZone = 1,
        IInTriggerZone = 2,
        IExitTriggerZone = 4,
    }
    /// <summary>
    /// One inspector entry: the GameObject whose handler components should be notified, and the
    /// trigger events it wants.
    /// </summary>
    [System.Serializable]
    protected class ZoneTriggerReceivers
    {
        public GameObject receiver;
        public TriggerEvents triggerEvents;
    }

    [Header("SendTriggerEvents")]
    [SerializeField]
    protected List<ZoneTriggerReceivers> triggerEventReceiver = new List<ZoneTriggerReceivers>();
    /// <summary>
    /// Only the sending is gated by this flag, not the lookup in Awake, so turning it off at
    /// runtime silences handlers without rebuilding the lists.
    /// </summary>
    public bool sendTriggerZoneEvents = true;
    /// <summary>
    /// Filled once in Awake from receivers flagged for enter and never changed afterwards in this
    /// file.
    /// </summary>
    private List<IEnterTriggerZoneHandleActionObject> IEnterTriggerZoneHandleActionObject = new List<IEnterTriggerZoneHandleActionObject>();
    private List<IExitTriggerZoneHandleActionObject> IExitTriggerZoneHandleActionObject= new List<IExitTriggerZoneHandleActionObject>();
    private List<IInZoneTriggerHandleActionObject> IInZoneTriggerHandleActionObject= new List<IInZoneTriggerHandleActionObject>();

    public override void Awake()
    {
        base.Awake();
        // If sendTriggers is false during Awake, all three lists stay empty for the object's
        // lifetime, so later broadcasts reach nobody even if either flag is switched on.
        if (sendTriggers)
        {
            foreach (ZoneTriggerReceivers item in triggerEventReceiver)
            {
                // Each flag is tested on its own, so a receiver with several flags lands in
                // several lists.
                if (MathematicFunctions.checkEventFlag((int)item.triggerEvents, (int)TriggerEvents.IEnterTriggerZone))
                {
                    this.AddComponentsToList(item.receiver, IEnterTriggerZoneHandleActionObject);
                }
                if (MathematicFunctions.checkEventFlag((int)item.triggerEvents, (int)TriggerEvents.IExitTriggerZone))
                {
                    this.AddComponentsToList(item.receiver, IExitTriggerZoneHandleActionObject);
                }
                if (MathematicFunctions.checkEventFlag((int)item.triggerEvents, (int)TriggerEvents.IInTriggerZone))
                {
                    this.AddComponentsToList(item.receiver, IInZoneTriggerHandleActionObject);
                }
            }
        }
    }
    /// <summary>
    /// Calls each enter handler in list order, passing the zone name and this object as the source;
    /// nothing happens when the list is empty.
    /// </summary>
    protected void enterTriggerZone(string zone)
    {
        if (sendTriggerZoneEvents)
        {
            foreach (IEnterTriggerZoneHandleActionObject item in IEnterTriggerZoneHandleActionObject)
            {
                item.OnEnterTriggerZoneHandlerActionObject(zone, this);
            }
        }
    }
    /// <summary>
    /// Same pattern for the in-zone list; how often it runs depends entirely on how often the
    /// subclass calls it.
    /// </summary>
    protected void inTriggerZone(string zone)
    {
        if (sendTriggerZoneEvents)
        {
            foreach (IInZoneTriggerHandleActionObject item in IInZoneTriggerHandleActionObject)
            {
                item.OnInTriggerZoneHandlerActionObject(zone, this);
            }
        }
    }
    protected void exitTriggerZone(string zone)
    {
        if (sendTriggerZoneEvents)
        {
            foreach (IExitTriggerZoneHandleActionObject item in IExitTriggerZoneHandleActionObject)
            {
                item.OnExitTriggerZoneHandlerActionObject(zone, this);
            }
        }
    }
}
