/*
 * A base component for UI elements that respond to pad or keyboard input. At Start it registers
 * with its director. It also has empty virtual handlers for each button event, which subclasses
 * override to react. Highlight requests are passed to an optional highlighter component.
 */
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    public class NinControllable : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector and exposed as Order. The button subclass passes it to the director
        /// to identify this element.
        /// </summary>
        [SerializeField] private int order;
        public int Order => order;

        [SerializeField] private NinControllableBaseHighlighter Highlighter;

        [SerializeField] protected NinControllableDirector ninControllableDirector;

        private void Start()
        {
            // Runs in Start, not Awake. ninControllableDirector is used without a null check, so
            // it has to be assigned in the Inspector.
            ninControllableDirector.RegisterControllable(this);
        }
        #region virtual methods
        /// <summary>
        /// These defaults do nothing, so a subclass overrides only the events it handles.
        /// </summary>
        public virtual void NpadButA_Down_CursorDisabled()
        {

        }
        public virtual void NpadButA_Released_CursorDisabled()
        {

        }
        public virtual void NpadButLeft_Down_CursorDisable()
        {

        }
        public virtual void NpadButRight_Down_CursorDisable()
        {

        }
        public virtual void NpadButLeft_Hold_CursorDisable()
        {

        }

        public virtual void NpadButRight_Hold_CursorDisable()
        {

        }
        public virtual void NpadButLeft_Release_CursorDisable()
        {

        }
        public virtual void NpadButRight_Release_CursorDisable()
        {

        }

        public virtual void Enter_Down_CursorDisable()
        {

        }
        public virtual void Enter_Up_CursorDisable()
        {

        }

        #endregion

        #region Highlight Methods
        /// <summary>
        /// Does nothing when no highlighter is assigned. Otherwise true starts the highlight and
        /// false ends it, and instant skips the fade.
        /// </summary>
        public virtual void Highlighting(bool highlighted, bool instant)
        {
            if (Highlighter != null)
            {
                if (highlighted)
                {
                    Highlighter.StartHighlight(instant);
                }
                else
                {
                    Highlighter.EndHighlight(instant);
                }
            }
        }
        #endregion
    }

}
