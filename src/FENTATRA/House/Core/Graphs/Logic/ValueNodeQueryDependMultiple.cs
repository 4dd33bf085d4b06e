/*
 * A logic-graph node that checks a list of ValueNodes for readiness and routes to S1 or S2. An
 * entry is ready when every dependency is true while the entry itself is still false. With Use_And
 * every listed node must be ready; with Use_Or one ready node is enough. NodeExecutionFinish reads
 * each entry's value and passes its DependencyList to DependStatus, which treats null dependencies
 * as satisfied.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Value Node - QueryDependMultiple",
               CategoryName = Categories.Value_Graphs_Nodes,
               Height = 150, Width = 310,
               colorR = 255, colorG = 198, colorB = 117,
               isEventVerifer = false)]
    public class ValueNodeQueryDependMultiple : BaseLogicNode
    {
        /// <summary>
        /// Operation choices for the editor. The field initializer below sets Use_Or for new
        /// instances instead of the first member.
        /// </summary>
        private enum ValueNodeQueryTypeEnum
        {
            Use_And,
            Use_Or
        }

        #region Private
        #region Slots
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        private List<LogicTransition> slotOut2 = new List<LogicTransition>();

        /// <summary>
        /// OR is the starting value for new instances; a serialized value replaces it when the node
        /// is loaded.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Operation")]
        private ValueNodeQueryTypeEnum queryType = ValueNodeQueryTypeEnum.Use_Or;
        #endregion
        #region Param
        /// <summary>
        /// The nodes to check. A null entry fails AND but is skipped by OR.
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
            return "Description: Query viacej logic nodov zohladnuje dependency (AND / OR).\n\n" +
                   "Params:Len nody v progress grafe.\n\n" +
                   "In: Iba I1\n\n" +
                   "Out:\n" +
                   "(AND) Kazdy v zozname musi mat Splnenu Dependency a nesmie byt nastaveny -> Splnena podmienka 01 inak 02\n" +
                   "(OR) Aspon jeden musi mat splnenu dependency a nesmie byt nastaveny -> Splnena podmienka 01 inak 02\n\n" +
                   "Duration: 0\n\n";
        }


        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // S2 remains the answer if queryType matches neither case.
            NodeSlotEnum result = NodeSlotEnum.S2;

            switch (queryType)
            {
                case ValueNodeQueryTypeEnum.Use_And:
                    // AND begins as passing, so an empty list returns S1 because no entry can fail
                    // it.
                    result = NodeSlotEnum.S1;

                    for (int i = 0; i < valueNodeList.Count; i++)
                    {
                        // An unassigned slot counts as not ready.
                        if (valueNodeList.List[i] == null)
                        {
                            result = NodeSlotEnum.S2;
                            break;
                        }
                        bool valueNodeStatus = valueNodeList.List[i].GetValueAsBool;
                        bool dependencyStatus = DependStatus(valueNodeList.List[i].DependencyList);

                        // An entry fails readiness if any dependency is false or if the node is
                        // already true. Example: dependencies all true with value false passes and
                        // the loop continues. Dependencies all true with value true fails and
                        // returns S2.
                        if (dependencyStatus == false || valueNodeStatus == true)
                        {
                            result = NodeSlotEnum.S2;
                            break;
                        }
                    }

                    break;

                // Ak sa aj jeden dependency rovna statusu true -> /aspon jeden z dependency sa budi rovna statusu true -> Return True
                case ValueNodeQueryTypeEnum.Use_Or:
                    // OR begins as failing. An empty list, or one holding only null or unready
                    // entries, returns S2.
                    result = NodeSlotEnum.S2;

                    for (int i = 0; i < valueNodeList.Count; i++)
                    {
                        if (valueNodeList.List[i] == null)
                        {
                            // Unassigned entries are ignored here instead of failing the whole OR.
                            continue;
                        }
                        bool valueNodeStatus = valueNodeList.List[i].GetValueAsBool;
                        bool dependencyStatus = DependStatus(valueNodeList.List[i].DependencyList);

                        if (dependencyStatus == true && valueNodeStatus == false)
                        {
                            result = NodeSlotEnum.S1;
                            break;
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns true when every non-null dependency is true, stopping at the first false one.
        /// Null entries are skipped and an empty list returns true. Both AND and OR call it once
        /// for each non-null entry they examine.
        /// </summary>
        private bool DependStatus(List<ValueNode> dependValueNodes)
        {
            bool isSolved = true;

            for (int i = 0; i < dependValueNodes.Count; i++)
            {
                if (dependValueNodes[i] != null)
                {
                    if (!dependValueNodes[i].GetValueAsBool)
                    {
                        isSolved = false;
                        break;
                    }
                }
            }

            return isSolved;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ValueNodeQueryDependMultiple newNode = base.MakeCopyOfLogicNode(typeof(ValueNodeQueryDependMultiple)) as ValueNodeQueryDependMultiple;
            // The slot lists are shared by reference with the copy.
            newNode.slotOut1 = slotOut1;
            newNode.slotOut2 = slotOut2;
            newNode.queryType = queryType;
            newNode.valueNodeList = valueNodeList;

            return newNode;
        }

        #endregion
    }
}
