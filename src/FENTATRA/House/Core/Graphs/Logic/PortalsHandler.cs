/*
 * Graph logic node that adds or removes a configured list of portal objects through the
 * PowersManager singleton, then always continues through slot S1. Each ID is resolved through
 * ComponentsManager, and only objects carrying one of the two portal tags from Tags are handed on,
 * together with their tag. Removing also deactivates the object's GameObject right after the
 * manager call. MakeCopyOfLogicNode copies the operation, the ID list and the transitions onto a
 * clone from the base class.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Helpers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "PortalsHandler", CategoryName = Categories.Core, Height = 130, Width = 200, colorR = 0, colorG = 255, colorB = 255, isEventVerifer = false)]
    public class PortalsHandler : BaseLogicNode
    {
        #region Data

        /// <summary>
        /// This enum belongs to PowersManager. Only its Add and Remove values trigger work here;
        /// any other value makes the node a pass-through to S1.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum)]
        private PowersManager.PortalOperation operation;

        #endregion



        #region Node I/O implementation

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        /// <summary>
        /// Candidate portal IDs. Entries that do not resolve, or carry neither portal tag, are
        /// ignored.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListObjectIDs, FieldName = "PortalsList")]
        private ObjectIDListForLogicNode listOfIDObjects = new ObjectIDListForLogicNode();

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

        public override string GetHelpString()
        {
            return string.Empty;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            for (int i = 0; i < listOfIDObjects.List.Count; i++)
            {
                IdentifiableComponent identifiableComponent = ComponentsManager.Instance(false).TryGetIDComponent(listOfIDObjects.List[i]);
                if (identifiableComponent != null)
                {
                    // Tag filter: an object that resolves but has neither portal tag is skipped,
                    // so a non-portal ID in the list has no effect.
                    if (identifiableComponent.CompareTag(Tags.PORTAL_PRESENT_TAG) || identifiableComponent.CompareTag(Tags.PORTAL_PAST_TAG))
                    {
                        if (operation == PowersManager.PortalOperation.Add)
                        {
                            // The object's own tag is passed so the manager receives which of the
                            // two portal tags the object carries.
                            PowersManager.Instance(false).handlePortal(identifiableComponent.gameObject, identifiableComponent.tag, PowersManager.PortalOperation.Add);
                        }
                        else if (operation == PowersManager.PortalOperation.Remove)
                        {
                            // The manager is called while the object is still active. Deactivation
                            // happens only in this Remove branch, so Add never changes an object's
                            // active state.
                            PowersManager.Instance(false).handlePortal(identifiableComponent.gameObject, identifiableComponent.tag, PowersManager.PortalOperation.Remove);
                            identifiableComponent.gameObject.SetActive(false);
                        }
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The transition list is shared by reference with the original, and the operation and ID
        /// list are assigned across.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PortalsHandler portalHandler = base.MakeCopyOfLogicNode(typeof(PortalsHandler)) as PortalsHandler;

            portalHandler.slotOut1 = this.slotOut1;

            portalHandler.operation = this.operation;
            portalHandler.listOfIDObjects = this.listOfIDObjects;

            return portalHandler;
        }

        #endregion
    }
}
