using UnityEngine;

namespace FENTATRA.House.Core.Managers
{
    public class EndLoad : MonoBehaviour
    {
        /// <summary>
        /// Calling this event will hide the loading screen
        /// </summary>
        public event VoidHandler endLoad;
        public delegate void VoidHandler();

        /// <summary>
        /// Runs once in Start, so handlers must subscribe before this object's first frame or they
        /// are never called.
        /// </summary>
        void Start()
        {
            if (endLoad != null)
            {
                endLoad();
            }
        }

    }
}
