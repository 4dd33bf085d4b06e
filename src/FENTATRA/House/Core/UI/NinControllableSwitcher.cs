/*
 * Turns left and right presses from the director into clicks on two serialized buttons, keeping
 * the selection alive on each press. Pointer enter and exit go through the director, so hovering
 * highlights or clears this element by its Order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class NinControllableSwitcher : NinControllable, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Button buttonLeft;

        [SerializeField]
        private Button buttonRight;

        public override void NpadButLeft_Down_CursorDisable()
        {
            ninControllableDirector.ProlongSelection();

            buttonLeft.onClick.Invoke();
        }

        public override void NpadButRight_Down_CursorDisable()
        {
            ninControllableDirector.ProlongSelection();

            buttonRight.onClick.Invoke();
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            // Clears the live selection instantly before unhighlighting by Order.
            ninControllableDirector.DisableSelection(true);
            ninControllableDirector.highlightUIElement(Order, false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ninControllableDirector.highlightUIElement(Order, true);
        }
    }


}
