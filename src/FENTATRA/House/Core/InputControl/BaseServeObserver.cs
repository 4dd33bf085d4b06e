/*
 * Base for components that react to an action object's phase. The check methods forward to the
 * overridable updates only while enabledObserver is true.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public abstract class BaseServeObserver : MonoBehaviour
    {
        public bool enabledObserver = true;

        public abstract void updateServeObserver(float phase, BaseActionObject ao);
        /// <summary>
        /// Does nothing by default; subclasses override it to act when a snap ends.
        /// </summary>
        public virtual void updateOnEndSnap(BaseActionObject ao)
        {

        }
        public void checkUpdateObserver(float phase, BaseActionObject ao)
        {
            if (enabledObserver)
            {
                updateServeObserver(phase, ao);
            }
        }
        public void checkUpdateOnEndSnap(BaseActionObject ao)
        {
            if (enabledObserver)
            {
                updateOnEndSnap(ao);
            }
        }
    }
}
