using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    using UnityEngine.UI;

    /// <summary>
    /// Fades one Image colour by the highlight phase. If no image is assigned, the update is
    /// skipped without error.
    /// </summary>
    public class NinControllableHighlighterUIImage : NinControllableBaseHighlighter
    {
        [SerializeField] private Image UIImage; //la imagen a la que le ajustaremos el color entre NoHighlightColors y FullhighlightColor, no nesesita fondo para aplicar el cambio de color

        [SerializeField] private Color NoHighlightColor = Color.white;
        [SerializeField] private Color FullHighlightColor = Color.red;

        #region extended methods

        public override void UpdateHighlight(float hphase)
        {
            if (UIImage != null)
            {
                // A phase of 0.5 gives the midpoint of the two colours, for example halfway
                // between white and red.
                UIImage.color = Color.Lerp(NoHighlightColor, FullHighlightColor, hphase);
            }
        }
        #endregion
    }
}
