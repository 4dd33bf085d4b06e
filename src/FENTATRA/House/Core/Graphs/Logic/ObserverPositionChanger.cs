/*
 * Rewires a ChangePositionServeObserver at runtime: when the node finishes, it points the
 * observer's objectToMove, startPosition and endPosition at the transforms of three other objects,
 * each found by ID. All four IDs are resolved through ComponentsManager first. Then each target is
 * assigned only if its own lookup succeeded, so a partial setup changes only the fields that
 * resolved. The node always continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.InputControl;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "ObserverPositionChanger",
    CategoryName = Categories.Observers,
    Height = 180f,
    Width = 200f,
    colorR = 100,
    colorG = 100,
    colorB = 255)]
    public class ObserverPositionChanger : BaseLogicNode
    {
        /// <summary>
        /// Object that must carry the ChangePositionServeObserver component to be changed.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID,Label = "Observer")]
        private ObjectID observerID;

        /// <summary>
        /// Its transform becomes the observer's objectToMove.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "Object to move")]
        private ObjectID objectToMoveID;
        /// <summary>
        /// Its transform becomes the observer's startPosition.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "StartPosition")]
        private ObjectID startPositionID;
        /// <summary>
        /// Its transform becomes the observer's endPosition.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "EndPosition")]
        private ObjectID endPositionID;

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

            // All four lookups run before any check, even when the observer is missing and their
            // results go unused.
            IdentifiableComponent observerIC = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(observerID);
            IdentifiableComponent objectToMoveIC  = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(objectToMoveID);
            IdentifiableComponent startPositionIC = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(startPositionID);
            IdentifiableComponent endPositionIC = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(endPositionID);
            if (observerIC != null)
            {
                // Like the other lookups, this component result is null-checked before its
                // fields are written.
                var serverObserver = observerIC.GetComponent<ChangePositionServeObserver>();
                // Returns the same S1 as the normal path, so a missing component only skips the
                // assignments.
                if (serverObserver == null)
                    return NodeSlotEnum.S1;
                // Each field is written on its own; an unresolved ID leaves that field holding its
                // previous transform.
                if(objectToMoveIC != null)
                    serverObserver.objectToMove = objectToMoveIC.transform;
                if(startPositionIC != null)
                    serverObserver.startPosition = startPositionIC.transform;
                if(endPositionIC != null)
                    serverObserver.endPosition = endPositionIC.transform;
            }

            return NodeSlotEnum.S1;
        }
        
        /// <summary>
        /// Copies the four IDs; slotOut1 is shared by reference with the source node.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(ObserverPositionChanger)) as ObserverPositionChanger;
            nodeCopy.slotOut1 = this.slotOut1;

            nodeCopy.observerID = this.observerID;
            nodeCopy.objectToMoveID = this.objectToMoveID;
            nodeCopy.startPositionID = this.startPositionID;
            nodeCopy.endPositionID = this.endPositionID;

            return nodeCopy;
        }
    }
}
