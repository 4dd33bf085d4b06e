/*
 * Logic-graph node that animates a colour property on a Material referenced directly, not through
 * a renderer. NodeExecutionStart reads the property's current colour as the start value. Each
 * NodeExecutionUpdate blends from that colour toward finalValue by the curve-shaped share of the
 * base NodeDuration elapsed. NodeExecutionFinish can then snap the property to finalValue.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{

    [LogicNode(Name = "MaterialNotRendSetColor", CategoryName = Categories.Renderer, Height = 210f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
    public class MaterialNotRendSetColor : BaseLogicNode
    {
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Object, FieldName = "Material")]
        private Material mat = null;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Color, FieldName = "Color Val")]
        private Color finalValue = Color.white;
        /// <summary>
        /// Not serialized. It is captured from the material at each start, so the blend begins from
        /// whatever colour the property held at that moment.
        /// </summary>
        private Color startColorValue = Color.white;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod Curve")]
        private AnimationCurve phaseCurve = AnimationCurve.Linear(0, 0, 1, 1);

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
           
            // Update and Finish test this cached reference and change no material while it is
            // null.
            this.cachedMaterial = this.mat;
            if (this.cachedMaterial != null)
            {
                // Because mat is the material object itself, this change and those in Update reach
                // every renderer that uses it.
                this.startColorValue = this.cachedMaterial.GetColor(this.propertyName);
            }

            this.elapsedTime = 0f;
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {
            base.NodeExecutionUpdate(deltaTime);

            // A negative NodeDuration disables the blend, and a null material means nothing is
            // changed.
            if (this.NodeDuration >= 0f && this.cachedMaterial != null)
            {
                this.elapsedTime += deltaTime;

                // Example: NodeDuration 2 and elapsedTime 0.5 give progress 0.25. With the default
                // linear curve, a change from white to black is set to 75% white.
                float curProgress = Mathf.Clamp01(this.elapsedTime / this.NodeDuration);

                this.cachedMaterial.SetColor(this.propertyName, Color.Lerp(this.startColorValue, this.finalValue, this.phaseCurve.Evaluate(curProgress)));
            }
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // With atEndSetFinalValues off, the property keeps what the last update set. That
            // equals finalValue only if the last blend factor was 1.
            if (this.cachedMaterial != null && this.atEndSetFinalValues)
            {
                this.cachedMaterial.SetColor(this.propertyName, this.finalValue);
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // startColorValue is not copied, since it is recaptured at start. The clone shares the
            // Material, the curve and the transition list by reference.
            MaterialNotRendSetColor param = base.MakeCopyOfLogicNode(typeof(MaterialNotRendSetColor)) as MaterialNotRendSetColor;

            param.slotOut1 = this.slotOut1;
            param.mat = this.mat;
            param.finalValue = this.finalValue;
            param.phaseCurve = this.phaseCurve;
            param.propertyName = this.propertyName;
            param.atEndSetFinalValues = this.atEndSetFinalValues;

            return param;
        }
    }

}
