/*
 * Shows the name of the inventory item on display, and hides it while the diary is open or no item
 * is shown. Awake records the original parent and position and subscribes to inventory and diary
 * start and stop events. On hide the panel moves under an out-of-render transform. On show it
 * moves back and its placement is restored.
 */
using FENTATRA.House.Core.Managers;
using FENTATRA.General.Helpers;
using FENTATRA.General.Language;
using UnityEngine;
public class UIItemNamePanel : MonoBehaviour
{	
	[SerializeField]
	UISetterLanguage itemName;
	[SerializeField]
	Transform outOfRenderPanel;
	RectTransform panelRectTransform;

	/// <summary>
	/// These are captured in Awake, before any Hide call reparents the panel, so Show can put it
	/// back where it started.
	/// </summary>
	Transform oldParent;
	Vector3 oldLocalPosition;
	Vector2 oldAnchoredPosition;
	private void Awake()
	{
		panelRectTransform = gameObject.GetComponent<RectTransform>();
		oldParent = gameObject.transform.parent;
		oldLocalPosition = panelRectTransform.localPosition;
		oldAnchoredPosition = panelRectTransform.anchoredPosition;

		InventoryManager.Instance(false).InventoryStartShowItem += UIInventoryItemNamePanel_GeneralRefresh;
		InventoryManager.Instance(false).InventoryStopShowItem += UIInventoryItemNamePanel_GeneralRefresh;
		
		DiaryManager.Instance(false).DiaryStartShow += UIInventoryItemNamePanel_GeneralRefresh;
		DiaryManager.Instance(false).DiaryStopShow += UIInventoryItemNamePanel_GeneralRefresh;
	}

	private void Start()
	{
		UIInventoryItemNamePanel_GeneralRefresh();
	}

	private void OnDestroy()
	{
		if (InventoryManager.Instance(true) != null)
		{
			InventoryManager.Instance(false).InventoryStartShowItem -= UIInventoryItemNamePanel_GeneralRefresh;
			InventoryManager.Instance(false).InventoryStopShowItem -= UIInventoryItemNamePanel_GeneralRefresh;			
		}
		if (DiaryManager.Instance(true) != null)
		{
			DiaryManager.Instance(false).DiaryStartShow -= UIInventoryItemNamePanel_GeneralRefresh;
			DiaryManager.Instance(false).DiaryStopShow -= UIInventoryItemNamePanel_GeneralRefresh;
		}
	}
	private void UIInventoryItemNamePanel_GeneralRefresh()
	{
		bool hasItem = InventoryManager.Instance(false).IsShowingItem;
		bool showingDiary = DiaryManager.Instance(false).DiaryShowing;

		// The diary wins: while it is showing, the panel hides even if an item is on display.
		if (showingDiary || !hasItem)
		{
			gameObject.SetActive(false);
			Hide();
		}
		else if (hasItem)
		{
			// This branch runs only when hasItem is true, so CurrentlyShowing is read only while
			// an item is shown.
			gameObject.SetActive(true);
			Show();
			itemName.changeDynamicKey(InventoryManager.Instance(false).CurrentlyShowing.InventoryObjectLocalisationKey );
		}
	}	
	void Show()
	{
		gameObject.transform.SetParent(oldParent);
		panelRectTransform.localPosition = oldLocalPosition;
		panelRectTransform.anchoredPosition = oldAnchoredPosition;
		panelRectTransform.localScale = GeneralMath.VECTOR3_ONE;
	}
	void Hide()
	{
		gameObject.transform.SetParent(outOfRenderPanel);
		// Only the local position is reset here. Show restores the anchored position and scale.
		panelRectTransform.localPosition = Vector3.zero;
	}
}
