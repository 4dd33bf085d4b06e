/*
 * On Awake, gathers every RegisterEventInterface component on rootBroadcaster and its descendants
 * and calls RegisterEvents on each one.
 */
using UnityEngine;
using FENTATRA.General.Helpers;

namespace FENTATRA.House.Core.Managers
{
    public class BroadCastRegisterEventManager : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before Awake runs, because Awake uses it without a null check.
        /// </summary>
        public Transform rootBroadcaster;

        private void Awake()
        {
            // Passing true also includes components on inactive children, so disabled objects
            // still get their events registered.
            RegisterEventInterface[] RegisterEvents = rootBroadcaster.GetComponentsInChildren<FENTATRA.General.Helpers.RegisterEventInterface>(true);

            foreach (RegisterEventInterface item in RegisterEvents)
            {
                item.RegisterEvents();
            }
        }
    }
}
