/*
 * This node moves the game to the stage chosen by an ObjectID, and continues on S1. When it
 * finishes, it resolves the ID to a StageControl component, logs all current logic flags for
 * debugging, and then hands the StageControl and the Moving Backward flag to
 * StageManager.SetNewStage. MakeCopyOfLogicNode duplicates the chosen stage ID and the direction
 * flag.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Debugging;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "SetStage", CategoryName = Categories.Core, Height = 85, Width = 250, colorR = 153, colorG = 198, colorB = 0)]
    public class SetStage : BaseLogicNode
    {
        [SerializeField] [GUILogicField(Label = "StageControlID", GUIType = GUIType.ObjectID)]
        private ObjectID stageControlID;

        [SerializeField] [GUILogicField(FieldName = "Moving Backward", FieldWidth = 120, GUIType = GUIType.Boolean)]
        private bool movingBackward;
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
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
            string returnString = "Description: Prechod do novej stage" +
                                "\n\nParams: Stage Control ID - Zo sceny vybrany stage." +
                                "\n\nIn: Iba I1" +
                                "\n\nOut: Vzdy O1" +
                                "\n\nDuration: Instatne vo finishi\n\n";
            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // The as cast gives null when the ID resolves to nothing or to a component of another
            // type, and that null is what SetNewStage receives.
            StageControl scriptStageControl = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(stageControlID) as StageControl;
            
            Logging.LogBugReport("Flagy pred set new stage LogicNode:",
                    LoggingTagsEnum.PROGRESSNODE,
                    LoggingPriorityEnum.DEBUG);
            // The flag dump runs before SetNewStage, so the log shows the flags as they were
            // before the stage change.
            MonoSingleton<LogicControllerManager>.Instance().debugAllFlags(true);
            StageManager manager = MonoSingleton<StageManager>.Instance();

            // The two trailing false arguments are fixed in this node, so only the target stage
            // and the direction can be configured.
            manager.SetNewStage(scriptStageControl, movingBackward, false, false);

            return  NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SetStage copy = base.MakeCopyOfLogicNode(typeof(SetStage)) as SetStage;

            copy.slotOut1 = this.slotOut1;
            copy.stageControlID = this.stageControlID;
            copy.movingBackward = this.movingBackward;

            return copy;

        }
    }
}
