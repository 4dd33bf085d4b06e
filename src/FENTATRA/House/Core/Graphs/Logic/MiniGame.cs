/*
 * Enters or leaves a mini game when the node finishes. It resolves the object ID through
 * ComponentsManager, takes the BaseMiniGame component on that object and calls enterMiniGame or
 * exitMiniGame depending on the chosen operation. If the object or component is missing, nothing
 * is called, and the node still leaves through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(
    Name = "MiniGame",
    CategoryName = Categories.Core,
    Height = 100f,
    Width = 200f,
    colorR = 30,
    colorG = 150,
    colorB = 30)]
    public class MiniGame : BaseLogicNode
    {
        /// <summary>
        /// Chosen in the editor; Enter calls enterMiniGame and Exit calls exitMiniGame.
        /// </summary>
        enum Operation { Enter, Exit}


        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID ,FieldName = "BaseMiniGame")]
        ObjectID aoID;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, FieldName = "Operation")]
        Operation operation;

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
        /// All work happens at finish; the node overrides neither start nor update.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            IdentifiableComponent comp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(aoID);
            if (comp != null)
            {
                var p = comp.GetComponent<BaseMiniGame>();
                if (p != null)
                {
                    if(operation == Operation.Enter)
                        p.enterMiniGame();
                    else if(operation == Operation.Exit)
                        p.exitMiniGame();
                }
            }
            // S1 is returned whether or not the mini game was found.
            return NodeSlotEnum.S1;
        }


        /// <summary>
        /// The copy shares the same slotOut1 list instance as the source node.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(MiniGame)) as MiniGame;

            nodeCopy.slotOut1 = this.slotOut1;
            nodeCopy.aoID = this.aoID;
            nodeCopy.operation = this.operation;

            return nodeCopy;
        }
    }
}
