/*
 * Configures, creates or removes an InventoryItemPlace component on an object resolved by ID when
 * the node finishes. Depending on newInventoryItemPlace, it either adds a fresh component,
 * optionally keeping the object's layer, or uses the one already present. It then copies the item,
 * stage flag, graphical logic handler and event name into that component. If removeWholeComponent
 * is set, it destroys the component afterward. An unresolved object ID makes the node do nothing
 * and still leave through S1, without logging.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Inventory;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "InventoryPlaceComponent", CategoryName = Categories.Physics, Height = 265, Width = 200, colorR = 100, colorG = 255, colorB = 100, isEventVerifer = false)]
    public class InventoryPlaceComponent : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "ObjectToChange")]
        private ObjectID objectToChange;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "NewInventoryItemPlace")]
        private bool newInventoryItemPlace;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "DontOverrideLayer")]
        private bool dontOverrideLayer;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Object, FieldName = "itemToPlace")]
        private InventoryObject itemToPlace;               

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "sendToCurrentStage")]
        private bool sendToCurrentStage;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.ObjectID, FieldName = "graphicalLogicHandler ID")]
        private ObjectID graphicalLogicHandlerID;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.String, FieldName = "eventName")]
        private string eventName;

        [SerializeField]
        [GUILogicField(GUIType = GUIType.Boolean, FieldName = "RemoveComponent")]
        private bool removeWholeComponent;

        [SerializeField]
        private List<LogicTransition> slotOut1 = new List<LogicTransition>();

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

        public override string GetHelpString()
        {
            return string.Empty;
        }        

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.objectToChange);
            if (idComponent != null)
            {
                InventoryItemPlace inventoryItemPlace;
                if(this.newInventoryItemPlace)
                {
                    int layer = 0;
                    // The layer is read before AddComponent and written back after it, so the
                    // object keeps the layer it had before the add even if adding the component
                    // changes it.
                    if(this.dontOverrideLayer)
                    {
                        layer = idComponent.gameObject.layer;
                    }
                    inventoryItemPlace = idComponent.gameObject.AddComponent<InventoryItemPlace>();
                    if(this.dontOverrideLayer)
                    {
                        idComponent.gameObject.layer = layer;
                    }
                }
                else
                {
                    // GetComponent returns null when the object has no such component, and the
                    // configuration block below is then skipped.
                    inventoryItemPlace = idComponent.GetComponent<InventoryItemPlace>();                    
                }
                if(inventoryItemPlace != null)
                {
                    // All settings are replaced on each run, so an empty or null eventName
                    // overwrites the previous one.
                    inventoryItemPlace.ItemToPlace = this.itemToPlace;
                    inventoryItemPlace.sendToCurrentStage = this.sendToCurrentStage;
                    // An ID that resolves to no component makes gs null, and the handler is then
                    // cleared.
                    if(this.graphicalLogicHandlerID != null)
                    {
                        IdentifiableComponent gs = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.graphicalLogicHandlerID);
                        // An object that resolves but carries no GraphicalLogicHandler also leaves
                        // the field null, through GetComponent.
                        inventoryItemPlace.graphicalLogicHandler = gs != null ? gs.GetComponent<GraphicalLogicHandler>() : null;
                    }
                    else
                    {
                        inventoryItemPlace.graphicalLogicHandler = null;
                    }
                    inventoryItemPlace.eventName = this.eventName;
                }
                if(this.removeWholeComponent)
                {
                    // Unity's Destroy defers removal until the end of the current frame, so the
                    // component still exists for the rest of this frame.
                    GameObject.Destroy(inventoryItemPlace);
                }
            }
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            InventoryPlaceComponent node = base.MakeCopyOfLogicNode(typeof(InventoryPlaceComponent)) as InventoryPlaceComponent;
            // The transition list is shared by reference with the copy.
            node.slotOut1 = this.slotOut1;            
            node.objectToChange = this.objectToChange;
            node.newInventoryItemPlace = this.newInventoryItemPlace;
            node.dontOverrideLayer = this.dontOverrideLayer;
            node.itemToPlace = this.itemToPlace;            
            node.sendToCurrentStage = this.sendToCurrentStage;
            node.graphicalLogicHandlerID = this.graphicalLogicHandlerID;
            node.eventName = this.eventName;
            node.removeWholeComponent = this.removeWholeComponent;            
            return node;
        }
    }
}
