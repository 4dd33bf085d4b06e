/*
 * Graph logic node that picks one of its two output slots at random on each execution, with equal
 * odds, and has no settings. NodeExecutionFinish draws an integer, maps it to a slot and returns
 * that slot to the graph. MakeCopyOfLogicNode only transfers the two transition lists to the clone
 * created by the base class.
 */
using FENTATRA.House.Attributes;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Random 2 Way", CategoryName = Categories.System, Height = 65, Width = 200, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class Random2Way : BaseLogicNode
    {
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
            return "Description: Nahodne vrati vystup.\n\nParams: N/A.\n\nIn: Iba I1\n\nOut: 50% - O1, 50% - O2\n\nDuration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            NodeSlotEnum output;
            // Unity's integer Random.Range excludes the upper bound, so the draw is 0 or 1, each
            // with probability 1/2. A 0 maps to S1 and a 1 maps to S2.
            int randVal = Random.Range(0, 2);
            if (randVal == 0)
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
            Random2Way random2Way = base.MakeCopyOfLogicNode(typeof(Random2Way)) as Random2Way;

            random2Way.slotOut1 = this.slotOut1;
            random2Way.slotOut2 = this.slotOut2;

            return random2Way;
        }

        #endregion
    }
}
