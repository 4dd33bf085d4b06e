/*
 * Sets a float property on a renderer's material, mapping the curve-shaped phase linearly from
 * minValue to maxValue.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeFloatRenderServeObserver : BaseServeObserver
    {
        [SerializeField] private Renderer RendererToSet;
        [SerializeField] private string ParamName = "_Boost";

        [SerializeField] private float minValue = 0;
        [SerializeField] private float maxValue = 1;
        [SerializeField] private bool invertShourcePhase = false;

        [SerializeField] private bool useSharedMaterial = true;
        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        int CashedParam;

        private void Start()
        {
            // Resolved once in Start rather than on each update.
            CashedParam = Shader.PropertyToID(ParamName);
        }
        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            var evaluate = modificationCurve.Evaluate(phase);

            // Not clamped: with min 0 and max 2, an evaluate of 0.25 gives 0.5, or 1.5 when
            // inverted. Curve values above 1 go past maxValue.
            float tempFloatValue = (maxValue - minValue) * (!invertShourcePhase ? evaluate : 1 - evaluate) + minValue;

            // Editing the shared material reaches every renderer that uses it; material gives this
            // renderer its own copy.
            if (useSharedMaterial)
            {
                RendererToSet.sharedMaterial.SetFloat(CashedParam, tempFloatValue);
            }
            else
            {
                RendererToSet.material.SetFloat(CashedParam, tempFloatValue);
            }
        }
    }
}
