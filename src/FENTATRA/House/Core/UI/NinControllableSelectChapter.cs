/*
 * Maps submit, left and right presses from the director onto three serialized buttons by invoking
 * their onClick events, as if they were clicked; inputs not overridden here keep the base class
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
namespace FENTATRA.House.Core.UI
{
    public class NinControllableSelectChapter : NinControllable
    {
        [SerializeField]
        private Button buttonSelec;

        [SerializeField]
        private Button buttonLeft;

        [SerializeField]
        private Button buttonRight;
        public override void Enter_Down_CursorDisable()
        {
            buttonSelec.onClick.Invoke();
        }
        public override void NpadButLeft_Down_CursorDisable()
        {
            buttonLeft.onClick.Invoke();
        }

        public override void NpadButRight_Down_CursorDisable()
        {
            buttonRight.onClick.Invoke();
        }
    }
}
