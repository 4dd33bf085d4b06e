/*
 * A logic-graph node that combines the boolean values of a list of ValueNodes with AND or OR and
 * routes execution to S1 when the combination holds and S2 otherwise. The editor sets the
 * operation through queryType and fills valueNodeList. NodeExecutionFinish scans that list in
 * order and stops as soon as the outcome is decided. A null entry counts as false in both modes.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Value Node QueryBasicMultiple",
               CategoryName = Categories.Value_Graphs_Nodes,
               Height = 150, Width = 280,
               colorR = 255, colorG = 198, colorB = 117,
               isEventVerifer = false)]
    public class ValueNodeQueryBasicMultiple : BaseLogicNode
    {
        /// <summary>
        /// Operation choices shown in the editor. Use_And is the first member, so a node created
        /// without a stored value starts as AND.
        /// </summary>
        private enum ValueNodeQueryTypeEnum 
        {
            Use_And,
            Use_Or
        }

        #region Private
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Operation")]
        private ValueNodeQueryTypeEnum queryType;

        #region Slots
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        private List<LogicTransition> slotOut2 = new List<LogicTransition>();

        /// <summary>
        /// The ValueNodes to combine, read through Count and List. Entries may be null and are then
        /// treated as false.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListValueNodes, FieldName = "Nodes to query")]
        private ValueNodeListForLogicNode valueNodeList = new ValueNodeListForLogicNode();
        #endregion
        #endregion

        #region Getters
        // Always only one input slot
        public override bool SlotIn1
        {
            get { return true; }
        }

        // SlotOut1 
        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }

        // SlotOut2
        public override List<LogicTransition> SlotOut2
        {
            get { return slotOut2; }
            set { slotOut2 = value; }
        }

        #endregion

        #region BaseLogicNode Implementation
        public override string GetHelpString()
        {
            return "Description: Query viacej logic nodov (AND / OR).\n\n"+
                   "Params:Len nody v progress grafe.\n\n" +
                   "In: Iba I1\n\n" +
                   "Out: (AND) Splnena podmienka 01 inak 02, (OR) Splnena podmienka 01 inak 02\n\n" +
                   "Duration: 0\n\n";
        }


        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // S2 is the fallback, so a queryType value that matches neither case routes to the
            // false output.
            NodeSlotEnum result = NodeSlotEnum.S2;

            switch(queryType)
            {
                // Iba ak sa vsetky nody rovnaju -> vracia true / vsetky sa rovnaju statusu isSolved pre vsetky Nodes
                case ValueNodeQueryTypeEnum.Use_And:
                    // AND starts as passing and is overturned by the first null or false entry. An
                    // empty list has nothing to disprove it, so it returns S1. Example: values
                    // true, false, true stop at index 1 and return S2.
                    result = NodeSlotEnum.S1;

                    for (int i = 0; i < valueNodeList.Count; i++)
                    {
                        if (valueNodeList.List[i] == null || !valueNodeList.List[i].GetValueAsBool)
                        {
                            result = NodeSlotEnum.S2;
                            break;
                        }
                    }

                    break;

                // Ak sa aspon jeden rovna hodnote true -> vracia true / aspon jedon z nich sa rovna statusu isSolved
                case ValueNodeQueryTypeEnum.Use_Or:
                    // OR starts as failing and is satisfied by the first non-null true entry. An
                    // empty list, or one holding only nulls and false values, returns S2. Example:
                    // values false, null, true stop at index 2 and return S1.
                    result = NodeSlotEnum.S2;

                    for (int i = 0; i < valueNodeList.Count; i++)
                    {
                        if (valueNodeList.List[i] != null && valueNodeList.List[i].GetValueAsBool)
                        {
                            result = NodeSlotEnum.S1;
                            break;
                        }
                    }

                    break;
            }

            return result;
        }
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ValueNodeQueryBasicMultiple newNode = base.MakeCopyOfLogicNode(typeof(ValueNodeQueryBasicMultiple)) as ValueNodeQueryBasicMultiple;
            // The transition lists are handed over by reference, so the copy's outputs are the
            // same List instances as this node's.
            newNode.slotOut1 = slotOut1;
            newNode.slotOut2 = slotOut2;
            newNode.queryType = queryType;
            newNode.valueNodeList = valueNodeList;

            return newNode;
        }

        #endregion
    }
}
