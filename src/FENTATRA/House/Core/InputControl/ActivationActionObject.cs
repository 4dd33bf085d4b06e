/*
 * When the pointer is pressed, re-enables the BaseActionObject on the same GameObject: on any hit
 * if ChildrenColliders is set, otherwise only when the hit object's name equals the action
 * object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENTATRA.House.Core.InputControl
{
    public class ActivationActionObject : MonoBehaviour, IPointerDownHandler
    {

        private BaseActionObject bAO;

        private void Awake()
        {
            bAO = GetComponent<BaseActionObject>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (bAO.ChildrenColliders || eventData.pointerPressRaycast.gameObject.name == bAO.name)
            {
                bAO.enabled = true;
            }
        }
    }
}
