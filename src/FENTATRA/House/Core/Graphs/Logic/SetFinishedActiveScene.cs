/*
 * When this logic node finishes, it writes its configured level name into the static member
 * GlobalSettingsManager.FINISHED_CHAPTER_AFTER_WHOLE_GAME and continues on S1. The node performs
 * no other action.
 */
using FENTATRA.General.Debugging;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "SetActiveFinishedToMainMenu", CategoryName = Categories.Utilities, Height = 100, Width = 200, colorR = 125, colorG = 250, colorB = 255)]
    public class SetFinishedActiveScene : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(FieldName = "LevelName", GUIType = GUIType.String)]
        private string levelName = string.Empty;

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
            string returnString = string.Empty;

            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // This overwrites whatever an earlier run of this or any other node stored, so the
            // last node to finish wins.
            GlobalSettingsManager.FINISHED_CHAPTER_AFTER_WHOLE_GAME = levelName;

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SetFinishedActiveScene copy = base.MakeCopyOfLogicNode(typeof(SetFinishedActiveScene)) as SetFinishedActiveScene;

            copy.slotOut1 = this.slotOut1;
            copy.levelName = this.levelName;

            return copy;

        }
    }
}
