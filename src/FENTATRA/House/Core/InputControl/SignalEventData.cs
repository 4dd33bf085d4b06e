/*
 * Event-data payloads, one class per event family of the action objects. Each concrete class holds
 * one enum field, set through setEnumValue from a plain System.Enum, and reports its own type
 * through EventType. The zone and trigger-zone payloads also carry a zone name.
 */
using System;

namespace FENTATRA.House.Core.InputControl
{
    public abstract class ActionObjectBaseEventData : CustomSignalEventData
    {
        /// <summary>
        /// Every payload passes string.Empty to the CustomSignalEventData constructor, so the
        /// subclasses need no constructor arguments.
        /// </summary>
        protected ActionObjectBaseEventData() : base(string.Empty)
        {
        }

        /// <summary>
        /// Lets a sender fill any payload from a general Enum value without knowing the concrete
        /// payload class.
        /// </summary>
        public abstract void setEnumValue(System.Enum eventValue);
    }

    public class ActionObjectBasicEventData : ActionObjectBaseEventData
    {
        public BaseActionObject.BasicEvents basicEvents;

        public ActionObjectBasicEventData() : base()
        {
        }

        /// <summary>
        /// Returns the concrete payload type; every subclass here follows the same pattern with its
        /// own type.
        /// </summary>
        public override Type EventType
        {
            get
            {
                return typeof(ActionObjectBasicEventData);
            }
        }

        public override void setEnumValue(Enum eventValue)
        {
            // Direct cast from the boxed Enum; the caller must pass a BasicEvents value.
            basicEvents = (BaseActionObject.BasicEvents)eventValue;
        }
    }
    public class ActionObjectSnapEventData : ActionObjectBaseEventData
    {
        public BaseTriggerSnapActionObject.SnapEvents snapEvents;
        public ActionObjectSnapEventData() : base()
        {
        }

        public override Type EventType
        {
            get
            {
                return typeof(ActionObjectSnapEventData);
            }
        }

        public override void setEnumValue(Enum eventValue)
        {
            // Expects a SnapEvents value from BaseTriggerSnapActionObject.
            snapEvents = (BaseTriggerSnapActionObject.SnapEvents)eventValue;
        }
    }
    public class ActionObjectZoneEventData : ActionObjectBaseEventData
    {
        public BaseZoneActionObject.ZoneEvents zoneEvents;
        /// <summary>
        /// Starts empty rather than null; nothing in these classes sets it.
        /// </summary>
        public string zoneName = string.Empty;
        public ActionObjectZoneEventData() : base()
        {
        }

        public override Type EventType
        {
            get
            {
                return typeof(ActionObjectZoneEventData);
            }
        }

        public override void setEnumValue(Enum eventValue)
        {
            zoneEvents = (BaseZoneActionObject.ZoneEvents)eventValue;
        }
    }
    public class ActionObjectTriggerZoneEventData : ActionObjectBaseEventData
    {
        /// <summary>
        /// Despite the field name it holds TriggerEvents from BaseCustomTriggerZoneActionObject,
        /// not ZoneEvents.
        /// </summary>
        public BaseCustomTriggerZoneActionObject.TriggerEvents zoneEvents;
        public string zoneName = string.Empty;
        public ActionObjectTriggerZoneEventData() : base()
        {
        }

        public override Type EventType
        {
            get
            {
                return typeof(ActionObjectTriggerZoneEventData);
            }
        }

        public override void setEnumValue(Enum eventValue)
        {
            zoneEvents = (BaseCustomTriggerZoneActionObject.TriggerEvents)eventValue;
        }
    }
}
