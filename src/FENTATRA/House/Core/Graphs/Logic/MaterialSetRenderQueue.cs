/*
 * Logic-graph node that, when it finishes, sets the renderQueue of one material on a Renderer
 * found by ObjectID and then continues through slot S1. useSharedMaterial decides whether the
 * shared array or Unity's per-renderer instances supply the material. The change is applied once,
 * with no per-frame update.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "Renderer Set RenderQueue", CategoryName = Categories.Renderer, Height = 210f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
    public class MaterialSetRenderQueue : BaseLogicNode
    {
        [SerializeField]
        private ObjectID objectIDWithRenderer = default(ObjectID);

        [SerializeField]
        private int materialIndex = 0;

        [SerializeField]
        private bool useSharedMaterial = true;

        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// 2000 is Unity's Geometry queue value. Materials with a higher queue are drawn later.
        /// </summary>
        [SerializeField]
        private int renderQueue = 2000;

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

            // If the ID resolves to no component, or the component has no Renderer, nothing
            // changes and the node still returns S1.
            IdentifiableComponent IDComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.objectIDWithRenderer);
            if (IDComponent != null)
            {
                var renderer = IDComponent.GetComponent<Renderer>();
                if (renderer != null)
                {
                    if (this.useSharedMaterial)
                    {
                        // On the shared material this reorders every renderer using it.
                        // materialIndex must be within the array, or the access throws.
                        renderer.sharedMaterials[this.materialIndex].renderQueue = this.renderQueue;
                    }
                    else
                    {
                        // Unity's materials getter gives this renderer its own instances, so only
                        // this renderer is reordered.
                        renderer.materials[this.materialIndex].renderQueue = this.renderQueue;
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // All serialized settings are copied, and slotOut1 is shared with the clone by
            // reference.
            MaterialSetRenderQueue param = base.MakeCopyOfLogicNode(typeof(MaterialSetRenderQueue)) as MaterialSetRenderQueue;

            param.slotOut1 = this.slotOut1;
            param.objectIDWithRenderer = this.objectIDWithRenderer;
            param.materialIndex = this.materialIndex;
            param.useSharedMaterial = this.useSharedMaterial;
            param.renderQueue = this.renderQueue;

            return param;
        }
    }

}
