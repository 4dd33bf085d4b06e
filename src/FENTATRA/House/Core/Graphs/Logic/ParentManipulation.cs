/*
 * Reparents a list of child objects under one parent object, each found by ID, when the node
 * finishes. The parent is resolved first; if it is missing, no child is touched. Each child that
 * resolves is moved under the parent with SetParent, and it can keep its old local rotation.
 * Children that do not resolve are skipped, and the node always continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Parent Manipulation",
    CategoryName = Categories.System,
    Height = 150f,
    Width = 250f,
    colorR = 127,
    colorG = 127,
    colorB = 127)]
    public class ParentManipulation : BaseLogicNode
    {
        /// <summary>
        /// When true, each child keeps the local rotation it had under its old parent, rather than
        /// keeping its world rotation.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Preserve childrens local rot", FieldWidth = 165)]
        private bool preserveChildsLocalRot;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "Parent ID Object")]
        private ObjectID parentID;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// Objects to reparent; they are handled in list order.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListObjectIDs, FieldName = "Child ID Objects")]
        private ObjectIDListForLogicNode childIDs = new ObjectIDListForLogicNode();

        public override bool SlotIn1 => true;

        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }
        public override string GetHelpString()
        {
            return "Description: Manipuluje parentovanie. Na kazdom child vykona to ze jeho parent bude PARENT(Z parametru).\n\nParams: Parent + jeho children.\n\nIn: Iba I1\n\nOut: Vzdy O1\n\nDuration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            IdentifiableComponent parentIC = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(parentID);

            // Without a parent, the children keep their current parents.
            if (parentIC != null)
            {
                for (int i = 0; i < childIDs.List.Count; i++)
                {
                    IdentifiableComponent childIC = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(childIDs.List[i]);

                    if (childIC != null)
                    {
                        if (preserveChildsLocalRot)
                        {
                            // SetParent with one argument keeps world position and rotation, which
                            // changes localRotation. Example: a child with identity local rotation
                            // moved under a parent turned 90 degrees about Y gets -90 degrees
                            // local; restoring rot gives identity again, so the child now turns
                            // with the parent.
                            Quaternion rot = childIC.transform.localRotation;
                            childIC.transform.SetParent(parentIC.transform);
                            childIC.transform.localRotation = rot;
                        }
                        else
                        {
                            childIC.transform.SetParent(parentIC.transform);
                        }
                    }
                }
            }


            return NodeSlotEnum.S1;
        }



        /// <summary>
        /// Copies the flag, parent ID and child list reference; slotOut1 is shared by reference
        /// with the source node.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(ParentManipulation)) as ParentManipulation;

            nodeCopy.slotOut1 = this.slotOut1;
            nodeCopy.preserveChildsLocalRot = this.preserveChildsLocalRot;
            nodeCopy.parentID = this.parentID;
            nodeCopy.childIDs = this.childIDs;

            return nodeCopy;
        }
    }
}
