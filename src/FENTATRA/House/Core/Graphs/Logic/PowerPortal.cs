/*
 * Graph logic node that forwards one configured command to the PowersManager singleton and always
 * continues through slot S1. The command is chosen in the editor from a private enum.
 * NodeExecutionFinish turns it into a call to one manager method, and several of those methods
 * take a true or false flag that tells paired commands apart. MakeCopyOfLogicNode carries the
 * command and the transitions over to a clone built by the base class.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "PowerPortal", CategoryName = Categories.Core, Height = 50, Width = 250, colorR = 255, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class PowerPortal : BaseLogicNode
    {
        /// <summary>
        /// Commands offered in the editor. Paired values share one manager method and differ only
        /// in the flag they pass; for example, Activate and Deactivate both call enabledPower, with
        /// true and false.
        /// </summary>
        private enum PowerOperation
        {
            ActivateUse,
            DeactivateUse,
            Activate,
            Deactivate,
            EnableTeleporting,
            DisableTeleporting,
            DeactivateUseWithoutDeactivatePower,
            ManualTeleportSuccessEvent
        };

        #region Data

        /// <summary>
        /// Initialized to Activate, so a newly created node calls enabledPower(true).
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Operation")]
        private PowerOperation operation = PowerOperation.Activate;

        #endregion

        #region Node I/O implementation

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        public override bool SlotIn1 { get { return true; } }

        public override System.Collections.Generic.List<LogicTransition> SlotOut1
        {
            get
            {
                return this.slotOut1;
            }

            set
            {
                this.slotOut1 = value;
            }
        }

        public override string GetHelpString()
        {
            return string.Empty;
        }

        /// <summary>
        /// The checks are mutually exclusive, so exactly one manager call runs for each enum value,
        /// and the node returns S1 whichever branch ran.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            if (operation == PowerOperation.ActivateUse)
            {
                PowersManager.Instance(false).activateUsePower();
            }
            else if (operation == PowerOperation.DeactivateUseWithoutDeactivatePower)
            {
                PowersManager.Instance(false).deactivateUsePower(false);
            }
            else if (operation == PowerOperation.DeactivateUse)
            {
                PowersManager.Instance(false).deactivateUsePower(true);
            }
            else if (operation == PowerOperation.Activate)
            {
                PowersManager.Instance(false).enabledPower(true);
            }
            else if (operation == PowerOperation.Deactivate)
            {
                PowersManager.Instance(false).enabledPower(false);
            }
            else if (operation == PowerOperation.EnableTeleporting)
            {
                // EnableTeleporting and DisableTeleporting both call enableTeleporting and differ
                // only in the flag they pass.
                PowersManager.Instance(false).enableTeleporting(true);
            }
            else if (operation == PowerOperation.DisableTeleporting)
            {
                PowersManager.Instance(false).enableTeleporting(false);
            }
            else if (operation == PowerOperation.ManualTeleportSuccessEvent)
            {
                // Calls the manager's success-event method directly from the graph, with no
                // arguments.
                PowersManager.Instance(false).ManualTeleportSuccessEvent();
            }

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The transition list is shared by reference with the original, and the command is
        /// assigned across.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PowerPortal powerReferenceGetter = base.MakeCopyOfLogicNode(typeof(PowerPortal)) as PowerPortal;

            powerReferenceGetter.slotOut1 = this.slotOut1;

            powerReferenceGetter.operation = this.operation;

            return powerReferenceGetter;
        }

        #endregion
    }
}
