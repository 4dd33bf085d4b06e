/*
 * Keeps the player's inventory as an ordered list whose positions are the UI slot indices, and
 * handles three flows on it. Adding, removing or swapping items raises InventoryChanged and can
 * open the item info panel. Dragging from a slot shows the sprite through ItemInHandManager and
 * locks stage movement until the drag ends, either on an InventoryItemPlace or anywhere else.
 * Showing an item instantiates or reactivates its prefab at positionShowInventory, switches
 * StageManager to that item's stage with the inventory camera on, and StopShowItem returns to the
 * stage recorded when the first item was shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace FENTATRA.House.Core.Managers
{
    public class InventoryManager : FENTATRA.General.DesingPatterns.MonoSingleton<InventoryManager>
    {
        #region Fields

        /// <summary>
        /// Prefix of the signal sent to the current StageControl when a drag starts; the item's
        /// name is appended, so an item named "Key" sends "BeginDrag-Key".
        /// </summary>
        private static readonly string BEGIN_DRAG_EVENT = "BeginDrag-";
        /// <summary>
        /// Prefix of the matching signal sent when the drag ends, for example "EndDrag-Key".
        /// </summary>
        private static readonly string END_DRAG_EVENT = "EndDrag-";

        public delegate void InventoryManagerEvent();

        /// <summary>
        /// Slot order: the item at index i is the one shown in slot i, so
        /// GetInventoryObjectyInSlot, ShowItemInSlot and the sprite getters all index into this
        /// list.
        /// </summary>
        private List<FENTATRA.House.Core.Inventory.InventoryObject> currentItems = new List<FENTATRA.House.Core.Inventory.InventoryObject>();

        public event InventoryManagerEvent InventoryChanged;

        public event InventoryManagerEvent InventoryStartShowItem;

        public event InventoryManagerEvent InventoryStopShowItem;

        /// <summary>
        /// Item whose stage is currently displayed in the inspection view, or null when the normal
        /// game view is active; ShowItem and StopShowItem set and clear it.
        /// </summary>
        private FENTATRA.House.Core.Inventory.InventoryObject currentlyShowing;
        /// <summary>
        /// Scene instance created for the shown item; it is destroyed on hide unless the item keeps
        /// its instance in notDestroyPrefabOnHide mode.
        /// </summary>
        private UnityEngine.GameObject instanceOfCurrentlyShowingObject;
        /// <summary>
        /// Stage that was active before the first item was shown; switching between items keeps it,
        /// so StopShowItem always returns to the game stage rather than to a previous item.
        /// </summary>
        private FENTATRA.House.Core.Graphs.Stage.StageControl previousMainGameStageControl;
        /// <summary>
        /// Item being dragged from a slot; non-null blocks new drags and blocks ShowItem until
        /// OnEndDrag clears it.
        /// </summary>
        private FENTATRA.House.Core.Inventory.InventoryObject currentlyDragging;

        /// <summary>
        /// Camera enabled only while an item is being inspected, through handleCameras.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.Camera inventoryCamera;

        /// <summary>
        /// Parent and spawn point for the shown item's instance and for the reflection probe made
        /// in Init.
        /// </summary>
        [UnityEngine.Header("Showing item")]
        [UnityEngine.SerializeField]
        public UnityEngine.Transform positionShowInventory;

        /// <summary>
        /// Cubemap applied to the reflection probe in Init; refreshReflectionProbe can replace it
        /// later.
        /// </summary>
        [UnityEngine.SerializeField]
        public UnityEngine.Cubemap CubemapInInventory;

        [UnityEngine.Header("PanelPickItem")]
        [UnityEngine.SerializeField]
        public FENTATRA.House.Core.UI.ControlAnimator controlAnimator;

        /// <summary>
        /// Audio item keys below are passed to AudioManager.PlayAudioSound when showing, hiding,
        /// combining and taking items.
        /// </summary>
        [UnityEngine.SerializeField]
        private string OpenInventoryAudioItem = "ui_inv_click_S";

        [UnityEngine.SerializeField]
        private string CloseInventoryAudioItem = "ui_inv_leave_S";

        [UnityEngine.SerializeField]
        private string CombineItemAudioItem = "ui_item_combine_S";

        [UnityEngine.SerializeField]
        private string TakeItemAudioItem = "ui_item_take_S";

        /// <summary>
        /// Image on the info panel that shows the sprite of a newly added or combined item.
        /// </summary>
        [UnityEngine.SerializeField]
        private Image invObjectImage;

        /// <summary>
        /// Title text for the panel when an item is added as new; the completed key is used when
        /// newItem is false.
        /// </summary>
        [UnityEngine.SerializeField]
        private FENTATRA.General.Language.LocalisationKey LocalisationKeyForNewItem;

        [UnityEngine.SerializeField]
        private FENTATRA.General.Language.LocalisationKey LocalisationKeyForCompletedItem;

        public FENTATRA.General.Language.LocalisationKey BBTBadItemInsert;


        public ReflectionProbe InvRP
        {
            get
            {
                return invRP;
            }
        }

        /// <summary>
        /// Only created in play mode by Init, so it stays null in the editor and
        /// refreshReflectionProbe needs Init to have run first.
        /// </summary>
        private ReflectionProbe invRP;

        [UnityEngine.SerializeField]
        private AchievementIDHolder achieHoarder;

        #endregion

        #region Properties

        public int CurrentItemsCount { get { return currentItems.Count; } }

        public FENTATRA.House.Core.Inventory.InventoryObject CurrentlyShowing
        {
            get { return currentlyShowing; }
            private set { currentlyShowing = value; }
        }

        /// <summary>
        /// True from a successful OnBeginDrag until the matching OnEndDrag.
        /// </summary>
        public bool draggingObject { get { return currentlyDragging != null; } }

        public bool IsShowingItem { get { return currentlyShowing != null; } }

        #region Public
        #endregion

        #region Private

        #endregion

        #endregion

        #region Main_Methods

        public override void Init()
        {
            base.Init();

            // Runs only in play mode so no camera changes or probe objects are made while editing.
            if (Application.isPlaying)
            {
                // The inventory view starts hidden, with the game camera drawing its skybox.
                handleCameras(false);

                // A custom-mode probe using a fixed cubemap gives inspected items their
                // reflections without baking the scene; box projection with a unit size keeps the
                // projection local to the show point.
                GameObject gO = new GameObject("InventoryReflProbe", typeof(ReflectionProbe));
                invRP = gO.GetComponent<ReflectionProbe>();

                invRP.hdr = false;
                invRP.mode = UnityEngine.Rendering.ReflectionProbeMode.Custom;
                invRP.boxProjection = true;
                invRP.customBakedTexture = CubemapInInventory;
                invRP.size = FENTATRA.General.Helpers.GeneralMath.VECTOR3_ONE;

                // Parenting at local zero makes the probe sit exactly where items are shown.
                gO.transform.SetParent(positionShowInventory);
                gO.transform.localPosition = FENTATRA.General.Helpers.GeneralMath.VECTOR3_ZERO;
            }

        }

        /// <summary>
        /// Swaps the cubemap used for reflections on inspected items; invRP must already exist.
        /// </summary>
        public void refreshReflectionProbe(Cubemap cubeMap)
        {
            invRP.customBakedTexture = cubeMap;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion

        #region Inventory Control

        /// <summary>
        /// Starts a drag from a slot and returns the dragged item, or null when a drag is already
        /// running, no stage is active or the slot is empty or out of range.
        /// </summary>
        public FENTATRA.House.Core.Inventory.InventoryObject OnBeginDrag(int slot)
        {
            FENTATRA.House.Core.Inventory.InventoryObject io = null;

            if (currentlyDragging == null && FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.Managers.StageManager>.Instance().GetCurrentStageControl() != null)
            {
                FENTATRA.House.Core.Inventory.InventoryObject temp = GetInventoryObjectyInSlot(slot);
                if (temp != null)
                {
                    currentlyDragging = temp;
                    io = temp;

                    // Main code
                    if (currentlyDragging.InventorySlotTextureOverride != null)
                    {
                        ItemInHandManager.Instance().HandlingItem_Show(currentlyDragging.InventorySlotTextureOverride);
                    }
                    else
                    {
                        ItemInHandManager.Instance().HandlingItem_Show(currentlyDragging.InventorySlotTexture);
                    }

                    // Lets the current stage react to the drag start, for example by enabling drop
                    // targets.
                    FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.Managers.StageManager>.Instance().GetCurrentStageControl().OnReceiveSignal(
                            this,
                            InventoryManager.BEGIN_DRAG_EVENT + temp.name
                        );

                    // Stage movement stays locked during the drag; OnEndDrag unlocks it once on
                    // each of its two paths.
                    FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance().lockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
                }
            }

            return io;
        }

        /// <summary>
        /// Moves the hand image only for the item that OnBeginDrag returned, so stale callbacks for
        /// other items are ignored.
        /// </summary>
        public void OnDrag(Vector2 pos, FENTATRA.House.Core.Inventory.InventoryObject io)
        {
            if (currentlyDragging == io && io != null)
            {
                ItemInHandManager.Instance().UpdateHandling(pos);
            }
        }

        /// <summary>
        /// Ends the drag of io; nothing happens, and the lock stays, unless io is the item being
        /// dragged and a stage is active. go is the object under the pointer and endDragInSlot true
        /// means the item was released back over the inventory.
        /// </summary>
        public void OnEndDrag(FENTATRA.House.Core.Inventory.InventoryObject io, UnityEngine.GameObject go, bool endDragInSlot)
        {
            bool correctlyDropped = false;
            if (currentlyDragging == io && io != null && FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.Managers.StageManager>.Instance().GetCurrentStageControl() != null)
            {
                FENTATRA.House.Core.Inventory.InventoryItemPlace iip = null;
                // Main code
                if (endDragInSlot == false)
                {
                    // Only a released object carrying an InventoryItemPlace counts as a drop; any
                    // other object or null falls through to the unlock below.
                    if (go != null)
                    {
                        iip = go.GetComponent<FENTATRA.House.Core.Inventory.InventoryItemPlace>();
                    }

                    if (iip != null)
                    {
                        // The unlock happens before the place is signalled, so whatever
                        // SendSignalIfCorrect triggers, such as a stage change, runs with movement
                        // already allowed.
                        FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);

                        correctlyDropped = true;

                        iip.SendSignalIfCorrect(currentlyDragging);
                    }
                }
                // Drag state is cleared before the end signal, so listeners of "EndDrag-" already
                // see draggingObject as false.
                currentlyDragging = null;
                ItemInHandManager.Instance().HandlingItem_StopShow();

                if (!correctlyDropped)
                {
                    FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
                }
                FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.Managers.StageManager>.Instance().GetCurrentStageControl().OnReceiveSignal(
                        this,
                        InventoryManager.END_DRAG_EVENT + io.name
                    );
            }
        }

        /// <summary>
        /// Pointer entered a target that accepts io: the hand image is shown at full tint if io is
        /// the dragged item.
        /// </summary>
        public void PEnter(FENTATRA.House.Core.Inventory.InventoryObject io, Vector2 pos)
        {
            if (currentlyDragging == io && io != null)
            {
                ItemInHandManager.Instance().HandlingItem_CorrectUse(pos);
            }
        }
        /// <summary>
        /// Same as PEnter for targets that accept several items; a null list never matches.
        /// </summary>
        public void PEnterMultiple(List<FENTATRA.House.Core.Inventory.InventoryObject> ios, Vector2 pos)
        {
            if (currentlyDragging != null && ios != null && ios.Contains(currentlyDragging))
            {
                ItemInHandManager.Instance().HandlingItem_CorrectUse(pos);
            }
        }
        /// <summary>
        /// Always drops back to the dimmed tint, whatever is being dragged.
        /// </summary>
        public void PExit()
        {
            ItemInHandManager.Instance().HandlingItem_NotCorrectUse();
        }

        /// <summary>
        /// Bounds-checked lookup: slots below zero or past the last item return null instead of
        /// throwing.
        /// </summary>
        private FENTATRA.House.Core.Inventory.InventoryObject GetInventoryObjectyInSlot(int slot)
        {
            if (slot < 0)
            { return null; }

            if (slot >= currentItems.Count)
            { return null; }

            return currentItems[slot];
        }

        /// <summary>
        /// No bounds check here or in IsItemIncompleted; index must be in 0..CurrentItemsCount-1.
        /// </summary>
        public Sprite GetItemSprite(int index)
        {
            Sprite s;
            if (currentItems[index].InventorySlotTextureOverride != null)
            {
                s = currentItems[index].InventorySlotTextureOverride;
            }
            else
            {
                s = currentItems[index].InventorySlotTexture;
            }
            return s;
        }

        public bool IsItemIncompleted(int index)
        {
            return currentItems[index].IncompleteItem;
        }

        /// <summary>
        /// False for any slot out of range; otherwise compares references, so it is false for a
        /// different item in the slot.
        /// </summary>
        public bool IsInventoryObjectInSlot(FENTATRA.House.Core.Inventory.InventoryObject io, int slot)
        {
            bool value = false;
            if (slot < 0)
            { value = false; }
            else if (slot >= currentItems.Count)
            { value = false; }
            else
            { value = currentItems[slot] == io; }

            return value;
        }

        /// <summary>
        /// Adds InventoryObject to inventory and instantly shows an panel with information of the InventoryObject.
        /// </summary>
        /// <param name="invObject"> InventoryObject that will be instantiated </param>
        public bool AddToInventory(FENTATRA.House.Core.Inventory.InventoryObject invObject, bool showPanel = true, bool newItem = true)
        {
            bool value = false;
            if (invObject == null)
            {
                FENTATRA.General.Debugging.Logging.LogWarning("Wrong parameters AddToInventory", FENTATRA.General.Debugging.LoggingTagsEnum.INVENTORY);
            }
            else
            {
                if (currentItems.Contains(invObject))
                {
                    FENTATRA.General.Debugging.Logging.LogWarning("Item: " + invObject.name + " already in inventory!", FENTATRA.General.Debugging.LoggingTagsEnum.INVENTORY);
                }
                else
                {
                    currentItems.Add(invObject);

                    value = true;

                    // The panel must come before InventoryChanged; with showPanel false both the
                    // panel and the take sound are skipped, which adds the item silently.
                    showInventoryPanel(invObject, newItem, showPanel);

                    // Exact comparison: the achievement fires on the add that makes the count go
                    // from four to five, and not on later adds, because swaps never change the
                    // count.
                    if (CurrentItemsCount == 5)
                    {
                        if (FENTATRA.General.DesingPatterns.MonoSingleton<AchievementManager>.Instance() != null)
                        {
                            FENTATRA.General.DesingPatterns.MonoSingleton<AchievementManager>.Instance().UnlockAchievement(achieHoarder.AchievementID);
                        }
                    }

                    if (InventoryChanged != null)
                    {
                        InventoryChanged();
                    }

                    if (showPanel)
                    {
                        FENTATRA.General.DesingPatterns.MonoSingleton<AudioManager>.Instance().PlayAudioSound(TakeItemAudioItem);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Remove InventoryObject from inventory and instantly calls the exit of InventoryObject if it was selected.
        /// </summary>
        /// <param name="invObject"> InventoryObject that will be removed </param>
        public bool RemoveFromInventory(FENTATRA.House.Core.Inventory.InventoryObject invObject, bool removeFromScene = true)
        {
            bool value = false;
            if (invObject == null)
            {
                FENTATRA.General.Debugging.Logging.LogWarning("Wrong parameters RemoveFromInventory", FENTATRA.General.Debugging.LoggingTagsEnum.INVENTORY);
            }
            else
            {
                // Only items that keep their instance across hides need their scene object
                // destroyed here; other items have none left once they are hidden.
                if (invObject.notDestroyPrefabOnHide && invObject.instantiatePrefab != null)
                {
                    if (removeFromScene)
                    {
                        if (currentlyShowing == invObject)
                        {
                            // Hides the item first when it is on display, which restores the
                            // previous stage before its object is destroyed.
                            StopShowItem();
                        }

                        // Checked again because StopShowItem does nothing when UseInventory
                        // control is locked; in that case the object is still on display and is
                        // kept.
                        if (currentlyShowing != invObject)
                        {
                            GameObject.Destroy(invObject.instantiatePrefab);
                        }
                    }
                }

                value = currentItems.Remove(invObject);
                
                if (value && InventoryChanged != null)
                {
                    InventoryChanged();
                }
            }

            return value;
        }

        /// <summary>
        /// Fills the pick-up panel; skipped while LoadingGameManager is in its load phase so items
        /// restored during loading open no panels.
        /// </summary>
        private void showInventoryPanel(FENTATRA.House.Core.Inventory.InventoryObject invObject, bool newItem = true, bool showPanel = true)
        {
            if (showPanel)
            {
                if (FENTATRA.General.DesingPatterns.MonoSingleton<LoadingGameManager>.Instance().InLoadPhase == false)
                {
                    // Uses the base slot sprite, not the override that slot icons prefer; the
                    // previous sprite stays if the item has none.
                    if (invObject.InventorySlotTexture != null)
                    {
                        invObjectImage.sprite = invObject.InventorySlotTexture;
                    }


                    if (invObject.InventoryObjectLocalisationKey != null)
                    {
                        // Content text is set and the panel opened first; the title set below then
                        // reflects newItem.
                        showPanelWithText(invObject.InventoryObjectLocalisationKey);
                    }

                    if (newItem)
                    {
                        controlAnimator.changeTextKey(controlAnimator.UITexts[(int)FENTATRA.House.Core.UI.ControlAnimator.UITextEnum.Title], LocalisationKeyForNewItem);
                    }
                    else
                    {
                        controlAnimator.changeTextKey(controlAnimator.UITexts[(int)FENTATRA.House.Core.UI.ControlAnimator.UITextEnum.Title], LocalisationKeyForCompletedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Whether the panel is closed or already open, the content text is replaced and the open
        /// animation requested; a null key does nothing.
        /// </summary>
        public void showPanelWithText(FENTATRA.General.Language.LocalisationKey item)
        {
            if (item != null)
            {
                if (controlAnimator.panelInClosedState())
                {
                    controlAnimator.changeTextKey(controlAnimator.UITexts[(int)FENTATRA.House.Core.UI.ControlAnimator.UITextEnum.Content], item);
                    controlAnimator.OpenAnimationPanel(true);
                }
                else
                {
                    controlAnimator.changeTextKey(controlAnimator.UITexts[(int)FENTATRA.House.Core.UI.ControlAnimator.UITextEnum.Content], item);
                    controlAnimator.OpenAnimationPanel(true);
                }
            }
        }

        /// <summary>
        /// Acts only when the panel is active and not already closed; coroutines on this manager
        /// are stopped before the delayed close is started.
        /// </summary>
        public void hidePanel()
        {
            if (controlAnimator.panelIsActive())
            {
                if (controlAnimator.panelInClosedState() == false)
                {
                    base.StopAllCoroutines();
                    controlAnimator.DelayedClosePanel(false, true);
                }
            }
        }

        /// <summary>
        /// Replaces the first occurrence of itemToSwap in its own slot, keeping the slot order.
        /// Returns false for null arguments, identical items, or when itemToSwap is not in the
        /// inventory; only a success fires the event and plays the combine sound, even with
        /// showPanel false.
        /// </summary>
        public bool SwapItemForAnotherItem(FENTATRA.House.Core.Inventory.InventoryObject itemToSwap, FENTATRA.House.Core.Inventory.InventoryObject forThisNewOne, bool newItem = false, bool showPanel = true)
        {
            bool value = false;
            if (itemToSwap == null || forThisNewOne == null || itemToSwap == forThisNewOne)
            {
                FENTATRA.General.Debugging.Logging.LogWarning("Wrong parameters SwapItemForAnotherItem", FENTATRA.General.Debugging.LoggingTagsEnum.INVENTORY);
            }
            else
            {
                int index = 0;

                while (index < currentItems.Count)
                {
                    if (currentItems[index] == itemToSwap)
                    {
                        currentItems[index] = forThisNewOne;
                        value = true;

                        showInventoryPanel(forThisNewOne, newItem, showPanel);

                        if (InventoryChanged != null)
                        {
                            InventoryChanged();
                        }

                        FENTATRA.General.DesingPatterns.MonoSingleton<AudioManager>.Instance().PlayAudioSound(CombineItemAudioItem);

                        break;
                    }
                    index++;
                }
            }

            return value;
        }

        /// <summary>
        /// Copies the current stage's camera module values into the new item's stage defaults, so
        /// its view opens with the camera where the old item left it, then shows it. Both prefabs
        /// need a StageControl, and since ShowItem requires the item in the inventory, the swap
        /// must have happened first.
        /// </summary>
        public void SetNewItemStage(FENTATRA.House.Core.Inventory.InventoryObject itemToSwap, FENTATRA.House.Core.Inventory.InventoryObject forThisNewOne)
        {
            FENTATRA.House.Core.Graphs.Stage.StageControl itemToSwapSC = itemToSwap.InventoryObjectPrefab.GetComponent<FENTATRA.House.Core.Graphs.Stage.StageControl>();
            FENTATRA.House.Core.Graphs.Stage.StageControl forThisNewOneSC = forThisNewOne.InventoryObjectPrefab.GetComponent<FENTATRA.House.Core.Graphs.Stage.StageControl>();

            forThisNewOneSC.ControledStage.defaultInternalValuesForCamerModule = StageManager.Instance().GetCurrentStageControl().ControledStage.StageCameraModule.InternalModuleValues;

            ShowItem(forThisNewOne);
        }

        /// <summary>
        /// An invalid slot yields null, which ShowItem rejects with a warning.
        /// </summary>
        public bool ShowItemInSlot(int slot)
        {
            FENTATRA.House.Core.Inventory.InventoryObject ioInSlot = GetInventoryObjectyInSlot(slot);
            return ShowItem(ioInSlot);
        }

        /// <summary>
        /// While the inventory camera is on, the game camera clears only depth instead of drawing
        /// its skybox; skybox clearing returns when the camera is turned off.
        /// </summary>
        public void handleCameras(bool enabled)
        {
            inventoryCamera.gameObject.SetActive(enabled);

            if (CameraManager.Instance().GameCamera != null)
            {
                if (enabled)
                {
                    CameraManager.Instance().GameCamera.clearFlags = CameraClearFlags.Depth;
                }
                else
                {
                    CameraManager.Instance().GameCamera.clearFlags = CameraClearFlags.Skybox;
                }

                CameraManager.Instance().refreshPlaneFitter();
            }
        }

        /// <summary>
        /// Shows an item only when it differs from the current one, is in the inventory, no drag is
        /// running, the raycaster is not controlling an object, a stage is active and UseInventory
        /// control is allowed.
        /// </summary>
        public bool ShowItem(FENTATRA.House.Core.Inventory.InventoryObject invObject)
        {
            bool value = false;
            if (invObject == null)
            {
                FENTATRA.General.Debugging.Logging.LogWarning("Wrong parameters ShowItem", FENTATRA.General.Debugging.LoggingTagsEnum.INVENTORY);
            }
            else if (currentlyShowing != invObject && FENTATRA.General.DesingPatterns.PhysicRaycasterSingleton<FENTATRA.General.InputControl.PhysicRayCaster>.Instance().isAOUnderControl() == false && draggingObject == false && StageManager.Instance().GetCurrentStageControl() != null && LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.UseInventory) && currentlyShowing != invObject && currentItems.Contains(invObject))
            {
                // Switching from one inspected item to another: the old object is hidden or
                // destroyed, and the last SetNewStage argument differs from the first-show path.
                if (instanceOfCurrentlyShowingObject != null || currentlyShowing != null)
                {
                    FENTATRA.General.DesingPatterns.MonoSingleton<CameraManager>.Instance().DeAttachFocalPoint();

                    if (!currentlyShowing.notDestroyPrefabOnHide)
                    {
                        UnityEngine.Object.Destroy(instanceOfCurrentlyShowingObject.gameObject);
                    }
                    else
                    {
                        currentlyShowing.instantiatePrefab.SetActive(false);
                    }


                    FENTATRA.House.Core.Graphs.Stage.StageControl sCont = instantiateNewItem(invObject);
                    CameraManager.Instance().HousePostEffect.enabled = false;
                    handleCameras(true);

                    if (InventoryStartShowItem != null)
                    {
                        InventoryStartShowItem();
                    }

                    // previousMainGameStageControl is left untouched here, so closing still
                    // returns to the game stage.
                    StageManager.Instance().SetNewStage(sCont, false, false, true);
                }
                else
                {
                    // Check if a power is activated
                    if (PowersManager.Instance(true) != null)
                    {
                        if (PowersManager.Instance().PowerActive)
                        {
                            PowersManager.Instance().reverseCurrentActivePower();
                        }
                    }

                    FENTATRA.House.Core.Graphs.Stage.StageControl sCont = instantiateNewItem(invObject);
                    previousMainGameStageControl = StageManager.Instance().GetCurrentStageControl();
                    CameraManager.Instance().HousePostEffect.enabled = false;
                    handleCameras(true);

                    if (InventoryStartShowItem != null)
                    {
                        InventoryStartShowItem();
                    }

                    StageManager.Instance().SetNewStage(sCont, false, false, false);
                    AudioManager.Instance().Pause3DAmbientSounds();
                    CameraManager.Instance().CameraMovementAudioSource.Stop();
                    AudioManager.Instance().PlayAudioSound(OpenInventoryAudioItem);
                }
                
            }

            return value;
        }

        /// <summary>
        /// Sets currentlyShowing and returns the item's initial stage, already initialised, looked
        /// up by InitStageID through ComponentsManager.
        /// </summary>
        private FENTATRA.House.Core.Graphs.Stage.StageControl instantiateNewItem(FENTATRA.House.Core.Inventory.InventoryObject invObject)
        {
            currentlyShowing = invObject;

            // A new instance is made unless the item keeps its instance and one exists; for such
            // an item the first show instantiates and later shows just reactivate it.
            if (!currentlyShowing.notDestroyPrefabOnHide || invObject.instantiatePrefab == null)
            {
                instanceOfCurrentlyShowingObject = GameObject.Instantiate(currentlyShowing.InventoryObjectPrefab, positionShowInventory.position, Quaternion.Euler(currentlyShowing.StartRotation));
                // Stored on the item so later shows and RemoveFromInventory can find its scene
                // object.
                invObject.instantiatePrefab = instanceOfCurrentlyShowingObject;
            }
            else
            {
                invObject.instantiatePrefab.SetActive(true);
            }


            FENTATRA.House.Core.Graphs.Stage.StageControl sCont = (ComponentsManager.Instance().TryGetIDComponent(currentlyShowing.InitStageID) as FENTATRA.House.Core.Graphs.Stage.StageControl);
            sCont.PerformInit();

            return sCont;
        }

        /// <summary>
        /// Does nothing when UseInventory control is locked or nothing is shown; otherwise it
        /// undoes ShowItem in reverse.
        /// </summary>
        public void StopShowItem()
        {
            if (LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.UseInventory))
            {
                if (currentlyShowing != null)
                {
                    FENTATRA.General.DesingPatterns.MonoSingleton<CameraManager>.Instance().DeAttachFocalPoint();

                    if (!currentlyShowing.notDestroyPrefabOnHide)
                    {
                        UnityEngine.Object.Destroy(instanceOfCurrentlyShowingObject.gameObject);
                    }
                    else
                    {
                        currentlyShowing.instantiatePrefab.SetActive(false);
                    }

                    instanceOfCurrentlyShowingObject = null;

                    // The stage is restored before the fields are cleared, using the stage
                    // recorded on the first show.
                    StageManager.Instance().SetNewStage(previousMainGameStageControl, false, false, false);

                    currentlyShowing = null;
                    previousMainGameStageControl = null;

                    // Re-enables the house post effect and the skybox on the game camera that
                    // ShowItem turned off.
                    CameraManager.Instance().HousePostEffect.enabled = true;
                    handleCameras(false);

                    if (InventoryStopShowItem != null)
                    {
                        InventoryStopShowItem();
                    }
                    AudioManager.Instance().UnPause3DAmbientSounds();
                    AudioManager.Instance().PlayAudioSound(CloseInventoryAudioItem);
                }
            }

        }

        #endregion

        /// <summary>
        /// Raises InventoryChanged without changing the list, for listeners that need to redraw.
        /// </summary>
        public void ManualEventInventoryChanged()
        {
            if (InventoryChanged != null)
                InventoryChanged();
        }

    }
}
