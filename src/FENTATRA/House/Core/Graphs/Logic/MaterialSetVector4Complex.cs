/*
 * Animates one Vector4 shader property on a material of a renderer, found by object ID, component
 * by component over the node's duration. NodeExecutionStart finds the renderer through
 * ComponentsManager, caches the material at the chosen slot and reads the property's current value
 * as the start vector. NodeExecutionUpdate adds up time, turns it into 0..1 progress, shapes that
 * per component with its curve and lerps from start to final. NodeExecutionFinish can write the
 * exact final values and always leaves through S1. Components whose Use flag is off keep their
 * start value throughout.
 */
using FENTATRA.House.Attributes;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using System.Collections.Generic;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(
   Name = "Renderer Set Float4 Complex",
   CategoryName = Categories.Renderer,
   Height = 400f,
   Width = 250f,
   colorR = 67,
   colorG = 191,
   colorB = 154)]
    public class MaterialSetVector4Complex : BaseLogicNode
    {

        /// <summary>
        /// Resolved in NodeExecutionStart; the object must carry a Renderer, or no material is
        /// cached and nothing is animated.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "Renderer ID")]
        ObjectID objectIDWithRenderer;


        /// <summary>
        /// Used directly as an index into the renderer's material array, so it must be a valid slot
        /// for that renderer.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Integer, FieldName = "R. Mat Slot")]
        int materialIndex = 0;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
        /// <summary>
        /// True reads sharedMaterials, so writes reach every renderer using that material asset;
        /// false reads Renderer.materials, which Unity hands out as per-renderer instances.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use Shared Material")]
        bool useSharedMaterial = true;

        /// <summary>
        /// Target for X, reached when the X curve evaluates to 1; the Y, Z and W targets work the
        /// same way.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "X")]
        float finValX;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "Y")]
        float finValY;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "Z")]
        float finValZ;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Float, FieldName = "W")]
        float finValW;
        /// <summary>
        /// Maps progress t in 0..1 to the lerp factor; the default line gives a straight ramp, and
        /// because Mathf.Lerp clamps its factor, curve values above 1 or below 0 stop at the final
        /// or start value.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod C. X")]
        AnimationCurve phaseCurveX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod C. Y")]
        AnimationCurve phaseCurveY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod C. Z")]
        AnimationCurve phaseCurveZ = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Curve, FieldName = "Mod C. W")]
        AnimationCurve phaseCurveW = AnimationCurve.Linear(0f, 0f, 1f, 1f);



        /// <summary>
        /// When false, X is written back as its start value on every update and at finish, so the
        /// vector's other components can change while X stays put.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use X")]
        bool useX = true;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use Y")]
        bool useY = true;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use Z")]
        bool useZ = true;
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use W")]
        bool useW = true;
        /// <summary>
        /// Shader property name read once at start and written on every update and at finish.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "PropName")]
        string propertyName = "_Vec4";
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140, FieldName = "At end set final values")]
        bool atEndSetFinalValues = true;

        /// <summary>
        /// Property value captured at start; these are the lerp origins and the values kept for
        /// switched-off components.
        /// </summary>
        float StartFloatValueX;
        float StartFloatValueY;
        float StartFloatValueZ;
        float StartFloatValueW;

        /// <summary>
        /// Reset on each start, so running the node again restarts the animation from progress 0.
        /// </summary>
        float elapsedTime = 0f;
        /// <summary>
        /// Stays null when the object or renderer is not found, which turns both update and finish
        /// into no-ops.
        /// </summary>
        Material cachedMaterial;

        public override bool SlotIn1 => true;


        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }

        public override string GetHelpString()
        {
            return string.Empty;
        }

        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);

            var currentComp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(objectIDWithRenderer);
            if (currentComp != null)
            {
                var renderer = currentComp.GetComponent<Renderer>();
                if (renderer != null)
                {
                    if (useSharedMaterial)
                        cachedMaterial = renderer.sharedMaterials[materialIndex];
                    else
                        cachedMaterial = renderer.materials[materialIndex];


                    // Overwrites the start values on every run, so a rerun animates from whatever
                    // value the property holds now.
                    var v = cachedMaterial.GetVector(propertyName);

                    StartFloatValueX = v.x;
                    StartFloatValueY = v.y;
                    StartFloatValueZ = v.z;
                    StartFloatValueW = v.w;
                }
            }

            elapsedTime = 0f;
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {
            base.NodeExecutionUpdate(deltaTime);

            // A negative NodeDuration skips interpolation entirely.
            if (NodeDuration >= 0f && cachedMaterial != null)
            {
                elapsedTime += deltaTime;
                // Example: NodeDuration 2 and elapsed 0.5 give t = 0.25; with the linear curve,
                // start 0 and final 8, X becomes 2. Once elapsed passes 2, t stays at 1.
                float t = Mathf.Clamp01(elapsedTime / NodeDuration);

                // Start with original start values
                float x = StartFloatValueX;
                float y = StartFloatValueY;
                float z = StartFloatValueZ;
                float w = StartFloatValueW;

                if (useX)
                    x = Mathf.Lerp(StartFloatValueX, finValX, phaseCurveX.Evaluate(t));

                if (useY)
                    y = Mathf.Lerp(StartFloatValueY, finValY, phaseCurveY.Evaluate(t));

                if (useZ)
                    z = Mathf.Lerp(StartFloatValueZ, finValZ, phaseCurveZ.Evaluate(t));

                if (useW)
                    w = Mathf.Lerp(StartFloatValueW, finValW, phaseCurveW.Evaluate(t));

                cachedMaterial.SetVector(propertyName, new Vector4(x, y, z, w));
            }
        }

        /// <summary>
        /// Without this write, the last update's value stands, which may fall short of the target
        /// when the final frame ends before t reaches 1.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            if (cachedMaterial != null && atEndSetFinalValues)
            {
                // Start with original start values
                float x = StartFloatValueX;
                float y = StartFloatValueY;
                float z = StartFloatValueZ;
                float w = StartFloatValueW;

                if (useX)
                    x = finValX;

                if (useY)
                    y = finValY;

                if (useZ)
                    z = finValZ;

                if (useW)
                    w = finValW;

                cachedMaterial.SetVector(propertyName, new Vector4(x, y, z, w));
            }
            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// Start values, elapsed time and the cached material are not copied; the curves and the
        /// slotOut1 list are assigned by reference, so both nodes share the same instances.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(MaterialSetVector4Complex)) as MaterialSetVector4Complex;

            nodeCopy.slotOut1 = this.slotOut1;
            nodeCopy.objectIDWithRenderer = this.objectIDWithRenderer;
            nodeCopy.materialIndex = this.materialIndex;
            nodeCopy.useSharedMaterial = this.useSharedMaterial;
            nodeCopy.finValX = this.finValX;
            nodeCopy.finValY = this.finValY;
            nodeCopy.finValZ = this.finValZ;
            nodeCopy.finValW = this.finValW;
            nodeCopy.phaseCurveX = this.phaseCurveX;
            nodeCopy.phaseCurveY = this.phaseCurveY;
            nodeCopy.phaseCurveZ = this.phaseCurveZ;
            nodeCopy.phaseCurveW = this.phaseCurveW;
            nodeCopy.useX = this.useX;
            nodeCopy.useY = this.useY;
            nodeCopy.useZ = this.useZ;
            nodeCopy.useW = this.useW;
            nodeCopy.propertyName = this.propertyName;
            nodeCopy.atEndSetFinalValues = this.atEndSetFinalValues;

            return nodeCopy;
        }



    }
}
