/*
 * Graph logic node that asks the PowersManager singleton to emit its portal-success particle
 * effect and always continues through slot S1. It has no settings, so MakeCopyOfLogicNode only
 * transfers the outgoing transitions to the clone created by the base class.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "PowerPortalSuccessParticle", CategoryName = Categories.Core, Height = 50, Width = 250, colorR = 255, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class PowerPortalSuccessParticle : BaseLogicNode
    {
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
        /// The emit call runs after the base step on every execution, so each run of the node
        /// triggers the effect again.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            PowersManager.Instance(false).EmittSuccessPortalParticle();

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The transition list is shared by reference with the original.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PowerPortalSuccessParticle powerReferenceGetter2 = base.MakeCopyOfLogicNode(typeof(PowerPortalSuccessParticle)) as PowerPortalSuccessParticle;

            powerReferenceGetter2.slotOut1 = this.slotOut1;

            return powerReferenceGetter2;
        }

        #endregion
    }
}
