/*
 * Opens or closes every OcclusionPortal component on a list of objects found by ID, at the moment
 * the node finishes. Each ID is resolved through ComponentsManager, and IDs that do not resolve
 * are skipped. The chosen operation is applied to all portals on each resolved object. An empty
 * list does nothing, and the node always continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "OcclusionPortal",
    CategoryName = Categories.System,
    Height = 135f,
    Width = 250f,
    colorR = 220,
    colorG = 127,
    colorB = 220)]
    public class OcclusionPortalLogicNode : BaseLogicNode
    {
        /// <summary>
        /// Open sets OcclusionPortal.open to true; Close sets it to false.
        /// </summary>
        enum OcclusionOperations { Open, Close }


        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Operation")]
        OcclusionOperations operation;




        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// Objects whose portals are changed; the list may hold any number of IDs.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListObjectIDs, FieldName = "ID Objects")]
        private ObjectIDListForLogicNode listOfIDObjects = new ObjectIDListForLogicNode();

        public override bool SlotIn1 => true;

        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }
        public override string GetHelpString()
        {
            return "Description: Vykona operaciu na collideroch identifikovatelnyych objektov.\n\nParams: Operacia + Objekty.\n\nIn: Iba I1\n\nOut: Vzdy O1\n\nDuration: 0\n\n";
        }

        /// <summary>
        /// The work runs at finish only, with no update phase, so all portals change in the same
        /// frame.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            //Foreach objekt
            for (int i = 0; i < listOfIDObjects.List.Count; i++)
            {
                IdentifiableComponent comp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(listOfIDObjects.List[i]);
                if (comp != null)
                {
                    //Foreach OcclusionPortal na objekte
                    OcclusionPortal[] portals = comp.GetComponents<OcclusionPortal>();
                    for (int col = 0; col < portals.Length; col++)
                    {
                        switch (operation)
                        {
                            case OcclusionOperations.Open:
                                portals[col].open = true;
                                break;
                            case OcclusionOperations.Close:
                                portals[col].open = false;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }


            return NodeSlotEnum.S1;
        }


        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(OcclusionPortalLogicNode)) as OcclusionPortalLogicNode;

            nodeCopy.slotOut1 = this.slotOut1;
            nodeCopy.operation = this.operation;
            // The copy takes the operation and the ID list reference, and shares the slotOut1 list
            // instance.
            nodeCopy.listOfIDObjects = this.listOfIDObjects;

            return nodeCopy;
        }
    }
}
