/*
 * Logic-graph node that animates a colour property on one material of a Renderer found by ObjectID
 * through the ComponentsManager singleton. NodeExecutionStart resolves the renderer, takes the
 * material at materialIndex from the shared or per-renderer array, and records the property's
 * current colour. NodeExecutionUpdate blends toward finalValue over the base NodeDuration using
 * the curve. NodeExecutionFinish can set finalValue outright.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "Renderer Set Color", CategoryName = Categories.Renderer, Height = 210f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
    public class MaterialSetColor : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "Renderer ID")]
        private ObjectID objectIDWithRenderer = default(ObjectID);

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Integer, FieldName = "R. Mat Slot")]
        private int materialIndex = 0;

        /// <summary>
        /// Shared materials are the asset-level objects used by every renderer that references
        /// them. Unity's renderer.materials instead gives this renderer its own instances, so only
        /// this renderer changes.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use Shared Material")]
        private bool useSharedMaterial = true;

        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod Curve")]
        private AnimationCurve phaseCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Color, FieldName = "Float Val")]
        private Color finalValue = Color.white;
        /// <summary>
        /// Recorded at each start from the chosen material and not serialized. The blend in Update
        /// starts from this value.
        /// </summary>
        private Color StartColorValue = Color.white;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "PropName")]
        private string propertyName = "_Color";

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "At end set final values", FieldWidth = 140u)]
        private bool atEndSetFinalValues = true;

        private float elapsedTime = 0f;
        private Material cachedMaterial = null;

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

        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);

            // The lookup has two steps: a material and start colour are taken only when both the
            // ID component and a Renderer on it exist.
            IdentifiableComponent IDComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.objectIDWithRenderer);
            if (IDComponent != null)
            {
                var renderer = IDComponent.GetComponent<Renderer>();
                if (renderer != null)
                {
                    if (this.useSharedMaterial)
                    {
                        // materialIndex must lie within the renderer's material array, otherwise
                        // the index access throws.
                        this.cachedMaterial = renderer.sharedMaterials[this.materialIndex];
                    }
                    else
                    {
                        this.cachedMaterial = renderer.materials[this.materialIndex];
                    }

                    this.StartColorValue = this.cachedMaterial.GetColor(this.propertyName);
                }
            }

            this.elapsedTime = 0f;
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {
            base.NodeExecutionUpdate(deltaTime);

            // Runs only once a material has been cached. A negative NodeDuration turns the blend
            // off.
            if (this.NodeDuration >= 0f && this.cachedMaterial != null)
            {
                this.elapsedTime += deltaTime;

                // Example: NodeDuration 4 and elapsedTime 1 give progress 0.25. The curve maps
                // that to the Lerp factor, so a linear curve sets a colour one quarter of the way
                // from the start value to finalValue.
                float curProgress = Mathf.Clamp01(this.elapsedTime / this.NodeDuration);

                this.cachedMaterial.SetColor(this.propertyName, Color.Lerp(this.StartColorValue, this.finalValue, this.phaseCurve.Evaluate(curProgress)));
            }
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // Setting finalValue here covers the case where the last update's blend factor was
            // below 1.
            if (this.cachedMaterial != null && this.atEndSetFinalValues)
            {
                this.cachedMaterial.SetColor(this.propertyName, this.finalValue);
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // Only editor-set fields are copied. The cached material and start colour are filled
            // in by the clone's own NodeExecutionStart.
            MaterialSetColor param = base.MakeCopyOfLogicNode(typeof(MaterialSetColor)) as MaterialSetColor;

            param.slotOut1 = this.slotOut1;
            param.objectIDWithRenderer = this.objectIDWithRenderer;
            param.materialIndex = this.materialIndex;
            param.useSharedMaterial = this.useSharedMaterial;
            param.finalValue = this.finalValue;
            param.phaseCurve = this.phaseCurve;
            param.propertyName = this.propertyName;
            param.atEndSetFinalValues = this.atEndSetFinalValues;

            return param;
        }
    }

}
