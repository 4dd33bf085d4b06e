/*
 * Applies a stored set of baked lighting to the running scene when the node finishes. It rebuilds
 * Unity's lightmap array from the holder's colour, direction and shadow-mask texture lists, then
 * overwrites every baked light probe with coefficients read from one flat list, then shows or
 * hides listed scene objects. Each step sits behind the same null check on the holder, so with no
 * holder the node only passes control on through S1. MakeCopyOfLogicNode gives a copy that points
 * to the same holder and output list.
 */
using System;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Logic;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Tools;
using UnityEngine;
using UnityEngine.Rendering;

namespace FENTATRA.House.Core.Graphs.Logic
{
    
    [LogicNode(Name = "SwitcherLightMappingLogicNode",
        CategoryName = Categories.Utilities,
        Height = 70,
        Width = 270,
        colorB = 255,
        colorG = 125,
        colorR = 125)]
    public class SwitcherLightMappingLogicNode : BaseLogicNode
    {
        
        /// <summary>
        /// Source of the lightmap textures, the probe coefficients and the post-apply activation
        /// list. When it is null the node changes nothing.
        /// </summary>
        [SerializeField, GUILogicField(GUIType = GUIType.Object, FieldName = "LightMapHolder", FieldWidth = 95)] private LightInfoHolder lighInfoHolder;
        
        
        [SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();


        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1 { get=>slotOut1; set=>slotOut1 = value;  }

        public override string GetHelpString() { return string.Empty; }

       

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            if (lighInfoHolder != null)
            {
                // The array length follows the colour-map count. The direction and shadow-mask
                // lists are read with the same index i, so each must hold at least that many
                // entries.
                var lightmaps = new LightmapData[lighInfoHolder.LightMappingInfo.LightMaps.Count];              
                for (int i = 0; i < lighInfoHolder.LightMappingInfo.LightMaps.Count; i++)
                {
                    lightmaps[i] = new LightmapData();
                    lightmaps[i].lightmapColor = lighInfoHolder.LightMappingInfo.LightMaps[i];
                    lightmaps[i].lightmapDir = lighInfoHolder.LightMappingInfo.DirMaps[i];
                    lightmaps[i].shadowMask = lighInfoHolder.LightMappingInfo.ShadowmaskMaps[i];
                }

                // Assigning the whole array replaces the scene's lightmaps in one step. Entry i is
                // the lightmap used by renderers whose lightmap index is i.
                LightmapSettings.lightmaps = lightmaps;
            }
         
            
   
            if (lighInfoHolder != null)
            {
                SphericalHarmonicsL2[] probes = null;
                int count = 0;
                
                // The array comes from the scene's current probes, so the stored coefficients land
                // on the existing probe positions and count.
                probes = LightmapSettings.lightProbes.bakedProbes;
                count = LightmapSettings.lightProbes.count;

                
                for (int probeIndex = 0; probeIndex < count; probeIndex++)
                {
                    // Each probe is zeroed first. The loop below then sets all 27 coefficients
                    // anyway.
                    probes[probeIndex].Clear();
                }
        
                // flatIndex walks the flat list in probe, channel, coefficient order, with 9
                // coefficients per colour channel and 27 per probe. Probe p, channel c,
                // coefficient l reads entry p*27 + c*9 + l, so probe 2, channel 1, coefficient 4
                // reads entry 67. The list needs at least count*27 entries.
                int flatIndex = 0;
                for (int probeIndex = 0; probeIndex < count; probeIndex++)
                {
                    for (int coeffIndex = 0; coeffIndex < 3; coeffIndex++)
                    {
                        for (int l = 0; l < 9; l++)
                        {
                            probes[probeIndex][coeffIndex, l] = lighInfoHolder.LightMappingInfo.LightProbesCoeficients[flatIndex];
                            flatIndex++;
                        }
                    }
                }

                // Writing the array back is what applies the edited coefficients to the scene's
                // probes.
                LightmapSettings.lightProbes.bakedProbes = probes;
            }
 

            if (lighInfoHolder != null)
            {
                // This runs after the lighting change. Null entries are skipped, and IDs with no
                // registered object are ignored.
                for (int i = 0; i < lighInfoHolder.PostApplyLightmap.Count; i++)
                {
                    if(lighInfoHolder.PostApplyLightmap[i] == null)
                        continue;
                    
                    IdentifiableComponent idComp = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(lighInfoHolder.PostApplyLightmap[i].ID);
                    if (idComp != null)
                    {
                        // Sets the found object's active state to the stored flag, so an entry can
                        // either show or hide an object.
                        idComp.gameObject.SetActive(lighInfoHolder.PostApplyLightmap[i].Active);
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        #region INHERITED METHODS
        public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
        {
            // The copy shares the holder and the output transition list with this node.
            SwitcherLightMappingLogicNode myCopy = base.MakeCopyOfLogicNode(typeof(SwitcherLightMappingLogicNode)) as SwitcherLightMappingLogicNode;
            
            myCopy.slotOut1 = slotOut1;
            myCopy.lighInfoHolder = lighInfoHolder;
            
            return myCopy;
        }
        #endregion
    }
}
