/*
 * Tracks which zones an action object is inside. A zone calls EnterZone with its delegates; these
 * are stored per zone and run on every Update and physics fixed update until ExitZone or
 * ExitAllZones removes them. Receivers set in the inspector become enter, in-zone and exit handler
 * lists in Awake, and are notified on those changes. receiveZones limits which zones are accepted,
 * and an empty list accepts all. While the object is in any zone, notDeactivateAO keeps it from
 * being deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using FENTATRA.General.Helpers;

namespace FENTATRA.House.Core.InputControl
{
    public abstract class BaseZoneActionObject : BaseActionObject, IBaseZoneInterface
    {
        /// <summary>
        /// Distinct bits, so a receiver can combine them; 7 asks for enter, in-zone and exit.
        /// </summary>
        [System.Serializable]
        [System.Flags]
        public enum ZoneEvents
        {
            IEnterZoneHandlerActionObject = 1,
            IInZoneHandlerActionObject = 2,
            IExitZoneHandlerActionObject = 4,
        }
        [System.Serializable]
        protected class ZoneEventsReceivers
        {
            public GameObject receiver;
            public ZoneEvents receiveEvents;
        }
        /// <summary>
        /// An empty list means every zone is accepted; see wantReceiveZoneCall.
        /// </summary>
        [Header("ReceiveZoneEventsFrom")]
        public List<BaseZone> receiveZones = new List<BaseZone>();
        /// <summary>
        /// A zone counts as entered when it is a key here, even if the stored delegate is null;
        /// EnterZone uses this to ignore duplicate entries.
        /// </summary>
        protected Dictionary<BaseZone, BaseZone.ZoneDelegate> fixedUpdates = new Dictionary<BaseZone, BaseZone.ZoneDelegate>();
        /// <summary>
        /// Filled and emptied together with fixedUpdates in EnterZone and ExitZone, so in normal
        /// use both hold the same keys.
        /// </summary>
        protected Dictionary<BaseZone, BaseZone.ZoneDelegate> normalUpdates = new Dictionary<BaseZone, BaseZone.ZoneDelegate>();
        private List<IEnterZoneHandlerActionObject> IEnterZoneHandlerMonoBehaviours = new List<IEnterZoneHandlerActionObject>();
        private List<IInZoneHandlerActionObject> IInZoneHandlerMonoBehaviours = new List<IInZoneHandlerActionObject>();
        private List<IExitZoneHandlerActionObject> IExitZoneHandlerMonoBehaviours = new List<IExitZoneHandlerActionObject>();
        /// <summary>
        /// Seznam objektu, ktere chtej dostavat informace v zony
        /// </summary>
        [Header("SendZoneEvents")]
        [SerializeField]
        protected List<ZoneEventsReceivers> zoneEventReceivers = new List<ZoneEventsReceivers>();

        protected bool wasEndMoveSendInZone = true;

        protected override void checkTriggers()
        {
            base.checkTriggers();
            // Only this in-zone send checks sendTriggers; enter and exit notifications are sent
            // regardless of it.
            if (sendTriggers)
            {
                if (isAOInZone())
                {
                    // Each in-zone handler is called once per zone in fixedUpdates; for example 2
                    // handlers and 3 zones give 6 calls per checkTriggers.
                    foreach (IInZoneHandlerActionObject item in IInZoneHandlerMonoBehaviours)
                    {
                        foreach (KeyValuePair<BaseZone, BaseZone.ZoneDelegate> itemDel in fixedUpdates)
                        {
                            item.OnInZoneHandlerActionObject(itemDel.Key, this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sealed so every subclass keeps this order: its own physics step first, then the zones'
        /// fixed delegates in the same call.
        /// </summary>
        protected sealed override void PhysicFixedUpdate()
        {
            PhysicFixedUpdateZAO();
            ZoneFixedUpdate();
        }
        protected abstract void PhysicFixedUpdateZAO();

        public override void Update()
        {
            base.Update();
            // Zone update delegates run after the base Update has finished.
            executeDelegates(normalUpdates);
        }

        public void ZoneFixedUpdate()
        {
            executeDelegates(fixedUpdates);
        }

        private void executeDelegates(Dictionary<BaseZone, BaseZone.ZoneDelegate> dictionary)
        {
            // Enumerating a Dictionary while it changes throws InvalidOperationException, so a
            // delegate must not cause EnterZone or ExitZone on this object during this loop.
            foreach (KeyValuePair<BaseZone, BaseZone.ZoneDelegate> item in dictionary)
            {
                executeDelegate(item.Value, item.Key);
            }
        }
        private void executeDelegate(BaseZone.ZoneDelegate delegateFunction, BaseZone zone)
        {
            // Zones may pass null for stages they don't use; those are skipped.
            if (delegateFunction != null)
            {
                delegateFunction(zone);
            }
        }
        public override void Awake()
        {
            base.Awake();
            // Unlike the snap and trigger-zone lists, these lists are built whatever sendTriggers
            // is set to.
            foreach (ZoneEventsReceivers item in zoneEventReceivers)
            {
                if (MathematicFunctions.checkEventFlag((int)item.receiveEvents, (int)ZoneEvents.IEnterZoneHandlerActionObject))
                {
                    this.AddComponentsToList(item.receiver, IEnterZoneHandlerMonoBehaviours);
                }
                if (MathematicFunctions.checkEventFlag((int)item.receiveEvents, (int)ZoneEvents.IInZoneHandlerActionObject))
                {
                    this.AddComponentsToList(item.receiver, IInZoneHandlerMonoBehaviours);
                }
                if (MathematicFunctions.checkEventFlag((int)item.receiveEvents, (int)ZoneEvents.IExitZoneHandlerActionObject))
                {
                    this.AddComponentsToList(item.receiver, IExitZoneHandlerMonoBehaviours);
                }
            }
        }
        private bool wantReceiveZoneCall(BaseZone fromZone)
        {
            bool value = false;
            // With an empty filter every zone passes; otherwise only zones listed in receiveZones
            // do.
            if (receiveZones.Count == 0)
            {
                value = true;
            }
            else
            {
                value = receiveZones.Contains(fromZone);
            }
            return value;
        }

        public void EnterZone(BaseZone zone, BaseZone.ZoneDelegate enterDelegate, BaseZone.ZoneDelegate updateDelegate, BaseZone.ZoneDelegate fixedUpdateDelegate)
        {
            if (wantReceiveZoneCall(zone))
            {
                // A repeated enter for a tracked zone is ignored completely: no delegate
                // replacement, no hook and no notification.
                if (!fixedUpdates.ContainsKey(zone))
                {
                    fixedUpdates.Add(zone, fixedUpdateDelegate);
                    // Add throws ArgumentException if the key already exists, so this depends on
                    // both dictionaries sharing the same keys.
                    normalUpdates.Add(zone, updateDelegate);
                    // Order: store delegates, run the subclass hook, run the zone's enter
                    // delegate, then notify listeners.
                    HandleEnterZone(zone);
                    executeDelegate(enterDelegate, zone);
                    foreach (IEnterZoneHandlerActionObject item in IEnterZoneHandlerMonoBehaviours)
                    {
                        item.OnEnterZoneHandlerActionObject(zone, this);
                    }
                }
            }
        }
        public void ExitZone(BaseZone zone, BaseZone.ZoneDelegate exitDelegate)
        {
            if (wantReceiveZoneCall(zone))
            {
                // Listeners are told before removal, so during their callback the zone still
                // counts for isInZone; Remove on a zone never entered does nothing, yet listeners
                // and HandleExitZone are still called.
                foreach (IExitZoneHandlerActionObject item in IExitZoneHandlerMonoBehaviours)
                {
                    item.OnExitZoneHandlerActionObject(zone, this);
                }
                fixedUpdates.Remove(zone);
                normalUpdates.Remove(zone);
                HandleExitZone(zone);
                // The exit delegate runs last, after the delegates are removed and the hook has
                // run.
                executeDelegate(exitDelegate, zone);
            }
        }
        /// <summary>
        /// Like ExitZone but leaves both dictionaries untouched, so ExitAllZones can call it while
        /// enumerating them.
        /// </summary>
        private void ResolveExitZone(BaseZone zone, BaseZone.ZoneDelegate exitDelegate)
        {
            if (wantReceiveZoneCall(zone) )
            {
                foreach (IExitZoneHandlerActionObject item in IExitZoneHandlerMonoBehaviours)
                {
                    item.OnExitZoneHandlerActionObject(zone, this);
                }
                HandleExitZone(zone);
                executeDelegate(exitDelegate, zone);
            }
        }
        public void ExitAllZones()
        {
            // Each zone is resolved once, so listeners and HandleExitZone see every zone once. No
            // exit delegate is stored, so none is called here.
            foreach (KeyValuePair<BaseZone, BaseZone.ZoneDelegate> item in fixedUpdates)
            {
                ResolveExitZone(item.Key, null);
            }
            foreach (KeyValuePair<BaseZone, BaseZone.ZoneDelegate> item in normalUpdates)
            {
                // The second loop covers only zones missing from fixedUpdates; zones in both were
                // already resolved by the first loop.
                if (!fixedUpdates.ContainsKey(item.Key))
                {
                    ResolveExitZone(item.Key, null);
                }
            }
            // Clearing waits until both loops finish, because changing a dictionary while
            // enumerating it throws.
            fixedUpdates.Clear();
            normalUpdates.Clear();
        }

        private bool hasZoneFixedUpdateDelegate(BaseZone zone)
        {
            return fixedUpdates.ContainsKey(zone);
        }
        private bool hasZoneUpdateDelegate(BaseZone zone)
        {
            return normalUpdates.ContainsKey(zone);
        }

        /// <summary>
        /// Check if AO in some zone
        /// </summary>
        /// <returns></returns>
        private bool isInZone()
        {
            // Either dictionary counts, so a zone held in only one of them still keeps the object
            // in a zone.
            return fixedUpdates.Count > 0 || normalUpdates.Count > 0;
        }

        protected virtual void HandleEnterZone(BaseZone zone)
        {
        }

        protected virtual void HandleExitZone(BaseZone zone)
        {
        }

        /// <summary>
        /// Zabrani skryti objektu, pokud je v zone
        /// </summary>
        /// <returns></returns>
        protected override bool notDeactivateAO()
        {
            // If the base already forbids deactivation, the result stays true; otherwise being in
            // at least one zone forbids it, and with no zones the result is false.
            return !base.notDeactivateAO() ? isInZone() : true;
        }

        private bool isAOInZone()
        {
            bool value = false;
            if (isInZone())
            {
                value = true;
            }
            return value;
        }
    }
}
