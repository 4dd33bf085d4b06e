/*
 * Graph logic node that picks one of four output slots at random on each execution, each with
 * probability 1/4, and has no settings. NodeExecutionFinish draws an integer from 0 to 3 and maps
 * it in order to S1 through S4. It returns S4 straight from its branch, while the other three
 * slots pass through a local variable. MakeCopyOfLogicNode only transfers the four transition
 * lists to the clone created by the base class.
 */
using FENTATRA.House.Attributes;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Random 4 Way", CategoryName = Categories.System, Height = 110, Width = 200, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class Random4Way : BaseLogicNode
    {
        #region Node I/O implementation
        /// <summary>
        /// The output lists follow slot order: a draw of k selects the list of slot k + 1.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut2 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut3 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut4 = new System.Collections.Generic.List<LogicTransition>();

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
        public override System.Collections.Generic.List<LogicTransition> SlotOut3
        {
            get
            {
                return this.slotOut3;
            }

            set
            {
                this.slotOut3 = value;
            }
        }

        public override System.Collections.Generic.List<LogicTransition> SlotOut4
        {
            get
            {
                return this.slotOut4;
            }

            set
            {
                this.slotOut4 = value;
            }
        }

        public override string GetHelpString()
        {
            return "Description: Nahodne vrati vystup.\n\nParams: N/A.\n\nIn: Iba I1\n\nOut: 25% - O1, 25% - O2, 25% - O3, 25% - O4\n\nDuration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            NodeSlotEnum output;
            // The integer overload excludes its upper bound, so the possible values are 0, 1, 2
            // and 3; for example, a draw of 2 selects S3.
            int randVal = Random.Range(0, 4);

            if (randVal == 0)
            {
                output = NodeSlotEnum.S1;
            }
            else if (randVal == 1)
            {
                output = NodeSlotEnum.S2;
            }
            else if (randVal == 2)
            {
                output = NodeSlotEnum.S3;
            }
            else
            {
                // The final else covers the draw of 3 and returns at once, skipping the shared
                // return below.
                return NodeSlotEnum.S4;
            }

            return output;
        }

        /// <summary>
        /// All four transition lists are shared by reference with the original.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            Random4Way random4Way = base.MakeCopyOfLogicNode(typeof(Random4Way)) as Random4Way;

            random4Way.slotOut1 = this.slotOut1;
            random4Way.slotOut2 = this.slotOut2;
            random4Way.slotOut3 = this.slotOut3;
            random4Way.slotOut4 = this.slotOut4;

            return random4Way;
        }

        #endregion
    }
}
