/*
 * This node asks the StageManager singleton to switch to the previous stage, passing along its
 * Moving Backward flag, and then continues on S1. The switch happens when the node finishes, and
 * its single setting is carried over by MakeCopyOfLogicNode.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "SetPreviousStage", CategoryName = Categories.Core, Height = 75, Width = 200, colorR = 153, colorG = 198, colorB = 0)]
    public class SetPreviousStage : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField] 
        [GUILogicField(FieldName = "Moving Backward", FieldWidth = 120, GUIType = GUIType.Boolean)]
        private bool movingBackward = true;

        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1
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
            string returnString = "Description: Prechod do previous stage" +
                                "\n\nParams: None - controlled by internal system." +
                                "\n\nIn: Iba I1" +
                                "\n\nOut: Vzdy O1" +
                                "\n\nDuration: Instatne vo finishi\n\n";
            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            StageManager manager = MonoSingleton<StageManager>.Instance();

            // The flag is forwarded unchanged. How the previous stage is chosen, and what the flag
            // affects, is decided inside StageManager.SetNewStageAsPreviousStage.
            manager.SetNewStageAsPreviousStage(movingBackward);

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SetPreviousStage copy = base.MakeCopyOfLogicNode(typeof(SetPreviousStage)) as SetPreviousStage;

            // List<T> is a reference type, so the copy shares its outgoing transition list with
            // the original.
            copy.slotOut1 = this.slotOut1;
            copy.movingBackward = this.movingBackward;

            return copy;

        }
    }
}
