/*
 * Graph logic node that branches on the PowersManager singleton's PowerActive flag: true continues
 * through slot S1 and false through slot S2. It has no settings of its own, so the flag is read
 * fresh on each execution. MakeCopyOfLogicNode only carries the two transition lists over to the
 * clone made by the base class.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "PowerPortalActive", CategoryName = Categories.Core, Height = 70, Width = 250, colorR = 255, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class PowerPortalActive : BaseLogicNode
    {
        #region Node I/O implementation

        /// <summary>
        /// Transitions followed when PowerActive is true.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        /// <summary>
        /// Transitions followed when PowerActive is false.
        /// </summary>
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

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // The initial S1 is overwritten in both branches below, so the flag alone decides the
            // result; for example, PowerActive false yields S2.
            NodeSlotEnum output = NodeSlotEnum.S1;
            if (PowersManager.Instance(false).PowerActive)
            {
                output = NodeSlotEnum.S1;
            }
            else
            {
                output = NodeSlotEnum.S2;
            }
            return output;
        }

        /// <summary>
        /// Both transition lists are shared by reference with the original.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PowerPortalActive powerReferenceGetter2 = base.MakeCopyOfLogicNode(typeof(PowerPortalActive)) as PowerPortalActive;

            powerReferenceGetter2.slotOut1 = this.slotOut1;
            powerReferenceGetter2.slotOut2 = this.slotOut2;

            return powerReferenceGetter2;
        }

        #endregion
    }
}
