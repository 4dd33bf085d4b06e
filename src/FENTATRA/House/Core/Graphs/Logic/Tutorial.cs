/*
 * Graph node that, on finishing, tells the tutorial manager either to show the text for a
 * localisation key or to hide the current text, depending on a stored operation. It always
 * continues through slot S1.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Tutorial",
        CategoryName = Categories.Core,
        Height = 75,
        Width = 250,
        colorB = 127,
        colorG = 255,
        colorR = 125)]
    public class Tutorial : BaseLogicNode
    {

        /// <summary>
        /// Unity stores this enum as its integer value, with Show as 0 and Hide as 1. Reordering
        /// the members would change the meaning of saved nodes.
        /// </summary>
        private enum TutorialOperationEnum
        {
            Show,
            Hide
        }
        #region SERIALIZED FIELDS
        [SerializeField] private TutorialOperationEnum operation;
        /// <summary>
        /// Read only by the Show operation; Hide ignores it.
        /// </summary>
        [SerializeField] private LocalisationKey tutorialItem;
        
        #endregion

        #region PUBLIC OVERRIDE METHODS
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();    
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

        public override string GetHelpString() {return string.Empty;}

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            // Only the two enum values are handled. Any other stored value falls through without a
            // manager call.
            switch (operation)
            {
                case TutorialOperationEnum.Show:
                    MonoSingleton<TutorialManager>.Instance().showText(tutorialItem);
                    break;
                case TutorialOperationEnum.Hide:
                    MonoSingleton<TutorialManager>.Instance().hideText();
                    break;
            }
            
            return NodeSlotEnum.S1;
        }
        #endregion
        
        #region INHERITED METHODS
        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy takes the same operation and key and shares the output transition list.
            Tutorial myCopy = base.MakeCopyOfLogicNode(typeof(Tutorial)) as Tutorial;
            myCopy.slotOut1 = slotOut1;
            myCopy.operation = operation;
            myCopy.tutorialItem = tutorialItem;
            
            
            
            
            return myCopy;
        }
        #endregion
    }
}
