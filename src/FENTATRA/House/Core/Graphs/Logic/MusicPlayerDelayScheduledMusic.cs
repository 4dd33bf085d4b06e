/*
 * Passes a fixed delay to the AudioManager's MusicPlayer when the node finishes, so that music
 * already scheduled starts later by that amount. The node keeps no runtime state and always
 * continues through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(
    Name = "MusicPlayer Delay scheduled music",
    CategoryName = Categories.Audio,
    Height = 50f,
    Width = 260f,
    colorR = 95,
    colorG = 140,
    colorB = 255)]
    public class MusicPlayerDelayScheduledMusic : BaseLogicNode
    {
        /// <summary>
        /// Handed to DelayScheduledMusic unchanged, including negative values; this node does no
        /// clamping or sign handling.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "Delay")]
        private float delay = 0f;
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
            return "Oneskori naplanovanu hudbu o zadany cas. Zaporna hodnota delay ma opacny vplyv";
        }

        /// <summary>
        /// The delay is applied in a single call at finish, so the node takes no time of its own in
        /// the graph.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            MonoSingleton<AudioManager>.Instance().MusicPlayer.DelayScheduledMusic(delay);
            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The copy takes the delay value and shares the slotOut1 list instance.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(MusicPlayerDelayScheduledMusic)) as MusicPlayerDelayScheduledMusic;

            nodeCopy.delay = this.delay;
            nodeCopy.slotOut1 = this.slotOut1;

            return nodeCopy;
        }
    }
}
