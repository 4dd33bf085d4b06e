/*
 * This node sets or clears a set of bits in the current profile's data flags, then saves the
 * profile, and continues on S1. The flags to change and the bit value are chosen in the node's
 * fields. When the flags are NONE, the node touches neither the profile nor the save, and simply
 * passes through.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Profile;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "SetProfileFlag", CategoryName = Categories.Utilities, Height = 80, Width = 200, colorR = 123, colorG = 255, colorB = 255)]
    public class SetProfileFlag : BaseLogicNode
    {
        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(FieldName = "Flags", GUIType = GUIType.EnumMask)]
        private ProfileContainer.ProfileDataFlagsEnum flags = ProfileContainer.ProfileDataFlagsEnum.NONE;
        [SerializeField]
        [GUILogicField(FieldName = "Value", GUIType = GUIType.Boolean)]
        private bool value;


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

            // This guard skips both the write and the save, so a node left at NONE causes no
            // profile save at all.
            if (flags != ProfileContainer.ProfileDataFlagsEnum.NONE)
            {
                MonoSingleton<ProfileManager>.Instance().CurrentProfile.SetBitOnProfileDataFlag(flags,value);
                // The save runs right after the bit change, so the stored profile includes it. It
                // runs on every finish that gets past the guard, even when the bits already had
                // this value.
                MonoSingleton<ProfileManager>.Instance().saveProfile();
            }
            
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SetProfileFlag copy = base.MakeCopyOfLogicNode(typeof(SetProfileFlag)) as SetProfileFlag;

            copy.slotOut1 = this.slotOut1;
            copy.flags = this.flags;
            copy.value = this.value;

            return copy;

        }
    }
}
