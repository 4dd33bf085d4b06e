/*
 * A logic-graph node that classifies one picked ValueNode by two booleans and routes execution to
 * one of four output slots. The first boolean is the node's own value; the second is whether all
 * of its dependencies are true. NodeExecutionFinish computes the dependency status by scanning
 * queryNode.DependencyList, then maps the pair onto S1 to S4. The public ValueNode getter lets
 * other code read which node is being checked.
 */
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
        [LogicNode(Name = "Value Node - QueryDepend", CategoryName = Categories.Value_Graphs_Nodes,
                 Height = 105, Width = 260,
                 colorR = 255, colorG = 198, colorB = 117,
                 isEventVerifer = false)]
        public class ValueNodeQueryDepend : BaseLogicNode
        {

        /// <summary>
        /// The ValueNode to classify. When it is null, the node leaves through S4 without checking
        /// anything.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ValueNode, FieldName = "Pick:")]
        private ValueNode queryNode;

        #region Slots
        /// <summary>
        /// S1 is taken when the dependencies are satisfied but the node itself is still false.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// S2 is taken when the dependencies are satisfied and the node is true.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut2 = new List<LogicTransition>();

        /// <summary>
        /// S3 is taken when the dependencies are not satisfied yet the node is true.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut3 = new List<LogicTransition>();

        /// <summary>
        /// S4 is taken when neither holds, or when no node is picked.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut4 = new List<LogicTransition>();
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


        // SlotOut3
        public override List<LogicTransition> SlotOut3
        {
            get
            {
                return slotOut3;
            }

            set
            {
                slotOut3 = value;
            }
        }

        // SlotOut4
        public override List<LogicTransition> SlotOut4
        {
            get
            {
                return slotOut4;
            }

            set
            {
                slotOut4 = value;
            }
        }

        /// <summary>
        /// Read-only access to the picked node; null when nothing is picked.
        /// </summary>
        public ValueNode ValueNode
        {
            get { return queryNode; }
        }
        #endregion
        #region BaseLogicNode Implementation
        public override string GetHelpString()
        {
            return "Description: Kontroluje value node a jeho dependencies.\n\n"+
                   "Params: Treba vybrat len node.\n\n" +
                   "In: Iba I1\n\n" +
                   "Out: O-1 : (dependStatus && !nodeStatus)\nO-2 : (dependStatus && nodeStatus)\nO-3 : (!dependStatus && nodeStatus)\nO-4 : (!dependStatus && !nodeStatus)\n\n" +
                   "Duration: 0\n\n";
        }


        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            NodeSlotEnum result;

            if (queryNode != null)
            {
                // Dependencies count as satisfied until one is found false, so an empty dependency
                // list yields true.
                bool dependencyResult = true;

                for (int i = 0; i < queryNode.DependencyList.Count; i++)
                {
                    // Null dependency entries are skipped, so they never block the dependency
                    // status.
                    if (queryNode.DependencyList[i] != null)
                    {
                        if (!queryNode.DependencyList[i].GetValueAsBool)
                        {
                            dependencyResult = false;
                            break;
                        }
                    }
                }

                // The node's own value is read separately from the dependency scan, and the two
                // are combined only in the branches below.
                bool nodeResult = queryNode.GetValueAsBool;

                // Example: all dependencies true with the node false gives S1. One dependency
                // false with the node true gives S3.
                if (dependencyResult && !nodeResult)
                {
                    result = NodeSlotEnum.S1;
                }
                else if (dependencyResult && nodeResult == true)
                {
                    result = NodeSlotEnum.S2;
                }
                else if (dependencyResult == false && nodeResult == true)
                {
                    result = NodeSlotEnum.S3;
                }
                else
                {
                    // The only remaining pair is dependencies unsatisfied with the node false.
                    result = NodeSlotEnum.S4;
                }
            }
            else
            {
                // No picked node is routed the same way as the case where both checks fail.
                result = NodeSlotEnum.S4;
            }

            return result;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ValueNodeQueryDepend newStageControl = base.MakeCopyOfLogicNode(typeof(ValueNodeQueryDepend)) as ValueNodeQueryDepend;
            // The transition lists are assigned by reference, so the copy and the original share
            // them.
            newStageControl.slotOut1 = slotOut1;
            newStageControl.slotOut2 = slotOut2;
            newStageControl.slotOut3 = slotOut3;
            newStageControl.slotOut4 = slotOut4;
            newStageControl.queryNode = queryNode;

            return newStageControl;
        }

        #endregion
    }
}
