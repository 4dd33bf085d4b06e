/*
 * Sets the negativeDelta flag on a ChangeDeltaRotationServeAOObserver component, found by object
 * ID, when the node finishes. The lookup goes through ComponentsManager, and a missing object or
 * component leaves everything unchanged. The node always continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.InputControl;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "ObserverDeltaRotationAO",
    CategoryName = Categories.Observers,
    Height = 100f,
    Width = 200f,
    colorR = 100,
    colorG = 100,
    colorB = 255)]
    public class ObserverChangeRotationByPhaseAOHandler : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "ServeObserver")]
        private ObjectID observerID;

        /// <summary>
        /// Written as-is to the observer's negativeDelta field; what the flag does is up to that
        /// observer.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "NegativeDelta")]
        private bool negativeDelta;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        public override bool SlotIn1 => true;

        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }

        public override string GetHelpString()
        {
            return string.Empty;
        }


        /// <summary>
        /// Both lookups are null-checked, so a wrong ID or a missing component only skips the
        /// write.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            IdentifiableComponent icomp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(observerID);
            if (icomp != null)
            {
                var serveObserver = icomp.GetComponent<ChangeDeltaRotationServeAOObserver>();
                if (serveObserver != null)
                    serveObserver.negativeDelta = negativeDelta;
            }

            return NodeSlotEnum.S1;
        }



        /// <summary>
        /// Copies the observer ID and flag; slotOut1 is shared by reference with the source node.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(ObserverChangeRotationByPhaseAOHandler)) as ObserverChangeRotationByPhaseAOHandler;
            nodeCopy.slotOut1 = this.slotOut1;

            nodeCopy.observerID = this.observerID;
            nodeCopy.negativeDelta = this.negativeDelta;
            return nodeCopy;
        }
    }
}
