/*
 * Reinitialises the selected persistence blocks when the node finishes, unless no block flag is
 * set. The work runs between deactivating and reactivating value-node change reception on
 * CheckPointManager. Block initialisation, the save and the optional diary step therefore all
 * happen while that reception is switched off. The node always leaves through S1.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Persistence;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "InitPersistence", CategoryName = Categories.Utilities, Height = 80, Width = 200, colorR = 123, colorG = 255, colorB = 255, isEventVerifer = false)]
    public class InitPersistence : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.EnumMask, FieldName = "PersistenceBlocks")]
        private PersistenceBlock.GamePersistentBlock flags;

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
            return string.Empty;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // With no block selected, the whole sequence is skipped, including the deactivate and
            // reactivate calls.
            if(this.flags != 0)
            {
                MonoSingleton<CheckPointManager>.Instance().deactivateReceiveValueNodeChanges();
                // initBlocks runs before saveAllNeccesaryForSwitch, so the save sees the freshly
                // initialised blocks.
                MonoSingleton<PersistenceManager>.Instance().initBlocks(this.flags);
                MonoSingleton<PersistenceManager>.Instance().saveAllNeccesaryForSwitch(false);
                // Tests a single bit. A mask of DiaryTemp combined with another block, ANDed with
                // DiaryTemp, gives DiaryTemp and runs the diary step. A mask without that bit
                // gives 0 and skips it.
                if ((this.flags & PersistenceBlock.GamePersistentBlock.DiaryTemp)
                == PersistenceBlock.GamePersistentBlock.DiaryTemp)
                {
                    MonoSingleton<DiaryManager>.Instance().initOnlyDiaryTempBlock();
                }
                MonoSingleton<CheckPointManager>.Instance().activateReceiveValueNodeChanges();
            }
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            InitPersistence node = base.MakeCopyOfLogicNode(typeof(InitPersistence)) as InitPersistence;
            node.slotOut1 = this.slotOut1;
            node.flags = this.flags;
            return node;
        }
    }
}
