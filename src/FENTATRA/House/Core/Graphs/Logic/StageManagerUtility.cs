/*
 * This node calls maintenance operations on the StageManager singleton and then continues on S1.
 * Right now its only operation is refreshing the current transition module, and it runs only when
 * that box is ticked; otherwise the node is a pass-through. MakeCopyOfLogicNode copies the flag.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "StageManagerUtility", CategoryName = Categories.Utilities, Height = 75, Width = 235, colorR = 255, colorG = 255, colorB = 255)]
    public class StageManagerUtility : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 200, FieldName = "RefreshCurrentTransitionModule")]
        private bool refreshCurrentTransitionModule = false;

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
            string returnString = "Utility pre StageManager";

            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // The manager is fetched even when no operation is enabled. The refresh then happens
            // at the moment the node finishes.
            StageManager manager = MonoSingleton<StageManager>.Instance();

            if (refreshCurrentTransitionModule)
            {
                manager.RefreshCurrentTransitionModule();
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            StageManagerUtility copy = base.MakeCopyOfLogicNode(typeof(StageManagerUtility)) as StageManagerUtility;

            // List<T> is a reference type, so the copy shares the original's outgoing transition
            // list.
            copy.slotOut1 = this.slotOut1;
            copy.refreshCurrentTransitionModule = this.refreshCurrentTransitionModule;

            return copy;

        }
    }
}
