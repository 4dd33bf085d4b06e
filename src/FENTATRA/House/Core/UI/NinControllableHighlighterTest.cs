/*
 * Applies the highlight value as a text color, blending from NoHighlightColor at 0 to
 * FullHighlightColor at 1.
 */
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    using TMPro;
    using UnityEngine.UI;
    public class NinControllableHighlighterTest : NinControllableBaseHighlighter
    {
        [SerializeField] private TextMeshProUGUI text;

        [SerializeField] private Color NoHighlightColor = Color.white;
        [SerializeField] private Color FullHighlightColor = Color.red;

        #region extended methods

        /// <summary>
        /// With hphase 0.5 and the default white and red, the text becomes (1, 0.5, 0.5). Does
        /// nothing if no text is assigned.
        /// </summary>
        public override void UpdateHighlight(float hphase)
        {
            if(text != null)
            {
                text.color = Color.Lerp(NoHighlightColor, FullHighlightColor, hphase);
            }
        }
        #endregion
    }
}
