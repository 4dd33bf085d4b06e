/*
 * Opens the powers button panel when no item or diary is shown and the power button may be used,
 * and closes it otherwise. It swaps the eye icon sprite when a power turns on or off. When the
 * UsePowers flag is locked it fades a monochrome shader value on the button images toward 1, and
 * toward 0 when the flag is unlocked. Awake subscribes to the managers' events and OnDestroy
 * unsubscribes from each manager that still exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.UI;
using FENTATRA.General.DesingPatterns;

[RequireComponent(typeof(ControlAnimator))]
public class UIPowerPanel : MonoBehaviour
{
	/// <summary>
	/// Fetches the ControlAnimator on first use. RequireComponent ensures it is present.
	/// </summary>
	ControlAnimator ContAnimator
	{
		get
		{
			if (contAnimator == null)
			{
				contAnimator = GetComponent<ControlAnimator>();
			}

			return contAnimator;
		}
	}
	ControlAnimator contAnimator;

	public List<Image> powerBtnImagesForMonochrome = new List<Image>();

	public Image onlyOculusImage;
	public Sprite oculusOpened;
	public Sprite oculusClosed;
	[SerializeField]
	private float monochromeActivationDuration = 1, monochromeDeActivationDuration = 1;

	private float currentMonochromeParam = 0;
	readonly string monochromeParam = "_Monochrome";
	private Material instanceOfUIMaterialForMonochrome;
	private int monochromeParamID;


	void Awake () 
	{
		InventoryManager.Instance(false).InventoryStartShowItem += UIInventoryPanel_GeneralRefresh;
		InventoryManager.Instance(false).InventoryStopShowItem += UIInventoryPanel_GeneralRefresh;
		
		DiaryManager.Instance(false).DiaryStartShow += UIInventoryPanel_GeneralRefresh;
		DiaryManager.Instance(false).DiaryStopShow += UIInventoryPanel_GeneralRefresh;

		PowersManager.Instance(false).CanUsePowerUIButtonChanged += UIInventoryPanel_GeneralRefresh;
		PowersManager.Instance(false).PowerChanged += PowerChanged;

		LogicControllerManager.Instance(false).FlagChanged += UIPowerPanel_FlagChanged;



		monochromeParamID = Shader.PropertyToID(monochromeParam);

		// One copy of the first image's material is made and given to every listed image. A single
		// SetFloat then changes all of them together, and the source material is left unchanged.
		if (powerBtnImagesForMonochrome.Count > 0)
		{
			instanceOfUIMaterialForMonochrome = new Material(powerBtnImagesForMonochrome[0].material);
			instanceOfUIMaterialForMonochrome.SetFloat(monochromeParamID, currentMonochromeParam);
		}
		

		foreach (var ppbi in powerBtnImagesForMonochrome)
		{
			ppbi.material = instanceOfUIMaterialForMonochrome;
		}
	}

	/// <summary>
	/// These hold the running fade coroutines so that a new fade can stop the old one.
	/// </summary>
	Coroutine activeM, deactiveM;
	private void UIPowerPanel_FlagChanged(LogicControllerManager.GameControlingFlagsEnum flag, LogicControllerManager.Operation operation, LogicControllerManager.GameControlingFlagsEnum stackImage)
	{
		if(flag == LogicControllerManager.GameControlingFlagsEnum.UsePowers)
		{
			if (operation == LogicControllerManager.Operation.Lock)
			{
				// Both fades are stopped before the new one starts, so they never write the value
				// at the same time. The new fade begins from the current value, so a fade that was
				// halfway through reverses smoothly.
				if (deactiveM != null)
					StopCoroutine(deactiveM);

				if (activeM != null)
					StopCoroutine(activeM);

				activeM = StartCoroutine(activateMonochrome());
			}
			else if (operation == LogicControllerManager.Operation.Unlock)
			{
				if (deactiveM != null)
					StopCoroutine(deactiveM);

				if (activeM != null)
					StopCoroutine(activeM);

				deactiveM = StartCoroutine(deactivateMonochrome());
			}			
		}
	}

	IEnumerator activateMonochrome()
	{
		float t = 0;
		// The fade starts from the current value. For example, at 0.4 with a duration of 1, after
		// 0.5 s the value is Lerp(0.4, 1, 0.5) = 0.7.
		float startP = currentMonochromeParam;
		float p;
		while (t < monochromeActivationDuration)
		{
			t += Time.deltaTime;
			p = Mathf.Clamp01(t / monochromeActivationDuration);
			currentMonochromeParam = Mathf.Lerp(startP, 1, p);
			UpdateMonochromeParamOnMaterial();
			yield return null;			
		}
		// If the duration is zero or less the loop is skipped, and this line alone sets the final
		// value.
		currentMonochromeParam = 1;
		UpdateMonochromeParamOnMaterial();
	}
	IEnumerator deactivateMonochrome()
	{
		float t = 0;
		float startP = currentMonochromeParam;
		float p;
		while (t < monochromeDeActivationDuration)
		{
			t += Time.deltaTime;
			p = Mathf.Clamp01(t / monochromeDeActivationDuration);
			currentMonochromeParam = Mathf.Lerp(startP, 0, p);
			UpdateMonochromeParamOnMaterial();
			yield return null;
		}
		currentMonochromeParam = 0;
		UpdateMonochromeParamOnMaterial();
	}


	void UpdateMonochromeParamOnMaterial()
	{
		instanceOfUIMaterialForMonochrome.SetFloat(monochromeParamID, currentMonochromeParam);		
	}
	void PowerChanged(bool powerActive)
	{
		Sprite spr = null;
		if (powerActive)
		{
			spr = oculusClosed;
		}
		else
		{
			spr = oculusOpened;
		}
		
		onlyOculusImage.sprite = spr;
	}

	/// <summary>
	/// Refreshes once at start so the panel matches the current state before any event arrives.
	/// </summary>
	void Start()
	{
		UIInventoryPanel_GeneralRefresh();
	}
	void OnDestroy()
	{
		if (InventoryManager.Instance(true) != null)
		{
			InventoryManager.Instance(false).InventoryStartShowItem -= UIInventoryPanel_GeneralRefresh;
			InventoryManager.Instance(false).InventoryStopShowItem -= UIInventoryPanel_GeneralRefresh;
		}
		if (DiaryManager.Instance(true) != null)
		{
			DiaryManager.Instance(false).DiaryStartShow -= UIInventoryPanel_GeneralRefresh;
			DiaryManager.Instance(false).DiaryStopShow -= UIInventoryPanel_GeneralRefresh;
		}
		if (PowersManager.Instance(true) != null)
		{
			PowersManager.Instance(false).CanUsePowerUIButtonChanged -= UIInventoryPanel_GeneralRefresh;
			PowersManager.Instance(false).PowerChanged -= PowerChanged;
		}
		if(LogicControllerManager.Instance(true) != null)
		{
			LogicControllerManager.Instance(false).FlagChanged -= UIPowerPanel_FlagChanged;
		}
	}

	private void UIInventoryPanel_GeneralRefresh()
	{
		bool hasItem = InventoryManager.Instance(false).IsShowingItem;
		bool showingDiary = DiaryManager.Instance(false).DiaryShowing;
		bool canShowPowerButton = PowersManager.Instance(false).CanUsePowerUIButton;

		// canShowPowerButton != false means the same as canShowPowerButton. Each of the other
		// branches calls DelayedClosePanel(false, true), so the panel closes whenever an item or
		// the diary is shown or the button can't be used.
		if (!hasItem && !showingDiary && canShowPowerButton != false)
		{
			ContAnimator.OpenAnimationPanel(true);
		}
		else if (!hasItem && !showingDiary && !canShowPowerButton)
		{
			ContAnimator.DelayedClosePanel(false, true);
		}
		else if(hasItem)
		{
			ContAnimator.DelayedClosePanel(false, true);
		}
		else if (showingDiary)
		{
			ContAnimator.DelayedClosePanel(false, true);
		}
	}
}
