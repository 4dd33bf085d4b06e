/*
 * Graph logic node that starts one named audio item through the AudioManager singleton as music,
 * ambience or a sound effect, then always continues through slot S1. Before playing, it resolves
 * two optional object IDs through ComponentsManager. One gives the world position for the audio
 * source and the other gives the Transform it is parented to. An unset or unresolvable position
 * falls back to the zero vector, and an unset or unresolvable parent means no parent.
 * MakeCopyOfLogicNode carries all four settings and the transitions over to a clone made by the
 * base class.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Audio - Play", CategoryName = Categories.Audio, Height = 120, Width = 260, colorR = 95, colorG = 140, colorB = 255, isEventVerifer = false)]
    public class PlayAudio : BaseLogicNode
    {
        /// <summary>
        /// Selects which AudioManager play method is called. The field below starts at Sound.
        /// </summary>
        private enum AudioTypeEnum
        {
            Music,
            Ambient,
            Sound
        };

        #region Data

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum)]
        AudioTypeEnum audioType = AudioTypeEnum.Sound;

        /// <summary>
        /// The name is handed unchanged to the AudioManager without any check here, so an empty
        /// name is passed on as is.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.String)]
        string audioItemName = string.Empty;

        /// <summary>
        /// The world position of this object is read once, when the node executes.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "Position ID")]
        ObjectID positionID;

        /// <summary>
        /// The Transform of this object is passed to the AudioManager as the parent.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, Label = "Parent ID")]
        ObjectID parentID;

        #endregion

        #region Node I/O implementation

        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        public override bool SlotIn1 { get { return true; } }

        public override System.Collections.Generic.List<LogicTransition> SlotOut1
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
            return "Description: Spusti Audio.\n\nParams: Typ Audia. PositionID je Identifikator objektu kde sa ma spavnut audio source (NULL znamena GeneralMath.VECTOR3_ZERO), ParentID je Identifikator objektu ktory bude parentom spawnuteho audio sourcu(NULL znamena ziadny parenting).\n\nIn: Iba I1\n\nOut: Vzdy O1\n\nDuration: 0\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // These defaults apply whenever an ID is null or does not resolve. For example, a null
            // positionID with a resolvable parentID plays at the zero vector under that parent.
            Vector3 position = GeneralMath.VECTOR3_ZERO;
            Transform parent = null;

            // An unset field skips the lookup entirely, and a set but unregistered ID is caught by
            // the inner null check.
            if (positionID != null)
            {
                IdentifiableComponent positionIDComponent = ComponentsManager.Instance(false).TryGetIDComponent(positionID);
                if (positionIDComponent != null)
                {
                    position = positionIDComponent.transform.position;
                }
            }

            if (parentID != null)
            {
                IdentifiableComponent parentIDComponent = ComponentsManager.Instance(false).TryGetIDComponent(parentID);
                if (parentIDComponent != null)
                {
                    parent = parentIDComponent.transform;
                }
            }

            // Exactly one play method runs per execution, chosen by audioType, and every one
            // receives the same name, position and parent.
            switch (this.audioType)
            {
                case AudioTypeEnum.Music:
                    AudioManager.Instance(false).PlayAudioMusic(this.audioItemName, position, parent);
                    break;
                case AudioTypeEnum.Ambient:
                    AudioManager.Instance(false).PlayAudioAmbient(this.audioItemName, position, parent);
                    break;
                case AudioTypeEnum.Sound:
                    AudioManager.Instance(false).PlayAudioSound(this.audioItemName, position, parent);
                    break;
            }

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The transition list is shared by reference with the original, and the audio settings are
        /// assigned field by field.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            PlayAudio playAudio = base.MakeCopyOfLogicNode(typeof(PlayAudio)) as PlayAudio;

            playAudio.slotOut1 = this.slotOut1;

            playAudio.audioType = this.audioType;
            playAudio.audioItemName = this.audioItemName;
            playAudio.positionID = this.positionID;
            playAudio.parentID = this.parentID;

            return playAudio;
        }

        #endregion
    }
}
