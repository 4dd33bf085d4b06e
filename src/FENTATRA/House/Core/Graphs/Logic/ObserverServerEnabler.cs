/*
 * Turns a serve observer on or off when the node finishes, by setting enabledObserver on the
 * BaseServeObserver component of an object found by ID. A missing object or component means
 * nothing changes. The node always continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.InputControl;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "ObserverServeEnabler",
    CategoryName = Categories.Observers,
    Height = 100f,
    Width = 200f,
    colorR = 100,
    colorG = 100,
    colorB = 255)]
    public class ObserverServerEnabler : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID,FieldName = "ServeObserver")]
        private ObjectID observerID;

        /// <summary>
        /// Written to enabledObserver; false disables the observer, true enables it.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Enabled")]
        private bool enableServeObserver;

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


        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            IdentifiableComponent icomp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(observerID);
            if (icomp != null)
            {
                // Typed as BaseServeObserver, so any component of that type or a derived one
                // matches; GetComponent returns the first match on the object.
                var serveObserver = icomp.GetComponent<BaseServeObserver>();
                if (serveObserver != null)
                    serveObserver.enabledObserver = this.enableServeObserver;
            }

            return NodeSlotEnum.S1;
        }



        /// <summary>
        /// Copies the ID and flag; slotOut1 is shared by reference with the source node.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(ObserverServerEnabler)) as ObserverServerEnabler;
            nodeCopy.slotOut1 = this.slotOut1;
            nodeCopy.observerID = this.observerID;
            nodeCopy.enableServeObserver = this.enableServeObserver;

            return nodeCopy;
        }
    }
}
