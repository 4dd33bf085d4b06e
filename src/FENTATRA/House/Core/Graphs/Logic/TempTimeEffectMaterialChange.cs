/*
 * Temporarily swaps chosen material slots on target renderers for a time-effect variant of a
 * source material, and writes the source material into those slots when the node finishes.
 * NodeExecutionStart clones the material in one slot of the source renderer. It switches the
 * clone's shader to a transparent or an opaque time-effect shader, sets the clone's pattern and
 * noise textures, and writes the clone into the listed slot of each target renderer.
 * NodeExecutionFinish writes the remembered source material into the same slots. The two methods
 * share oldMaterial and createdNewMaterial, so Finish depends on Start having run first on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "TempTimeEffectMaterialChange",
        CategoryName = Categories.Renderer,
        Height = 500,
        Width = 250,
        colorB = 154,
        colorG = 191,
        colorR = 67)]
    public class TempTimeEffectMaterialChange : BaseLogicNode
    {
        #region SERIALIZED FIELDS
        /// <summary>
        /// Picks which of the two time-effect shaders the clone receives.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Using Transparent")] private bool usingTransparent;

        [SerializeField, GUILogicField(GUIType = GUIType.Object, FieldName = "TimeEffectPattern")] private Texture2D timeEffectPattern;
        [SerializeField, GUILogicField(GUIType = GUIType.Object, FieldName = "TimeEffectNoise")] private Texture2D timeEffectNoise;
        
        /// <summary>
        /// Identifies the source renderer. Its material at sourceMaterialIndex serves as the
        /// template for the clone and is also the material written back at finish.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.ObjectID, FieldName = "Source Rend ID")] private ObjectID sourceRendererID;
        [SerializeField, GUILogicField(GUIType = GUIType.Integer, FieldName = "Source Rend Mat Slot")] private int sourceMaterialIndex;
        /// <summary>
        /// Targets are paired by position with targetMatSlots: target i gets slot targetMatSlots[i]
        /// replaced. The slot list therefore needs at least as many entries as the ID list.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.ListObjectIDs, FieldName = "Target IDs")] private ObjectIDListForLogicNode targetIDs;
        [SerializeField, GUILogicField(GUIType = GUIType.List, FieldName = "Target Mat Slots")] private List<int> targetMatSlots;

        /// <summary>
        /// Runtime state set in NodeExecutionStart and read in NodeExecutionFinish. It is not
        /// serialized and not copied by MakeCopyOfLogicNode.
        /// </summary>
        private Material oldMaterial;
        private Material createdNewMaterial;
        #endregion

        #region PUBLIC OVERRIDE METHODS
 
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get => slotOut1; set => slotOut1 = value; }
        public override string GetHelpString() { return string.Empty; }
        #endregion


        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            IdentifiableComponent sourceObj = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(sourceRendererID);
            if (sourceObj != null)
            {
                Renderer sourceRend = sourceObj.GetComponent<Renderer>();
                if (sourceRend != null)
                {
                    // The index must lie within the source renderer's material count.
                    oldMaterial = sourceRend.sharedMaterials[sourceMaterialIndex];
                    // The Material copy constructor creates a separate material, so the shader and
                    // texture changes below leave the source material as it was.
                    createdNewMaterial = new Material(oldMaterial);
                    if (usingTransparent)
                    {
                        createdNewMaterial.shader =
                            Shader.Find("FENTATRA_HODV2/Core/Transparent/[CTT]Core_Transparent_TimeEffect_DEFERRED");
                    }
                    else
                    {
                        createdNewMaterial.shader =
                            Shader.Find("FENTATRA_HODV2/Core/Opaque/[COT]Core_Opaque_TimeEffect_DEFERRED");
                    }

      
                    // Textures are set after the shader switch, so these property names refer to
                    // the time-effect shader's properties.
                    createdNewMaterial.SetTexture("_Pattern", timeEffectPattern);
                    createdNewMaterial.SetTexture("_NoiseTex", timeEffectNoise);
     

                    
                }
            }
            

            for (int i = 0; i < targetIDs.List.Count; i++)
            {
                IdentifiableComponent targetObj = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(targetIDs.List[i]);
                if (targetObj != null)
                {
                    Renderer rend = targetObj.GetComponent<Renderer>();
                    // The material array is read, one slot is changed, and the whole array is
                    // assigned back. Changing the read array alone does not reach the renderer.
                    var mats = rend.sharedMaterials;
                    mats[targetMatSlots[i]] = createdNewMaterial;
                    rend.sharedMaterials = mats;
                    
                    
                    
                }
            }
        }
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();



            for (int i = 0; i < targetIDs.List.Count; i++)
            {
                IdentifiableComponent targetObj = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(targetIDs.List[i]);
                if (targetObj != null)
                {
                    Renderer rend = targetObj.GetComponent<Renderer>();
                    var mats = rend.sharedMaterials;
                    // Writes the source material into the slot rather than whatever the target
                    // held before Start. A target whose slot held a different material ends up
                    // with the source material.
                    mats[targetMatSlots[i]] = oldMaterial;
                    rend.sharedMaterials = mats;
                }
            }
            
            
            return NodeSlotEnum.S1;
        }
        #region INHERITED METHODS

        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // Copies the serialized settings only; the runtime materials stay unset on the copy.
            // The copy shares the target slot list and the output list with this node.
            TempTimeEffectMaterialChange myCopy = base.MakeCopyOfLogicNode(typeof(TempTimeEffectMaterialChange)) as TempTimeEffectMaterialChange;
            myCopy.slotOut1 = slotOut1;
            myCopy.usingTransparent = usingTransparent;
            
            myCopy.timeEffectPattern = timeEffectPattern;
            myCopy.timeEffectNoise = timeEffectNoise;
            
            myCopy.sourceRendererID = sourceRendererID;
            myCopy.sourceMaterialIndex = sourceMaterialIndex;
            
            myCopy.targetIDs = targetIDs;
            myCopy.targetMatSlots = targetMatSlots;
            return myCopy;
        }
        #endregion
    }
}
