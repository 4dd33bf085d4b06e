/*
 * A logic-graph node that copies the signed total delta angle of a SnapNormalRotationActionObject
 * into a list of ValueNodes. NodeExecutionFinish looks up the object by aoID through the
 * ComponentsManager singleton. It then reads SignedTotalDeltaAngle from the component on that
 * object, and SetValueForValueNodes writes the angle to every non-null entry. Execution always
 * continues through S1, whether or not the object was found.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Value Node - Set value by TotalDeltaAngle",
               CategoryName = Categories.Value_Graphs_Nodes,
               Height = 170, Width = 250,
               colorR = 196, colorG = 149, colorB = 93,
               isEventVerifer = false)]
    public class ValueNodeSetByTotalDeltaAngle : BaseLogicNode
    {
        /// <summary>
        /// Identifies the object that carries the SnapNormalRotationActionObject. It is resolved on
        /// each execution, not cached.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "SnapNormalRotationAO:")]
        private ObjectID aoID;

        #region Slots
        /// <summary>
        /// The only output; it is taken on every execution.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        #endregion
        #region Param
        /// <summary>
        /// Targets that receive the angle; null entries are skipped.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListValueNodes, FieldName = "Nodes to set:")]
        private ValueNodeListForLogicNode valueNodeList = new ValueNodeListForLogicNode();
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

        #endregion

        #region BaseLogicNode Implementation
        public override string GetHelpString()
        {
            return "Description: Nastavi urcitu hodnotu na vybrate ValueNode-s.\n\n" +
                   "Params:\nUse value from value node - vyber ci zadat hodnotu vlastnorucne, alebo pouzit hodnoru z existujucej ValueNode.\n" +
                   " Ak je ValueNode NULL nastavi sa hodnota 0.0f.\n\n" +
                   "In: Iba I1\n\n" +
                   "Out: Vzdy O1\n\n" +
                   "Duration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // The lookup runs on every execution, so the angle is read fresh each time the node
            // finishes.
            IdentifiableComponent comp = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(aoID);

            // When the ID resolves to nothing, the targets keep their previous values and the node
            // still returns S1.
            if (comp != null)
            {
                float deltaAngle = comp.GetComponent<SnapNormalRotationActionObject>().SignedTotalDeltaAngle;
                SetValueForValueNodes(deltaAngle);
            }

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// Assigns the same value to each non-null entry in list order, and an empty list changes
        /// nothing. Example: an angle of -30.5 sets Value to -30.5 on every assigned target.
        /// </summary>
        private void SetValueForValueNodes(float value)
        {
            for (int i = 0; i < valueNodeList.List.Count; i++)
            {
                if (valueNodeList.List[i] != null)
                {
                    valueNodeList.List[i].Value = value;
                }
            }
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ValueNodeSetByTotalDeltaAngle newNode = base.MakeCopyOfLogicNode(typeof(ValueNodeSetByTotalDeltaAngle)) as ValueNodeSetByTotalDeltaAngle;
            // The output list is shared by reference with the copy.
            newNode.slotOut1 = slotOut1;
            newNode.aoID = aoID;
            newNode.valueNodeList = valueNodeList;

            return newNode;
        }

        #endregion
    }
}
