/*
 * Pushes a full set of playback settings into a HouseVideoPlayer component and tells it which
 * logic handlers to notify when a video finishes. NodeExecutionStart stores the handler running
 * the node. NodeExecutionFinish then builds the notification targets: either that stored handler
 * alone when sendToSelf is set, or every receiver ID that resolves to a LogicHandler.
 * SetVideoPlayer resolves the player object and writes clip, render mode, aspect ratio, loop flag,
 * finish signal and targets in one pass. Start must therefore run before Finish, and failed
 * lookups are logged rather than thrown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.CustomBehaviour;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "House Video Player Set", CategoryName = Categories.System, Height = 360, Width = 240, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class HouseVideoPlayerSet : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(Label = "House Video player ObjectID", GUIType = GUIType.ObjectID)]
        private ObjectID houseVideoPlayerObjectID;

        [SerializeField]
        [GUILogicField(Label = "Video clip", GUIType = GUIType.Object)]
        private VideoClip videoClip;

        [SerializeField]
        [GUILogicField(Label = "Render mode", GUIType = GUIType.Enum)]
        private HouseVideoPlayer.HouseVideoRenderMode renderMode;

        [SerializeField]
        [GUILogicField(Label = "Aspect Ratio", GUIType = GUIType.Enum)]
        private VideoAspectRatio aspectRatio = VideoAspectRatio.Stretch;

        [SerializeField]
        [GUILogicField(Label = "Is in loop", GUIType = GUIType.Boolean)]
        private bool isInLoop;

        [SerializeField]
        [GUILogicField(Label = "Video finished event signal", GUIType = GUIType.String)]
        private string eventSignal = string.Empty;

        [SerializeField]
        [GUILogicField(Label = "Send to self", GUIType = GUIType.Boolean, ID = 1)]
        private bool sendToSelf = true;

        [SerializeField]
        [GUILogicField(FieldName = "Signal receivers", GUIType = GUIType.ListObjectIDs, DepedencyANDNeg = 1)]
        private ObjectIDListForLogicNode listOfRecievers = new ObjectIDListForLogicNode();

        /// <summary>
        /// Written in NodeExecutionStart and read in NodeExecutionFinish. It stays null until start
        /// has run, and the send-to-self path would then hand the player a one-element array
        /// holding null.
        /// </summary>
        private LogicHandler storedLogicHandler;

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
            return
"Description: Logic noda nastavujuca komponent HouseVideoPlayer.\n\n" +
"Params: ObjuecID - id gameobjectu na ktorom je komponent HouseVideoPlayer. Ostatne parametre sa nastavuju do komponentu HouseVideoPlayer.\n\n" +
"In:  N/A.\n\n" +
"Out:  N/A.\n\n" +
"Duration: N/A.\n\n";
        }

        public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
        {            
            base.NodeExecutionStart(timeStart, signalINFlags, logic);
            // Captures the calling handler so the send-to-self path can name it as the finish
            // target later.
            this.storedLogicHandler = logic;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();
            if (this.sendToSelf)
            {
                // Example: with sendToSelf true, the player receives an array of exactly one
                // handler, the one that started this node.
                this.SetVideoPlayer(new LogicHandler[] { this.storedLogicHandler });
            }
            else
            {
                List<LogicHandler> receivers = new List<LogicHandler>();
                for (int i = 0; i < this.listOfRecievers.List.Count; i++)
                {
                    if (this.listOfRecievers.List[i] != null)
                    {                        
                        IdentifiableComponent receiver = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.listOfRecievers.List[i]);
                        // An ID that resolves to nothing gives null, and the as cast of null is
                        // also null. Unregistered IDs and non-LogicHandler components therefore
                        // both end up in the error branch.
                        LogicHandler logicHandler = receiver as LogicHandler;
                        if (logicHandler != null)
                        {
                            receivers.Add(logicHandler);
                        }
                        else
                        {
                            Logging.LogError("Receiver is not LogicHandler");
                        }
                    }
                }
                // An empty or fully unresolved receiver list yields a zero-length array, which
                // still replaces the player's previous targets.
                this.SetVideoPlayer(receivers.ToArray());
            }
            return NodeSlotEnum.S1;
        }

        private void SetVideoPlayer(LogicHandler[] logicHandlers)
        {
            // The receiver array is already built when this lookup runs, so if the player cannot
            // be found, that array is simply discarded.
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.houseVideoPlayerObjectID);
            if (idComponent != null)
            {
                HouseVideoPlayer houseVideoPlayer = idComponent.GetComponent<HouseVideoPlayer>();
                if (houseVideoPlayer != null)
                {
                    // All six settings are written unconditionally on every run, so the node
                    // overwrites the player's whole configuration rather than merging with what it
                    // held.
                    houseVideoPlayer.VideoClip = this.videoClip;
                    houseVideoPlayer.RenderMode = this.renderMode;
                    houseVideoPlayer.AspectRatio = this.aspectRatio;
                    houseVideoPlayer.IsInLoop = this.isInLoop;
                    houseVideoPlayer.VidFinishedEventSignal = this.eventSignal;
                    houseVideoPlayer.VidFinishedLogicHandlers = logicHandlers;                    
                }
                else
                {
                    Logging.LogBugReport("HouseVideoPlayer not found on IdentifiableComponent.", LoggingTagsEnum.LOGICNODE, LoggingPriorityEnum.WARNING);
                }
            }
            else
            {
                Logging.LogBugReport("IDComponent not found.", LoggingTagsEnum.LOGICNODE, LoggingPriorityEnum.WARNING);
            }
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            HouseVideoPlayerSet node = base.MakeCopyOfLogicNode(typeof(HouseVideoPlayerSet)) as HouseVideoPlayerSet;
            // Shares the transition list by reference, so the copy and this node see the same
            // transitions.
            node.slotOut1 = this.slotOut1;
            node.houseVideoPlayerObjectID = this.houseVideoPlayerObjectID;
            node.videoClip = this.videoClip;
            node.renderMode = this.renderMode;
            node.aspectRatio = this.aspectRatio;
            node.isInLoop = this.isInLoop;
            node.eventSignal = this.eventSignal;
            node.sendToSelf = sendToSelf;
            node.listOfRecievers = this.listOfRecievers;
            return node;
        }
    }
}
