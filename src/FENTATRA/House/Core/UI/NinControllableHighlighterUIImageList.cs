using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    using UnityEngine.UI;

    /// <summary>
    /// Applies the same phase colour to every image in the list. A missing list is skipped.
    /// </summary>
    public class NinControllableHighlighterUIImageList : NinControllableBaseHighlighter
    {
        [SerializeField] private List<Image> UIImages; //la imagen a la que le ajustaremos el color entre NoHighlightColors y FullhighlightColor, no nesesita fondo para aplicar el cambio de color

        [SerializeField] private Color NoHighlightColor = Color.white;
        [SerializeField] private Color FullHighlightColor = Color.red;

        #region extended methods

        public override void UpdateHighlight(float hphase)
        {
            if (UIImages != null)
            {
                foreach (Image image in UIImages)
                {
                    // All images share one colour per phase, so their own colours are overwritten
                    // each frame of a fade.
                    image.color = Color.Lerp(NoHighlightColor, FullHighlightColor, hphase);
                }
            }
        }
        #endregion
    }
}
