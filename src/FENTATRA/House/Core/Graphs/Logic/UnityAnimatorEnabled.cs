/*
 * Graph node that, on finishing, looks up an object by ID and sets its Animator's enabled flag to
 * a stored value, then continues through S1. A missing object or Animator leaves everything
 * unchanged.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{ 
    [LogicNode(Name = "Unity Animator - Enabled",
        CategoryName = Categories.Unity_Animator,
        Height =110,
        Width = 230,
        colorB = 171,
        colorG = 125,
        colorR = 228  )]
    public class UnityAnimatorEnabled : BaseLogicNode
    {          
        #region SERIALIZED FIELDS
        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID unityAnimatorObjectID;
        /// <summary>
        /// Written directly to Animator.enabled. With false, the Animator stops updating until
        /// something enables it again.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "IsEnabled")] private bool isEnabled = false;

        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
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
                    // Assigning the same value again is harmless, so repeated runs with one
                    // setting have no further effect.
                    unityAnimator.enabled = isEnabled;
                }
            }

            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy takes the object ID and flag and shares the output transition list.
            UnityAnimatorEnabled myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorEnabled)) as UnityAnimatorEnabled;
            myCopy.slotOut1 = slotOut1;
            myCopy.unityAnimatorObjectID = unityAnimatorObjectID;
            myCopy.isEnabled = isEnabled;
            return myCopy;
        }
        #endregion
    }
}
