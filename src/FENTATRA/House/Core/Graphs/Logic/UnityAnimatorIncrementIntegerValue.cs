/*
 * Graph node that, on finishing, adds one to an integer parameter of an object's Animator. It
 * reads the current value by name, increments it and writes it back, then continues through S1. A
 * missing object or Animator leaves the parameter untouched.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{ 
    [LogicNode(Name = "Unity Animator - IntegereIncrement",
        CategoryName = Categories.Unity_Animator,
        Height =120,
        Width = 250,
        colorB = 171,
        colorG = 125,
        colorR = 228  )]
    public class UnityAnimatorIncrementIntegerValue : BaseLogicNode
    {          
        #region SERIALIZED FIELDS
        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID unityAnimatorObjectID;

        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        /// <summary>
        /// Name of the integer parameter; the same string is used for both the read and the write.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.String, FieldName = "Name")] private string boolParamName = string.Empty;
        #endregion
        
        #region PUBLIC OVERRIDE METHODS
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

        /// <summary>
        /// Returns fixed help text, the same text the bool-parameter node returns.
        /// </summary>
        public override string GetHelpString()
        {
            return
                "Description: Nastavi bool parameter na Unity Animatore.\n\n" +
                "Params: Nazov parametru, Hodnota Parametru.\n\n" +
                "In: Iba I1\n\nOut: Vzdy O1\n\n" +
                "Duration: 0\n\n";
        }
        
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(unityAnimatorObjectID);
            if (idComponent != null)
            {
                Animator unityAnimator = idComponent.GetComponent<Animator>();
                if (unityAnimator != null)
                {
                    // Read, add, write: a parameter at 3 becomes 4, and each run adds exactly one.
                    // At int.MaxValue the unchecked increment wraps to int.MinValue.
                    int val = unityAnimator.GetInteger(boolParamName);
                    val++;
                    unityAnimator.SetInteger(boolParamName, val);  
                }
            }

            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy takes the object ID and parameter name and shares the output transition
            // list.
            UnityAnimatorIncrementIntegerValue myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorIncrementIntegerValue)) as UnityAnimatorIncrementIntegerValue;
            myCopy.slotOut1 = slotOut1;
            myCopy.unityAnimatorObjectID = unityAnimatorObjectID;
            myCopy.boolParamName = boolParamName;
            return myCopy;
        }
        #endregion
    }
}
