/*
 * This node switches skipping on or off through the SkippingManager singleton, passing along a
 * signal event name, and then continues on S1. Both values come from the node's fields, and
 * MakeCopyOfLogicNode copies both of them.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Debugging;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "SkippingEnable", CategoryName = Categories.Unity_Animator, Height = 100, Width = 230, colorR = 65, colorG = 75, colorB = 171)]
    public class SkippingEnable : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "SignalEvent")]
        private string signalEvent = string.Empty;

        [SerializeField]
        [GUILogicField(Label = "EnableSkipping", GUIType = GUIType.Boolean)]
        private bool enable;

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
            string returnString = "Description: Spusti Animator State Play." +
                                "\n\nParams: AnimClip(Vlozenie zmeni duration)  Nazov state. " +
                                "\n\nIn: Iba I1" +
                                "\n\nOut: Vzdy O1" +
                                "\n\nDuration: 0 ak neni vlozeny anim clip, inak AnimClip.length\n\n";
            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // This is the only effect of the node. It happens when the node finishes, and the node
            // continues on S1 whatever the manager does.
            MonoSingleton<SkippingManager>.Instance().setSkippingEnable(enable,signalEvent);

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SkippingEnable copy = base.MakeCopyOfLogicNode(typeof(SkippingEnable)) as SkippingEnable;

            copy.slotOut1 = this.slotOut1;
            // The string reference is copied, so the copy starts with the same signal event name
            // as the original.
            copy.enable = this.enable;
            copy.signalEvent = this.signalEvent;

            return copy;

        }
    }
}
