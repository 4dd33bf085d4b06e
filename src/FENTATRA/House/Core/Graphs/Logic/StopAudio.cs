/*
 * This node stops audio of one chosen kind through the AudioManager singleton when it finishes,
 * and then continues on S1. Music and ambient audio are stopped as a whole. Sound is stopped by
 * item name, so audioItemName matters only for the Sound type. MakeCopyOfLogicNode copies the type
 * and the item name.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Audio - Stop", CategoryName = Categories.Audio, Height = 80, Width = 260, colorR = 95, colorG = 140, colorB = 255)]
    public class StopAudio : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        AudioTypeEnum audioType = AudioTypeEnum.Sound;
        [SerializeField]
        string audioItemName = string.Empty;

        /// <summary>
        /// Unity serializes enum fields by their underlying value (Music 0, Ambient 1, Sound 2).
        /// Reordering or inserting members would change which type already saved nodes stop.
        /// </summary>
        private enum AudioTypeEnum
        {
            Music,
            Ambient,
            Sound
        }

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
            string returnString = "Description: Vypne Audio specifickeho typu." +
                                "\n\nParams: Typ audio ktory vypnut. Pri Audio Sound treba specifikovat presne ktory audio item treba vypnut." +
                                "\n\nIn: Iba I1" +
                                "\n\nOut: Vzdy O1" +
                                "\n\nDuration: 0\n\n";
            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            AudioManager audioManager = MonoSingleton<AudioManager>.Instance();


            // Exactly one AudioManager call runs for each valid type. A stored value outside the
            // three members matches no case, so nothing is stopped, and the node still returns S1.
            switch (audioType)
            {
                case AudioTypeEnum.Music:
                    audioManager.StopAudioMusic();
                    break;
                case AudioTypeEnum.Ambient:
                    audioManager.StopAmbientAudio();
                    break;
                case AudioTypeEnum.Sound:
                    // The name is passed on unchecked. What happens with an empty or unknown name
                    // is decided by AudioManager.StopAudioSound.
                    audioManager.StopAudioSound(audioItemName);
                    break;
            }

            
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            StopAudio copy = base.MakeCopyOfLogicNode(typeof(StopAudio)) as StopAudio;

            // List<T> is a reference type, so the copy and the original share one transition list.
            copy.slotOut1 = this.slotOut1;
            copy.audioType = this.audioType;
            copy.audioItemName = this.audioItemName;

            return copy;

        }
    }
}
