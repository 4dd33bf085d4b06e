/*
 * At Start, moves this UI element under the assigned parent, sets its scale to one and sets its
 * anchored position and size delta to zero.
 */
using UnityEngine;

namespace FENTATRA.House.Core.UI {

	[RequireComponent(typeof(RectTransform))]
	public class UIReparentOnStart : MonoBehaviour
	{
		public RectTransform NewParentOnStart;

		void Start () 
		{
			transform.SetParent(NewParentOnStart, false);

			RectTransform trans = transform as RectTransform;
			trans.localScale = Vector3.one;
			trans.anchoredPosition = Vector2.zero;
			trans.sizeDelta = Vector2.zero;
		}		
	}

}
