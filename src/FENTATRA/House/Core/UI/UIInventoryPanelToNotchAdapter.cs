/*
 * On devices with a notch, shifts a left or right inventory panel by a fixed offset when the
 * orientation matches its side (Right with LandscapeRight, Left with LandscapeLeft), and puts it
 * back at its original anchored position otherwise. Start records the base position, subscribes to
 * orientation changes and applies the current orientation at once. OnDestroy unsubscribes.
 */
using UnityEngine;

using FENTATRA.House.Core.Managers;
using UnityEngine.EventSystems;

namespace FENTATRA.House.Core.UI {
	[RequireComponent(typeof(RectTransform))]
	public class UIInventoryPanelToNotchAdapter : MonoBehaviour
	{
		private enum PanelType
		{
			Left = 0,
			Right = 1,
		}

		[SerializeField]
		private PanelType panelType;
		[SerializeField]
		private Vector2 offsetForNotch = new Vector2(70,0);
		private Vector2 anchoredPositionWithOffset;


		private RectTransform rt;
		private Vector2 anchoredPosition;

		void Start () 
		{
			if(GlobalSettingsManager.DeviceHasNotch())
			{
				rt = GetComponent<RectTransform>();
				anchoredPosition = rt.anchoredPosition;
				anchoredPositionWithOffset = anchoredPosition + offsetForNotch;

				DeviceOrientationManager.Instance(false).landScapeOrientation += Instance_landScapeOrientation;

				Instance_landScapeOrientation(DeviceOrientationManager.Instance(false).currentOrientation);
			}			
		}


		void OnDestroy()
		{
			// Unsubscribes only when Instance(true) returns a manager. On devices without a notch
			// no handler was added, and removing it anyway does nothing.
			if(DeviceOrientationManager.Instance(true) != null)
				DeviceOrientationManager.Instance(false).landScapeOrientation -= Instance_landScapeOrientation;
		}

		void setPanelAnchor(bool neccOffset)
		{
			if(neccOffset)
			{
				rt.anchoredPosition = anchoredPositionWithOffset;
			}
			else
			{
				rt.anchoredPosition = anchoredPosition;
			}
		}

		private void Instance_landScapeOrientation(ScreenOrientation orientation)
		{
			bool neccOffset = false;
			if (panelType == PanelType.Right)
			{
				if (orientation == ScreenOrientation.LandscapeRight)
					neccOffset = true;
			}
			else if (panelType == PanelType.Left)
			{
				if (orientation == ScreenOrientation.LandscapeLeft)
					neccOffset = true;
			}

			setPanelAnchor(neccOffset);
		}
	}

}
