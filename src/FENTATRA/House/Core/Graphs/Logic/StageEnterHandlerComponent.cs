/*
 * This node adds, reuses or removes a StageEnterHandler component on one scene object, and pairs
 * that handler with the StageControl found on a second object. When it finishes, it resolves the
 * target object, picks the handler according to the NewStageEnterHandler flag, and pairs it if the
 * connected stage resolves. After that it optionally destroys the handler. Every branch returns
 * S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "StageEnterHandlerComponent", CategoryName = Categories.Physics, Height = 265, Width = 200, colorR = 100, colorG = 255, colorB = 100)]
    public class StageEnterHandlerComponent : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(FieldName = "ObjectToChange", GUIType = GUIType.ObjectID)]
        private ObjectID objectToChange = null;

        [SerializeField]
        [GUILogicField(FieldName = "NewStageEnterHandler", GUIType = GUIType.Boolean)]
        private bool newStageEnterHandler;

        [SerializeField]
        [GUILogicField(FieldName = "ConnectedStage", GUIType = GUIType.ObjectID)]
        private ObjectID connectedStage = null;

        [SerializeField]
        [GUILogicField(FieldName = "RemoveComponent", GUIType = GUIType.Boolean)]
        private bool removeWholeComponent = false;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;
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
            string returnString = string.Empty;

            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            IdentifiableComponent currentObject = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(objectToChange);

            if (currentObject != null)
            {
                // This stays null in two cases: the object has no handler and NewStageEnterHandler
                // is false, or NewStageEnterHandler is true but the object already has a handler.
                // In either case, the pairing and removal steps below do nothing.
                StageEnterHandler scriptStageEnterHandler = null;

                //add
                if(newStageEnterHandler)
                {
                    // This check keeps a second handler from being added. As a result, an object
                    // that already has a handler is neither paired nor removed while
                    // NewStageEnterHandler is true.
                    if (currentObject.GetComponent<StageEnterHandler>() == null)
                    {
                        scriptStageEnterHandler = currentObject.gameObject.AddComponent<StageEnterHandler>();
                    }
                }
                //use current
                else
                {
                    scriptStageEnterHandler = currentObject.GetComponent<StageEnterHandler>();
                }

                //this object is stageEnterER
                if (scriptStageEnterHandler != null)
                {
                    //search for stage connected to this ER
                    IdentifiableComponent stageConntected = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(connectedStage);

                    //if got one set neccesary vars
                    if(stageConntected!=null)
                    {
                        // If the connected object has no StageControl, GetComponent returns null
                        // and PairedStageControl is set to null. If connectedStage does not
                        // resolve at all, the existing pairing is kept.
                        scriptStageEnterHandler.PairedStageControl = stageConntected.GetComponent<StageControl>();
                    }
                }

                if(removeWholeComponent)
                {
                    if (scriptStageEnterHandler != null)
                    {
                        // Unity's Destroy removes the component at the end of the current frame,
                        // so the handler can still be reached until then.
                        GameObject.Destroy(scriptStageEnterHandler);
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            StageEnterHandlerComponent copy = base.MakeCopyOfLogicNode(typeof(StageEnterHandlerComponent)) as StageEnterHandlerComponent;

            copy.slotOut1 = this.slotOut1;
            // The target object ID, the connected stage ID and both flags are all carried over, so
            // the copy acts on the same objects.
            copy.objectToChange = this.objectToChange;
            copy.newStageEnterHandler = this.newStageEnterHandler;
            copy.connectedStage = this.connectedStage;
            copy.removeWholeComponent = this.removeWholeComponent;

            return copy;

        }
    }
}
