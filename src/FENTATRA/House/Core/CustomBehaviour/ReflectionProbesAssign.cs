/*
 * Builds probe-specific copies of renderer materials and then sets shader keywords on material
 * slots, once when the component wakes. StartChangeMaterials works in three passes over RPPairs.
 * It groups renderers by probe and MultiIndex, then clones each distinct shared material once per
 * group, and then writes the clones back into each renderer's sharedMaterials. Each clone gets the
 * probe's box bounds, position, box-projection flag, cubemap and intensity, or zeroed values and a
 * black texture when the probe is null. ChangeKeywords runs last, so for renderers listed in
 * RPPairs the keyword changes land on the clones and not on the shared assets.
 */
namespace FENTATRA.House.Core.CustomBehaviour
{
    using FENTATRA.House.Helpers;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class ReflectionProbesAssign : MonoBehaviour
    {
        /// <summary>
        /// Each entry maps one renderer to one probe and index; several entries with the same probe
        /// and index end up sharing one set of cloned materials.
        /// </summary>
        [SerializeField] public List<RendererProbePair>  RPPairs = new List<RendererProbePair>();
        /// <summary>
        /// Entries are applied in list order after the material swap, so a later entry for the same
        /// renderer slot and keyword wins.
        /// </summary>
        [SerializeField] public List<CustomKeywords> Keywords = new List<CustomKeywords>();

        /// <summary>
        /// Runs the swap when the component wakes, before its Start, so the renderers already hold
        /// the clones by their first frame.
        /// </summary>
        private void Awake()
        {
            StartChangeMaterials();
        }

        /// <summary>
        /// Calling this again works from the renderers' current sharedMaterials, which by then are
        /// clones, so it clones those and appends another "_A" to their names.
        /// </summary>
        public void StartChangeMaterials()
        {
            // Holds one group per distinct (probe, MultiIndex) key, built in RPPairs order.
            List<RProbeAndHisRenderers> AffectedMaterials = new List<RProbeAndHisRenderers>();

            //comp renderers from same probe and save
            foreach (RendererProbePair r in RPPairs)
            {
                // The key uses both fields, so probe P listed with MultiIndex 0 and with
                // MultiIndex 1 makes two groups, and each group gets its own clones configured
                // from P.
                RProbeAndHisRenderers rpar = FindProbeAndHisRenderes(ref AffectedMaterials, r.RProbe, r.MultiIndex);
                if (rpar == null)
                {
                    rpar = new RProbeAndHisRenderers(r.RProbe, r.MultiIndex);
                    AffectedMaterials.Add(rpar);
                }
                // Null renderers are still added to the group; the null checks in the later passes
                // skip them.
                rpar.AffectedMeshRenderers.Add(r.MRenderer);
            }


            //find all materials in renderes
            foreach (RProbeAndHisRenderers rpar in AffectedMaterials)
            {
                foreach (Renderer mr in rpar.AffectedMeshRenderers)
                {
                    if (mr != null)
                    {
                        // Only reads the materials here; this pass just records which materials
                        // need a clone.
                        Material[] rendererMaterials = mr.sharedMaterials;
                        foreach (Material mat in rendererMaterials)
                        {
                            // There is one pair per distinct material within a group, so renderers
                            // in the same group that share a material also share one clone. A null
                            // slot gets a pair whose clone is also null.
                            OldMatNewMat om = FindMatPair(ref rpar.RelevatMaterialOldNewPair, mat);
                            if (om == null)
                            {
                                om = new OldMatNewMat(mat, rpar.RProbe);
                                rpar.RelevatMaterialOldNewPair.Add(om);
                            }
                        }
                    }
                }
            }

            //change renderer materials
            foreach (RProbeAndHisRenderers rpar in AffectedMaterials)
            {
                foreach (Renderer mr in rpar.AffectedMeshRenderers)
                {
                    if (mr != null)
                    {
                        Material[] rendererMaterials = mr.sharedMaterials;
                        // Each slot is swapped for the clone that the previous pass recorded for
                        // that material in this group.
                        for (int i = 0; i < rendererMaterials.Length; i++)
                        {
                            rendererMaterials[i] = FindNewMaterial(ref rpar.RelevatMaterialOldNewPair, rendererMaterials[i]);
                        }
                        // Renderer.sharedMaterials hands back an array copy, so the edited array
                        // has to be assigned back for the swap to take effect.
                        mr.sharedMaterials = rendererMaterials;
                    }
                }
            }

            //change keywords
            ChangeKeywords();
        }

        /// <summary>
        /// The entries are turned into shader keyword strings with ToString(), so an entry's name
        /// is the exact keyword that gets enabled or disabled.
        /// </summary>
        public enum ShaderKeywords
        {
            DETAILED,
            EMISSIVE,
            _ADDPOINTLIGHT_NONE,
            _ADDPOINTLIGHT_SPECONLY,
            _ADDPOINTLIGHT_FULL,
            _OUTSIDELIGHT_NONE,
            _OUTSIDELIGHT_DIRECT,
            _OUTSIDELIGHT_POINT,
            GLITTERED,
            VERCOLORTING

        }

        /// <summary>
        /// Edits the Material objects in the slot array in place, so the array needs no write-back.
        /// SlotIndex must be below the renderer's material count.
        /// </summary>
        private void ChangeKeywords()
        {
            foreach(CustomKeywords ck in Keywords)
            {
                if(ck != null)
                {
                    if(ck.MRenderer != null)
                    {
                        Material[] rendererMaterials = ck.MRenderer.sharedMaterials;
                        if (ck.Enable)
                        {
                            // The three _ADDPOINTLIGHT keywords are treated as exclusive. For
                            // example, enabling _ADDPOINTLIGHT_FULL on slot 0 first clears all
                            // three and then sets FULL, so only one remains on.
                            if (ck.KeyWord == ShaderKeywords._ADDPOINTLIGHT_NONE || ck.KeyWord == ShaderKeywords._ADDPOINTLIGHT_SPECONLY || ck.KeyWord == ShaderKeywords._ADDPOINTLIGHT_FULL)
                            {
                                rendererMaterials[ck.SlotIndex].DisableKeyword(ShaderKeywords._ADDPOINTLIGHT_NONE.ToString());
                                rendererMaterials[ck.SlotIndex].DisableKeyword(ShaderKeywords._ADDPOINTLIGHT_SPECONLY.ToString());
                                rendererMaterials[ck.SlotIndex].DisableKeyword(ShaderKeywords._ADDPOINTLIGHT_FULL.ToString());
                            }

                            rendererMaterials[ck.SlotIndex].EnableKeyword(ck.KeyWord.ToString());
                        }
                        else
                        {
                            // Disabling removes only the named keyword and leaves the others in
                            // its group as they are.
                            rendererMaterials[ck.SlotIndex].DisableKeyword(ck.KeyWord.ToString());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// A linear scan that keeps the last match. It returns null when m has no pair, and that
        /// null would be written into the slot.
        /// </summary>
        private Material FindNewMaterial(ref List<OldMatNewMat> AffectedMaterials, Material m)
        {
            Material mat = null;
            foreach(OldMatNewMat omnm in AffectedMaterials)
            {
                if(omnm.oldMat == m)
                {
                    mat = omnm.newMat;
                }
            }
            return mat;
        }

        /// <summary>
        /// Returns the last pair whose original is m, or null, which tells the caller this material
        /// has no clone yet.
        /// </summary>
        private OldMatNewMat FindMatPair(ref List<OldMatNewMat> AffectedMaterials, Material m)
        {
            OldMatNewMat mat = null;
            foreach (OldMatNewMat omnm in AffectedMaterials)
            {
                if (omnm.oldMat == m)
                {
                    mat = omnm;
                }
            }
            return mat;
        }

        /// <summary>
        /// Matches on the probe reference and the index together; a null probe is a valid key, so
        /// all probe-less entries with the same index share one group.
        /// </summary>
        private RProbeAndHisRenderers FindProbeAndHisRenderes(ref List<RProbeAndHisRenderers> source, ReflectionProbe p, int multiIndex)
        {
            RProbeAndHisRenderers ret = null;
            foreach (RProbeAndHisRenderers rpahr in source)
            {
                if (rpahr.RProbe == p && rpahr.MultiIndex == multiIndex)
                {
                    ret = rpahr;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the last RPPairs entry for renderer mr, or null when none matches.
        /// </summary>
        public RendererProbePair FindPair(Renderer mr)
        {
            RendererProbePair ret = null;
            foreach (RendererProbePair rpp in RPPairs)
            {
                if (rpp.MRenderer == mr)
                {
                    ret = rpp;
                }
            }
            return ret;
        }

        [System.Serializable]
        public class RendererProbePair
        {
            public Renderer MRenderer;
            public ReflectionProbe RProbe;
            /// <summary>
            /// In this class its only role is to be part of the grouping key next to RProbe.
            /// </summary>
            public int MultiIndex;

            public RendererProbePair(Renderer mr, ReflectionProbe rp, int mi)
            {
                MRenderer = mr;
                RProbe = rp;
                MultiIndex = mi;
            }
        }


        [System.Serializable]
        public class CustomKeywords
        {
            /// <summary>
            /// The renderer whose sharedMaterials slot SlotIndex is edited; an entry with a null
            /// renderer is skipped.
            /// </summary>
            public Renderer MRenderer;
            public int SlotIndex;
            public ShaderKeywords KeyWord;
            public bool Enable;

            public CustomKeywords()
            {

            }
        }

        /// <summary>
        /// Runtime grouping that pairs one key with its renderers and with the original-to-clone
        /// material pairs built for them.
        /// </summary>
        public class RProbeAndHisRenderers
        {
            public ReflectionProbe RProbe;
            public int MultiIndex;
            public List<Renderer> AffectedMeshRenderers = new List<Renderer>();
            public List<OldMatNewMat> RelevatMaterialOldNewPair = new List<OldMatNewMat>();

            public RProbeAndHisRenderers(ReflectionProbe rp, int mi)
            {
                RProbe = rp;
                MultiIndex = mi;
            }
        }

        /// <summary>
        /// The constructor builds and configures the clone, so creating a pair is what allocates a
        /// new Material.
        /// </summary>
        public class OldMatNewMat
        {
            public Material oldMat;
            public Material newMat;

            public OldMatNewMat(Material om, ReflectionProbe p)
            {
                oldMat = om;
                if (oldMat != null)
                {
                    // The copy constructor leaves the shared asset untouched; the "_A" suffix
                    // marks the copy in its name.
                    newMat = new Material(oldMat);
                    newMat.name = newMat.name + "_A";
                    if (p == null)
                    {
                        // With no probe, the box, position and intensity are zeroed and a black
                        // texture is loaded from Resources for _ReflMap.
                        newMat.SetVector("_ReflBoxMin", new Vector4(0, 0, 0, 0));
                        newMat.SetVector("_ReflBoxMax", new Vector4(0, 0, 0, 0));
                        newMat.SetVector("_ReflPosition", new Vector4(0, 0, 0, 0));

                        // Resources.Load returns null when nothing is found at that path, and then
                        // the cast leaves txt2d null.
                        Texture txt2d = Resources.Load(GeneralPaths.Resources_DefaultBlackReflection) as Texture;
                        newMat.SetTexture("_ReflMap", txt2d);
                        newMat.SetFloat("_ReflIntensity", 0);
                    }
                    else
                    {
                        // bounds.min and bounds.max are world-space Vector3s, converted implicitly
                        // to Vector4 with w set to 0.
                        newMat.SetVector("_ReflBoxMin", p.bounds.min);
                        newMat.SetVector("_ReflBoxMax", p.bounds.max);
                        // xyz carries the probe's world position and w carries the box-projection
                        // flag as 1 or 0.
                        newMat.SetVector("_ReflPosition", new Vector4(p.transform.position.x, p.transform.position.y, p.transform.position.z, (p.boxProjection ? 1 : 0)));
                        newMat.SetTexture("_ReflMap", p.texture);
                        newMat.SetFloat("_ReflIntensity", p.intensity);
                    }
                }
            }
        }
    }
}
