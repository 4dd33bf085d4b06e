/*
 * Graph node that blends one layer weight of an object's Animator across the node's duration.
 * NodeExecutionStart finds the Animator and resets the timer. NodeExecutionUpdate turns elapsed
 * time into 0–1 progress and writes the curve's value at that point as the layer weight.
 * NodeExecutionFinish writes the curve's value at 1, so the weight ends exactly on the curve's
 * end. The Animator reference and the timer are shared across these calls, so Start has to run
 * before Update and Finish.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Unity Animator - Layer Weight",
        CategoryName = Categories.Unity_Animator,
        Height =230,
        Width = 230,
        colorB = 171,
        colorG = 125,
        colorR = 228  )]
    public class UnityAnimatorLayerWeight : BaseLogicNode
    {
        #region SERIALIZED FIELDS

        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID objectToChange;
        [SerializeField, GUILogicField( GUIType = GUIType.Integer, FieldName = "Layer Index")] private int layerIndex;

        /// <summary>
        /// Maps progress from 0 to 1 onto the layer weight. The default rises linearly from weight
        /// 0 to weight 1.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName ="Mod Curve")]
        private AnimationCurve modCurve = AnimationCurve.Linear(0, 0, 1, 1);


        #endregion

        #region PRIVATE VARIABLES

        /// <summary>
        /// Runtime state kept between Start, Update and Finish; it is not serialized and not
        /// copied.
        /// </summary>
        private float elapsedTime = 0;
        private Animator changingObject = null;
        #endregion

        #region PUBLIC OVERRIDE METHODS
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();    
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

        public override string GetHelpString()
        {
            return
                "Description: Over time nastavujem layer weight.\n\n" +
                "Params: Index + Krivka - nastavujem hodnoty len 0-1\n\n" +
                "In: Iba I1\n\nOut: Vzdy O1\n\n" +
                "Duration:\n\n";
        }
        
        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(objectToChange);
            if (idComponent != null)
            {
                // Stored for Update and Finish. If the object has no Animator this is null, and
                // both of those methods skip their work.
                changingObject = idComponent.GetComponent<Animator>();
                elapsedTime = 0;
            }
        }
        public override void NodeExecutionUpdate(float deltaTime)
        {
            base.NodeExecutionUpdate(deltaTime);
            if (changingObject != null)
            {
                elapsedTime += deltaTime;
                // Progress is elapsed time divided by NodeDuration, clamped to 0–1. With a 2 s
                // duration, 0.5 s elapsed gives 0.25, and anything past 2 s stays at 1.
                var value = Mathf.Clamp01(elapsedTime / NodeDuration);
                changingObject.SetLayerWeight(layerIndex, modCurve.Evaluate(value));       
            }
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            if (changingObject != null)
            {
                // Evaluating at 1 sets the final weight even when the last update stopped short of
                // the full duration.
                changingObject.SetLayerWeight(layerIndex, modCurve.Evaluate(1));       
            }
            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS
        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy shares this node's AnimationCurve instance and output list, so editing the
            // curve through one node changes it for both.
            UnityAnimatorLayerWeight myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorLayerWeight)) as UnityAnimatorLayerWeight;
            myCopy.slotOut1 = slotOut1;
            myCopy.objectToChange = objectToChange;
            myCopy.layerIndex = layerIndex;
            myCopy.modCurve = modCurve;

            return myCopy;
        }
        #endregion
    }
}
