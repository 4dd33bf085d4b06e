/*
 * Logic-graph node that, when its execution finishes, asks the SceneLoaderManager singleton to
 * load one scene additively and unload another. It passes along a next-scene name and an
 * audio-stop flag, then continues through its single output slot. It has no per-frame work: all
 * behaviour sits in NodeExecutionFinish, and MakeCopyOfLogicNode carries the editor-set strings
 * and flag over to clones.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "LoadLevelByAdditiveSystem", CategoryName = Categories.Utilities, Height = 100f, Width = 200f, colorR = 125, colorG = 125, colorB = 255, isEventVerifer = false)]
    public class LoadLevelByAdditiveSystem : BaseLogicNode
    {
        /// <summary>
        /// Outgoing transitions of slot S1. Copies share this same list instance, because
        /// MakeCopyOfLogicNode assigns the reference rather than building a new list.
        /// </summary>
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "LoadScene")]
        private string loadedScene = string.Empty;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "UnloadScene")]
        private string unloadedScene = string.Empty;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "NextScene")]
        private string nextScene = string.Empty;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "StopAudios")]
        private bool stopAudios = true;

        public override bool SlotIn1
        {
            get
            {
                return true;
            }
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

            // All four settings go to the manager unchanged. Empty strings, which are the
            // defaults, are passed through without any check here.
            MonoSingleton<SceneLoaderManager>.Instance().LoadSceneAdditiveWithUnload(this.loadedScene, this.unloadedScene, this.nextScene, this.stopAudios);

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // The base copy is created for this exact type, so the as-cast yields a
            // LoadLevelByAdditiveSystem before its fields are filled in.
            LoadLevelByAdditiveSystem param = base.MakeCopyOfLogicNode(typeof(LoadLevelByAdditiveSystem)) as LoadLevelByAdditiveSystem;

            param.slotOut1 = this.slotOut1;
            param.loadedScene = this.loadedScene;
            param.unloadedScene = this.unloadedScene;
            param.nextScene = this.nextScene;
            param.stopAudios = this.stopAudios;

            return param;
        }
    }

}
