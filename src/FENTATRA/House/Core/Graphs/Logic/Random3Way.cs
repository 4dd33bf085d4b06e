/*
 * Graph logic node that picks one of three output slots at random on each execution. When a
 * ValueNode is linked, it holds the last drawn index, and the node redraws until the new index
 * differs from that stored value. Without a link, the three slots are equally likely on every run.
 * The draw is mapped 0 to S1, 1 to S2 and 2 to S3. MakeCopyOfLogicNode carries the three
 * transition lists and the ValueNode field over to the clone.
 */
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Random 3 Way", CategoryName = Categories.System, Height = 65, Width = 200, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class Random3Way : BaseLogicNode
    {
        /// <summary>
        /// Optional storage for the previous draw. It is read before and written after each draw,
        /// so through it the node keeps state across executions; when it is null, each draw is
        /// independent.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ValueNode, FieldName = "PreviousValueStorage:", FieldWidth = 80, ID= 1)]
        private ValueNode previousValueToUnique;

        #region Node I/O implementation
        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut2 = new System.Collections.Generic.List<LogicTransition>();

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut3 = new System.Collections.Generic.List<LogicTransition>();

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

        public override string GetHelpString()
        {
            return "Description: Nahodne vrati vystup.\n\nParams: N/A.\n\nIn: Iba I1\n\nOut: 50% - O1, 50% - O2\n\nDuration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            NodeSlotEnum output;
            int randVal;

            if (previousValueToUnique == null)
            {
                randVal = Random.Range(0, 3);
            }
            else
            {
                // The stored value is a float compared with the integer draw, so only values of
                // exactly 0, 1 or 2 exclude an index. For example, a stored 1 rejects draws of 1,
                // and the loop ends on 0 or 2, each then with probability 1/2. A stored 2.5 or -1
                // excludes nothing.
                float previousVal = previousValueToUnique.Value;
                randVal = Random.Range(0, 3);

                while (previousVal == randVal)
                {
                    randVal = Random.Range(0, 3);
                }

                // Writing the draw back makes it the value excluded on the next execution.
                previousValueToUnique.Value = randVal;
            }

            // Random.Range(0, 3) yields only 0, 1 or 2, so the final else handles exactly the draw
            // of 2.
            if (randVal == 0)
            {
                output = NodeSlotEnum.S1;
            }
            else if (randVal == 1)
            {
                output = NodeSlotEnum.S2;
            }
            else
            {
                output = NodeSlotEnum.S3;
            }

            return output;
        }

        /// <summary>
        /// The transition lists are shared by reference with the original, and the value storage
        /// field is assigned across as well.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            Random3Way random3Way = base.MakeCopyOfLogicNode(typeof(Random3Way)) as Random3Way;

            random3Way.slotOut1 = this.slotOut1;
            random3Way.slotOut2 = this.slotOut2;
            random3Way.slotOut3 = this.slotOut3;
            random3Way.previousValueToUnique = this.previousValueToUnique;

            return random3Way;
        }

        #endregion
    }
}
