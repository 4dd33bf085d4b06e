/*
 * Asks StageManager to initialise the stage when the node finishes, then continues through output
 * slot S1.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "InitStage", CategoryName = Categories.System, Height = 60, Width = 200, colorR = 127, colorG = 255, colorB = 127, isEventVerifer = false)]
    public class InitStage : BaseLogicNode
    {        
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        public override bool SlotIn1
        {
            get { return true; }
        }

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
            return "Init Stage ve StageManageru";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // Called after the base finish on every run, with no arguments or checks, so the node
            // returns S1 whatever initStage does.
            MonoSingleton<StageManager>.Instance().initStage();
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            InitStage node = base.MakeCopyOfLogicNode(typeof(InitStage)) as InitStage;
            // Only the transition list is copied, and by reference, so the copy shares it with
            // this node.
            node.slotOut1 = this.slotOut1;
            return node;
        }
    }
}
