/*
 * Sets a colour property on a renderer's material by blending from minColor to maxColor with the
 * curve-shaped phase.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeColorRenderServeObserver : BaseServeObserver
    {
        [SerializeField] private Renderer rendererToSet;
        [SerializeField] private string paramName = "_Color";

        [SerializeField] private Color minColor = Color.white;
        [SerializeField] private Color maxColor = Color.white;
        [SerializeField] private bool invertShourcePhase = false;

        [SerializeField] private bool useSharedMaterial = true;
        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        int CashedParam;

        private void Start()
        {
            // The property ID is resolved once in Start, before updates use it.
            CashedParam = Shader.PropertyToID(paramName);
        }
        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            var evaluate = modificationCurve.Evaluate(phase);

            // Color.Lerp clamps t to 0..1: from black to white, 0.25 gives grey 0.25, or 0.75 when
            // inverted.
            Color tempColorValue = Color.Lerp(minColor, maxColor, !invertShourcePhase ? evaluate : 1 - evaluate);

            // The shared material is seen by every renderer using it, while material gives this
            // renderer its own instance.
            if (useSharedMaterial)
            {
                rendererToSet.sharedMaterial.SetColor(CashedParam, tempColorValue);
            }
            else
            {
                rendererToSet.material.SetColor(CashedParam, tempColorValue);
            }
        }
    }
}
