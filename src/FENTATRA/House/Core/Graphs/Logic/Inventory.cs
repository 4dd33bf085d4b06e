/*
 * Performs one inventory operation through InventoryManager. For adding or swapping items it keeps
 * reporting a non-zero NodeDuration until the item panel is dismissed. NodeExecutionStart resets
 * the wait state and starts the chosen operation. NodeExecutionUpdate accumulates time and
 * subscribes to global click and right-click events once the panel is open or five seconds pass. A
 * click outside the pause menu sets breakDurationCondition, which drops NodeDuration from 999999
 * to 0. NodeExecutionFinish unsubscribes the handlers and, for swaps, records the new item stage.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Inventory;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "Inventory", CategoryName = Categories.Core, Height = 120, Width = 350, colorR = 160, colorG = 255, colorB = 10, isEventVerifer = false)]
    public class Inventory : BaseLogicNode
    {
        [SerializeField]
        private InventoryObject inventoryObject;

        /// <summary>
        /// Target of the swap operations, and passed with the first object to SetNewItemStage at
        /// finish.
        /// </summary>
        [SerializeField]
        private InventoryObject secondInventoryObject;

        /// <summary>
        /// Removed from the inventory only by SwapRemoveItem and SwapCompleteIncomplete, always
        /// with true for scene removal regardless of removeItemFromScene.
        /// </summary>
        [SerializeField]
        private InventoryObject thirdInventoryObject;

        [SerializeField]
        private InventoryOperationEnum operation;

        [SerializeField]
        private bool showItemPanel = true;

        /// <summary>
        /// Used only by RemoveItem; the swap variants pass true instead.
        /// </summary>
        [SerializeField]
        private bool removeItemFromScene = true;
        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

        /// <summary>
        /// Once true, NodeDuration returns 0. It is set by a click handler, or on the first update
        /// when showItemPanel is false.
        /// </summary>
        private bool breakDurationCondition;

        /// <summary>
        /// Prevents the click handlers from being subscribed more than once per run.
        /// </summary>
        private bool eventRegistered;

        /// <summary>
        /// Seconds after which the click handlers are subscribed even if the panel never reports
        /// its opened state.
        /// </summary>
        private float maxWaitingTime = 5f;
        private float totalTime;

        public override bool SlotIn1
        {
            get { return true; }
        }

        public override List<LogicTransition> SlotOut1
        {
            get
            {
                return this.slotOut1;
            }
            set
            {
                this.slotOut1 = value;
            }
        }

        public override float NodeDuration
        {
            get 
            {
                // Only the four panel-showing operations report a duration; RemoveItem, Show and
                // StopShow always return 0.
                if(this.operation == InventoryOperationEnum.AddItem
                   ||this.operation == InventoryOperationEnum.SwapItem ||
                   this.operation == InventoryOperationEnum.SwapRemoveItem ||
                   this.operation == InventoryOperationEnum.SwapCompleteIncomplete)
                {
                    // Also returns 0 while LoadingGameManager is in its load phase, so these
                    // operations report no wait during loading.
                    if(this.breakDurationCondition || MonoSingleton<LoadingGameManager>.Instance().InLoadPhase)
                    {
                        return 0f;
                    }
                    return 999999;
                }
                else
                {
                    return 0f;
                }
            }
        }        

        public override string GetHelpString()
        {
            return string.Empty;
        }

        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            // initValues runs only for the four waiting operations, so the others leave any
            // earlier wait state untouched.
            switch (this.operation)
            {
                case InventoryOperationEnum.AddItem:
                    this.initValues();
                    // AddItem alone resets the cursor to default before adding.
                    MonoSingleton<CursorManager>.Instance().Cursor_ShowDefault();
                    MonoSingleton<InventoryManager>.Instance().AddToInventory(this.inventoryObject, this.showItemPanel, true);
                    break;
                case InventoryOperationEnum.RemoveItem:
                    MonoSingleton<InventoryManager>.Instance().RemoveFromInventory(this.inventoryObject, this.removeItemFromScene);
                    break;
                case InventoryOperationEnum.SwapItem:
                    this.initValues();
                    MonoSingleton<InventoryManager>.Instance().SwapItemForAnotherItem(inventoryObject, secondInventoryObject, false, this.showItemPanel);
                    break;
                case InventoryOperationEnum.SwapRemoveItem:
                    this.initValues();
                    MonoSingleton<InventoryManager>.Instance().SwapItemForAnotherItem(inventoryObject, secondInventoryObject, false, this.showItemPanel);
                    MonoSingleton<InventoryManager>.Instance().RemoveFromInventory(this.thirdInventoryObject, true);
                    break;
                case InventoryOperationEnum.SwapCompleteIncomplete:
                    this.initValues();
                    MonoSingleton<InventoryManager>.Instance().SwapItemForAnotherItem(inventoryObject, secondInventoryObject, false, this.showItemPanel);
                    MonoSingleton<InventoryManager>.Instance().RemoveFromInventory(this.thirdInventoryObject, true);
                    break;
                case InventoryOperationEnum.Show:
                    MonoSingleton<InventoryManager>.Instance().ShowItem(inventoryObject);
                    break;
                case InventoryOperationEnum.StopShow:
                    MonoSingleton<InventoryManager>.Instance().StopShowItem();
                    break;
                default:
                    break;
            }
        }

        public override void NodeExecutionUpdate(float deltaTime)
        {            
            base.NodeExecutionUpdate(deltaTime);
            // Example: with deltaTime 0.5, totalTime is 5.0 after ten updates, which is not
            // greater than maxWaitingTime. After eleven updates it is 5.5, which triggers
            // subscription.
            this.totalTime += deltaTime;
            if (this.showItemPanel)
            {
                // && binds tighter than ||, so this reads as (panel opened and a waiting operation
                // and not registered) or (time over the limit and not registered). The timed
                // branch does not check the operation.
                if (MonoSingleton<InventoryManager>.Instance().controlAnimator.panelInOpenedState() && (this.operation == InventoryOperationEnum.AddItem
                   || this.operation == InventoryOperationEnum.SwapItem ||
                   this.operation == InventoryOperationEnum.SwapRemoveItem ||
                   this.operation == InventoryOperationEnum.SwapCompleteIncomplete )
                   && !eventRegistered || this.totalTime > this.maxWaitingTime && !eventRegistered)
                {
                    MonoSingleton<GlobalInputManager>.Instance().ClickedDown += this.Instance_ClickedDown;
                    MonoSingleton<GlobalInputManager>.Instance().RightClick += this.Instance_RightClicked;
                    eventRegistered = true;                    
                }
            }
            else
            {
                // Without the panel there is nothing to dismiss, so the wait ends on the first
                // update.
                this.breakDurationCondition = true;
            }
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            switch (this.operation)
            {
                case InventoryOperationEnum.SwapItem:
                case InventoryOperationEnum.SwapRemoveItem:
                case InventoryOperationEnum.SwapCompleteIncomplete:
                    // Unsubscribing here, before SetNewItemStage and the base finish, removes both
                    // click handlers as the node completes.
                    this.unHook();
                    MonoSingleton<InventoryManager>.Instance().SetNewItemStage(inventoryObject, secondInventoryObject);
                    break;
                case InventoryOperationEnum.AddItem:
                    this.unHook();
                    break;
                default:
                    break;
            }
            // Here the base finish runs last, after the handlers are removed, whereas the video
            // and persistence nodes call it first.
            base.NodeExecutionFinish();
            return NodeSlotEnum.S1;
        }

        private void unHook()
        {
            MonoSingleton<GlobalInputManager>.Instance().ClickedDown -= this.Instance_ClickedDown;
            MonoSingleton<GlobalInputManager>.Instance().RightClick -= this.Instance_RightClicked;
            // Cleared so that a later run of the same node can subscribe again.
            this.eventRegistered = false;
        }

        private void initValues()
        {
            this.breakDurationCondition = false;
            this.eventRegistered = false;
            this.totalTime = 0;
        }

        private void Instance_RightClicked()
        {
            this.breakExecutionNode();
        }

        private void Instance_ClickedDown()
        {
            this.breakExecutionNode();
        }

        private void breakExecutionNode()
        {
            // Clicks that arrive while the pause menu is showing are ignored and leave the wait
            // running.
            if (!MonoSingleton<PauseManager>.Instance().PauseMenuShowed)
            {
                this.breakDurationCondition = true;
                MonoSingleton<InventoryManager>.Instance().hidePanel();
            }
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            Inventory node = base.MakeCopyOfLogicNode(typeof(Inventory)) as Inventory;
            node.slotOut1 = this.slotOut1;
            node.inventoryObject = this.inventoryObject;
            node.secondInventoryObject = this.secondInventoryObject;
            node.thirdInventoryObject = this.thirdInventoryObject;
            node.operation = this.operation;
            node.showItemPanel = this.showItemPanel;            
            node.removeItemFromScene = this.removeItemFromScene;
            return node;
        }

        public enum InventoryOperationEnum
        {
            /// <summary>
            /// Member order fixes the stored integer values. SwapRemoveItem and
            /// SwapCompleteIncomplete sit after StopShow, so inserting members earlier would change
            /// which operation saved nodes perform.
            /// </summary>
            AddItem, RemoveItem, SwapItem, Show, StopShow, SwapRemoveItem, SwapCompleteIncomplete
        }
    }
}
