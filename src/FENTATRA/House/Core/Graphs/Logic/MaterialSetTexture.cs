/*
 * Logic-graph node that, on finishing, assigns a texture to a named property of one material on a
 * Renderer located by ObjectID, then leaves through slot S1. useSharedMaterial chooses between
 * editing the shared material object and Unity's per-renderer instances. The assignment happens
 * once, in NodeExecutionFinish.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "Renderer Set Texture", CategoryName = Categories.Renderer, Height = 210f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
    public class MaterialSetTexture : BaseLogicNode
    {
        [SerializeField]
        private ObjectID objectIDWithRenderer = default(ObjectID);

        [SerializeField]
        private int materialIndex = 0;

        [SerializeField]
        private Texture usedTexture = null;

        [SerializeField]
        private Material directMaterial = null;

        [SerializeField]
        private bool useSharedMaterial = true;

        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// The default is the property name Unity uses for its standard main texture slot.
        /// </summary>
        [SerializeField]
        private string propertyName = "_MainTex";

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

            // No component or Renderer for the ID means no texture change, but the node still
            // returns S1.
            IdentifiableComponent IDComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.objectIDWithRenderer);
            if (IDComponent != null)
            {
                var renderer = IDComponent.GetComponent<Renderer>();
                if (renderer != null)
                {
                    if (this.useSharedMaterial)
                    {
                        // Setting the texture on the shared material affects every renderer using
                        // that material. materialIndex must be within the array, or the access
                        // throws.
                        renderer.sharedMaterials[this.materialIndex].SetTexture(this.propertyName, this.usedTexture);
                    }
                    else
                    {
                        // The materials getter gives this renderer its own instances, so only this
                        // renderer shows the new texture.
                        renderer.materials[this.materialIndex].SetTexture(this.propertyName, this.usedTexture);
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // The clone receives every serialized setting and shares the texture, material and
            // transition list references.
            MaterialSetTexture param = base.MakeCopyOfLogicNode(typeof(MaterialSetTexture)) as MaterialSetTexture;

            param.slotOut1 = this.slotOut1;
            param.objectIDWithRenderer = this.objectIDWithRenderer;
            param.materialIndex = this.materialIndex;
            param.useSharedMaterial = this.useSharedMaterial;
            param.usedTexture = this.usedTexture;
            param.propertyName = this.propertyName;
            param.directMaterial = this.directMaterial;

            return param;
        }
    }

}
