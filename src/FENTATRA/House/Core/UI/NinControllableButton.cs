/*
 * Lets a Unity UI Button be pressed by pad or keyboard. The A button, plus Enter or the left pad
 * button depending on AdditionalClickDownOption, invokes the button's onClick listeners. Pointer
 * enter and exit send highlight changes for this element's Order to the director.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{

    public class NinControllableButton : NinControllable, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button button;

        /// <summary>
        /// When set, Execute calls the director's InitIndexInDirector before invoking the click.
        /// </summary>
        [SerializeField] private bool OnClickInitIndexInDirector;

        public enum AddClickDownOptionType { None, NpadButtonLeft, NpadButtonRight }

        /// <summary>
        /// NpadButtonRight enables Enter, not the right pad button, because the right-button
        /// handler is not overridden. None leaves only the A button.
        /// </summary>
        [SerializeField] AddClickDownOptionType AdditionalClickDownOption = AddClickDownOptionType.NpadButtonRight;

        public override void NpadButA_Down_CursorDisabled()
        {
            Execute();
        }

        public override void Enter_Down_CursorDisable()
        {
            if(AdditionalClickDownOption == AddClickDownOptionType.NpadButtonRight)
            {
                Execute();
            }
        }

        public override void NpadButLeft_Down_CursorDisable()
        {
            if (AdditionalClickDownOption == AddClickDownOptionType.NpadButtonLeft)
            {
                Execute();
            }
        }

        /// <summary>
        /// The director call runs first, then onClick. With no button assigned, only the director
        /// call happens.
        /// </summary>
        private void Execute()
        {
            if (OnClickInitIndexInDirector)
            {
                ninControllableDirector.InitIndexInDirector();
            }

            if(button != null)
            {
                button.onClick.Invoke();
            }
        }

        #region IPointerExitHandler
        public void OnPointerExit(PointerEventData eventData)
        {
            // Calls DisableSelection(true) on the director before turning this element's highlight
            // off.
            ninControllableDirector.DisableSelection(true);
            ninControllableDirector.highlightUIElement(Order, false);
        }
        #endregion

        #region IPointerEnterHandler
        public void OnPointerEnter(PointerEventData eventData)
        {
            ninControllableDirector.highlightUIElement(Order, true);
        }
        #endregion


        
    }
}
