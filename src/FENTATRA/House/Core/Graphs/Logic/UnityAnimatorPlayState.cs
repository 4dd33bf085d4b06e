/*
 * Graph node that, when it starts, plays a named state on an object's Animator from the beginning.
 * It reports a duration taken from an optional animation clip, so the node's length matches that
 * clip. It continues through S1 when it finishes.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Unity Animator - Play State",
        CategoryName = Categories.Unity_Animator,
        Height =155,
        Width = 230,
        colorB = 171,
        colorG = 125,
        colorR = 228  )]
    public class UnityAnimatorPlayState : BaseLogicNode
    {          
        #region SERIALIZED FIELDS
        /// <summary>
        /// Used only to derive NodeDuration. The state that plays is chosen by stateName, not by
        /// this clip.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Object, Label = "Animation Clip")] private AnimationClip animClip;
        [SerializeField, GUILogicField( GUIType = GUIType.ObjectID, Label = "Animator Object ID")] private ObjectID unityAnimatorObjectID;
        [SerializeField, GUILogicField(GUIType = GUIType.String, FieldName = "State Name")] private string stateName = string.Empty;
        #endregion
        
        #region PUBLIC OVERRIDE METHODS
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

        /// <summary>
        /// Without a clip the duration is 0; with a 1.5 s clip it is 1.5 s.
        /// </summary>
        public override float NodeDuration => animClip == null ? 0 : animClip.length; 
        public override string GetHelpString()
        {
            return
                "Description: Spusti Animator State Play.\n\n" +
                "Params: AnimClip(Vlozenie zmeni duration)  Nazov state. \n\n" +
                "In: Iba I1\n\nOut: Vzdy O1\n\n" +
                "Duration: 0 ak neni vlozeny anim clip, inak AnimClip.length\n\n";
        }
        
        
        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(unityAnimatorObjectID);
            if (idComponent != null)
            {
                Animator unityAnimator = idComponent.GetComponent<Animator>();
                if (unityAnimator != null)
                {
                    // Plays on layer 0 from normalized time 0, so the state restarts from its
                    // first frame even if it is already playing.
                    unityAnimator.Play(stateName , 0, 0f);
                }
            }
            
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            // Nothing here stops the animation, so it keeps running after the node exits.
            base.NodeExecutionFinish();
            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy takes the clip, object ID and state name and shares the output transition
            // list.
            UnityAnimatorPlayState myCopy = base.MakeCopyOfLogicNode(typeof(UnityAnimatorPlayState)) as UnityAnimatorPlayState;
            myCopy.slotOut1 = slotOut1;
            myCopy.animClip = animClip;
            myCopy.unityAnimatorObjectID = unityAnimatorObjectID;
            myCopy.stateName = stateName;
            
            return myCopy;
        }
        #endregion
    }
}
