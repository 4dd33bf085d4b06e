/*
 * A logic-graph node that routes execution by the boolean value of one picked ValueNode. When the
 * node finishes, NodeExecutionFinish reads that value and returns slot S1 for true, and S2 for
 * false or when no node is picked. The LogicNode attribute registers the node in the value-node
 * category with its editor size and colour. The GUILogicField on queryNode exposes the pick in the
 * editor.
 */
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Value Node  - QueryBasic",
               CategoryName = Categories.Value_Graphs_Nodes,
               Height = 75, Width = 250,
               colorR = 255, colorG = 198, colorB = 117,
               isEventVerifer = false)]
    public class ValueNodeQueryBasic : BaseLogicNode
    {
        /// <summary>
        /// The ValueNode to test. Null is a valid state here and sends control out through S2
        /// without reading anything.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ValueNode, FieldName = "Pick:")]
        private ValueNode queryNode;

        #region Slots
        /// <summary>
        /// Transitions followed when the picked node is true (S1).
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// Transitions followed when the picked node is false or not set (S2).
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut2 = new List<LogicTransition>();
        #endregion
        #region Getters

        // Always only one input slot
        public override bool SlotIn1
        {
            get
            {
                return true;
            }
        }

        // SlotOut1 
        public override List<LogicTransition> SlotOut1
        {
            get
            {
                return slotOut1;
            }

            set
            {
                slotOut1 = value;
            }
        }

        // SlotOut2
        public override List<LogicTransition> SlotOut2
        {
            get
            {
                return slotOut2;
            }

            set
            {
                slotOut2 = value;
            }
        }

        #endregion
        #region BaseLogicNode Implementation
        public override string GetHelpString()
        {
            return "Description: Skontroluje value node ci je TRUE. Ak je node NULL berie sa ako false.\n\n"+
                   "Params: Treba vybrat len node.\n\n" +
                   "In: Iba I1\n\n" +
                   "Out: Ak je true vracia O-1 inak O-2\n\n" +
                   "Duration: 0\n\n";
        }


        public override NodeSlotEnum NodeExecutionFinish()
        {
            // Base bookkeeping runs first; the routing decision below depends only on queryNode.
            base.NodeExecutionFinish();
            NodeSlotEnum result;

            // A missing node counts as false instead of being read, so an unassigned pick never
            // throws here.
            if(queryNode == null)
            {
                result = NodeSlotEnum.S2;
            }
            else if (queryNode.GetValueAsBool == true)
            {
                result = NodeSlotEnum.S1;
            }
            else
            {
                result = NodeSlotEnum.S2;
            }

            return result;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // The base creates the copy for this type, and this node's settings are then written
            // into it. The slot lists are assigned by reference, so the copy and the original
            // share the same transition List instances.
            ValueNodeQueryBasic newStageControl = base.MakeCopyOfLogicNode(typeof(ValueNodeQueryBasic)) as ValueNodeQueryBasic;
            newStageControl.slotOut1 = slotOut1;
            newStageControl.slotOut2 = slotOut2;
            newStageControl.queryNode = queryNode;

            return newStageControl; 
        }

        #endregion
    }
}
