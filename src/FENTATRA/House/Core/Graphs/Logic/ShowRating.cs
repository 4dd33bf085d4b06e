/*
 * This node has one input and one output. Its finish step only runs the base finish and then
 * continues on S1, and its copy carries over only the outgoing transitions.
 */
using FENTATRA.House.Attributes;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "ShowRating", CategoryName = Categories.Core, Height = 50, Width = 200, colorR = 190, colorG = 50, colorB = 50)]
    public class ShowRating : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1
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
            string returnString = string.Empty;

            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // No work is done here beyond the base call. Whatever this node is meant to show must
            // come from the base class or from the nodes connected after it.
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ShowRating copy = base.MakeCopyOfLogicNode(typeof(ShowRating)) as ShowRating;

            // List<T> is a reference type, so the copy and the original share one transition list.
            copy.slotOut1 = this.slotOut1;

            return copy;

        }
    }
}
