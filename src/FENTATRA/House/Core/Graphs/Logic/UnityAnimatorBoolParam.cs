/*
 * Graph node that, on finishing, looks up an object by ID, takes its Animator, and either sets a
 * bool parameter or sets or resets a trigger of the given name. Two flags choose the call. With
 * isTrigger off, SetBool receives boolParamValue. With isTrigger on, resetTrigger chooses
 * ResetTrigger over SetTrigger. A missing object or Animator makes the node do nothing, and it
 * always leaves through S1.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{ 
    [LogicNode(Name = "Unity Animator - BoolParam",
        CategoryName = Categories.Unity_Animator,
        Height =120,
        Width = 250,
        colorB = 171,
        colorG = 125,
        colorR = 228  )]
    public class UnityAnimatorBoolParam : BaseLogicNode
    {          
        #region SERIALIZED FIELDS
        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID unityAnimatorObjectID;
        /// <summary>
        /// The next two fields refer to this ID through their dependency settings. In the code,
        /// Value is read only when this flag is false and ResetTrigger only when it is true.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Is Trigger", ID= 1)] private bool isTrigger = false;
        [SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Value", DepedencyANDNeg = 1)] private bool boolParamValue = false;
        [SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "ResetTrigger", DepedencyAND = 1)] private bool resetTrigger = false;

        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        /// <summary>
        /// The single name passed to SetBool, SetTrigger or ResetTrigger, whichever is called.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.String, FieldName = "Name")] private string boolParamName = string.Empty;
        #endregion
        
        #region PUBLIC OVERRIDE METHODS
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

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
                    // Trigger mode is tested first, so boolParamValue is ignored whenever
                    // isTrigger is set.
                    if (isTrigger)
                    {
                        if (resetTrigger)
                        {
                            // ResetTrigger clears a trigger that was set but not yet consumed by a
                            // transition.
                            unityAnimator.ResetTrigger(boolParamName);
                       
                        }
                        else
                        {
                            unityAnimator.SetTrigger(boolParamName);
                        }
                       
                    }
                    else
                    {
                        unityAnimator.SetBool(boolParamName, boolParamValue);
                        
                    }
                
                }
            }

            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy takes all flags and the name, and shares the output transition list.
            UnityAnimatorBoolParam myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorBoolParam)) as UnityAnimatorBoolParam;
            myCopy.slotOut1 = slotOut1;
            myCopy.unityAnimatorObjectID = unityAnimatorObjectID;
            myCopy.isTrigger = isTrigger;
            myCopy.boolParamName = boolParamName;
            myCopy.boolParamValue = boolParamValue;
            myCopy.resetTrigger = resetTrigger;
            return myCopy;
        }
        #endregion
    }
}
