/*
 * Graph logic node that branches on a platform value chosen in the editor: Desktop leads out
 * through slot S1 and Mobile through slot S2. The choice comes only from the serialized field, not
 * from any check of the running device, so a given node always takes the same branch.
 * MakeCopyOfLogicNode clones the node through the base class and carries over both transition
 * lists and the chosen platform.
 */
using FENTATRA.House.Attributes;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "PlatformQuery", CategoryName = Categories.Utilities, Height = 60, Width = 200, colorR = 255, colorG = 255, colorB = 255, isEventVerifer = false)]
    public class PlatformQuery : BaseLogicNode
    {
        private enum PlatformEnum
        {
            Desktop,
            Mobile
        }



        /// <summary>
        /// Stored platform choice. An untouched node holds Desktop, the first enum value, and so
        /// takes S1.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Platform")]
        private PlatformEnum platformEnum;

        #region Node I/O implementation
        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut2 = new System.Collections.Generic.List<LogicTransition>();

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

        public override System.Collections.Generic.List<LogicTransition> SlotOut2
        {
            get
            {
                return this.slotOut2;
            }

            set
            {
                this.slotOut2 = value;
            }
        }

        public override string GetHelpString()
        {
            return string.Empty;
        }

        /// <summary>
        /// S2 is the starting value and only Desktop switches it to S1, so every value other than
        /// Desktop leads to S2. The base step's own returned slot is ignored.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            NodeSlotEnum outputSlot = NodeSlotEnum.S2;
            if (platformEnum == PlatformEnum.Desktop)
            {
                outputSlot = NodeSlotEnum.S1;
            }

            return outputSlot;
        }

        /// <summary>
        /// The transition lists are assigned by reference, so the clone and the original share the
        /// same List instances.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PlatformQuery platformQuery = base.MakeCopyOfLogicNode(typeof(PlatformQuery)) as PlatformQuery;

            platformQuery.slotOut1 = this.slotOut1;
            platformQuery.slotOut2 = this.slotOut2;
            platformQuery.platformEnum = this.platformEnum;

            return platformQuery;
        }

        #endregion
    }
}
