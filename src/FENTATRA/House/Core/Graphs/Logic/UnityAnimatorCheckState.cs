/*
 * Graph node that branches on an object's Animator state. When it finishes, it routes control to
 * S1 if the current state on layer 0 matches the stored name. It routes to S2 otherwise, including
 * when the object or its Animator cannot be found.
 */
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Unity Animator - Check State",
        CategoryName = Categories.Unity_Animator,
        Height =120,
        Width = 230,
        colorB = 171,
        colorG = 125,
        colorR = 228 )]
    public class UnityAnimatorCheckState : BaseLogicNode
    {

        #region SERIALIZED FIELDS

        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID animatorObjID;
        /// <summary>
        /// Compared with AnimatorStateInfo.IsName, which matches either a plain state name or a
        /// layer-qualified path.
        /// </summary>
        [SerializeField, GUILogicField( GUIType = GUIType.String, Label = "Name")] private string checkName;
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        [SerializeField] private List<LogicTransition> slotOut2 = new List<LogicTransition>();
        #endregion
        #region PUBLIC OVERRIDE METHODS
        
        public override bool SlotIn1 => true;        
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }
        public override List<LogicTransition> SlotOut2 { get=>slotOut2; set=> slotOut2 = value;  }

        public override string GetHelpString() { return string.Empty; }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(animatorObjID);
            // S2 is the default, so every lookup failure and every mismatch ends on the second
            // output.
            NodeSlotEnum nextSlot = NodeSlotEnum.S2;
            if (idComponent != null)
            {
                Animator unityAnimator = idComponent.GetComponent<Animator>();
                
                // Only layer 0 and only its current state are checked. During a transition the
                // state being entered does not count as current yet, so the check can fail until
                // the transition ends.
                if (unityAnimator != null && unityAnimator.GetCurrentAnimatorStateInfo(0).IsName(checkName) == true)
                {
                    nextSlot = NodeSlotEnum.S1;
                }
            }

            return nextSlot;
        }
        #endregion

        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            // The copy shares both output transition lists with this node.
            UnityAnimatorCheckState myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorCheckState)) as UnityAnimatorCheckState;
            myCopy.slotOut1 = slotOut1;
            myCopy.slotOut2 = slotOut2;
            myCopy.animatorObjID = animatorObjID;
            myCopy.checkName = checkName;
            return myCopy;
        }
        #endregion
    }
}
