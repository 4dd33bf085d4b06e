/*
 * Logic-graph node that tweens a float shader property on one material of a Renderer located by
 * ObjectID through the ComponentsManager singleton. Start picks the material at materialIndex,
 * either the shared asset or a per-renderer instance, and reads the property's current value. Each
 * update lerps from that value to finalValue by the curve evaluated at the elapsed fraction of the
 * base NodeDuration. Finish can write finalValue directly and leaves through slot S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "Renderer Set Float", CategoryName = Categories.Renderer, Height = 210f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
    public class MaterialSetFloat : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "Renderer ID")]
        private ObjectID objectIDWithRenderer = default(ObjectID);

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Integer, FieldName = "R. Mat Slot")]
        private int materialIndex = 0;

        /// <summary>
        /// When true, the material object shared by every renderer using it is edited. When false,
        /// Unity's materials getter gives this renderer its own instances and leaves the others
        /// untouched.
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
        [GUILogicField(GUIType = GUIType.Float, FieldName = "Float Val")]
        private float finalValue = 0f;
        /// <summary>
        /// Start of the tween, read from the material at each start rather than stored with the
        /// graph.
        /// </summary>
        private float StartFloatValue = 0f;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "PropName")]
        private string propertyName = "_Float";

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

            // Both the ID component and a Renderer on it must exist before a material is chosen
            // and its value read.
            IdentifiableComponent IDComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.objectIDWithRenderer);
            if (IDComponent != null)
            {
                var renderer = IDComponent.GetComponent<Renderer>();
                if (renderer != null)
                {
                    if (this.useSharedMaterial)
                    {
                        // An index outside the renderer's material array throws here.
                        this.cachedMaterial = renderer.sharedMaterials[this.materialIndex];
                    }
                    else
                    {
                        this.cachedMaterial = renderer.materials[this.materialIndex];
                    }

                    this.StartFloatValue = this.cachedMaterial.GetFloat(this.propertyName);
                }
            }

            this.elapsedTime = 0f;
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {
            base.NodeExecutionUpdate(deltaTime);

            // Skipped when no material is cached or NodeDuration is negative.
            if (this.NodeDuration >= 0f && this.cachedMaterial != null)
            {
                this.elapsedTime += deltaTime;

                // Example: StartFloatValue 0, finalValue 10, NodeDuration 2 and elapsedTime 0.5
                // give progress 0.25. With the default linear curve, the property is set to 2.5.
                // Once elapsedTime reaches 2, progress clamps at 1.
                float curProgress = Mathf.Clamp01(this.elapsedTime / this.NodeDuration);

                this.cachedMaterial.SetFloat(this.propertyName, Mathf.Lerp(this.StartFloatValue, this.finalValue, this.phaseCurve.Evaluate(curProgress)));
            }
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // Writes finalValue only when the option is on; otherwise the value set by the last
            // update stays.
            if (this.cachedMaterial != null && this.atEndSetFinalValues)
            {
                this.cachedMaterial.SetFloat(this.propertyName, this.finalValue);
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // The clone shares the curve and the transition list by reference. cachedMaterial and
            // StartFloatValue are set again when the clone starts.
            MaterialSetFloat param = base.MakeCopyOfLogicNode(typeof(MaterialSetFloat)) as MaterialSetFloat;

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
