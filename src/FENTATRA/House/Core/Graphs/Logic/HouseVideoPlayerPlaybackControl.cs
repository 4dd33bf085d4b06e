/*
 * Runs one playback command on a HouseVideoPlayer component when the node finishes executing.
 * NodeExecutionFinish resolves the configured object ID through ComponentsManager and fetches the
 * HouseVideoPlayer on that object. It then sends the selected VideoPlaybackActionEnum value to the
 * matching Play, Resume, Pause or Stop method. If either lookup fails, a warning is logged instead
 * of throwing, and the node leaves through output slot S1 in every case.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Debugging;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.CustomBehaviour;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNodeAttribute(Name = "House Video Player Playback Control", CategoryName = Categories.System, Height = 120, Width = 320, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class HouseVideoPlayerPlaybackControl : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(Label = "House Video player ObjectID", GUIType = GUIType.ObjectID)]
        private ObjectID houseVideoPlayerObjectID;

        [SerializeField]
        [GUILogicField(Label = "Video playback action", GUIType = GUIType.Enum)]
        private VideoPlaybackActionEnum houseVideoPlayerPlaybackAction;        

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
"Description: Logic noda ovladajuca prehravanie komponentu HouseVideoPlayer. Moznosti: Play, Resume, Pause, Stop. Play, Stop - Spustenie, zastavenie videa. Resume, Pause - Odpauzovanie, pauznutie, funkcne len ak sa " +
" prehrava video.\n\n" +
"Params: ObjectID gameobjektu na ktorom je komponent HouseVideoPlayer.\n\n" +
"In:  N/A.\n\n" +
"Out:  N/A.\n\n" +
"Duration: N/A.\n\n";
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            // The base finish runs before the lookup, so its work happens even when no player can
            // be found.
            base.NodeExecutionFinish();
            IdentifiableComponent idComponent = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(this.houseVideoPlayerObjectID);
            if (idComponent != null)
            {
                HouseVideoPlayer houseVideoPlayer = idComponent.GetComponent<HouseVideoPlayer>();
                if (houseVideoPlayer != null)
                {
                    // There is no default branch, so a stored value outside the four declared
                    // members calls nothing and still leaves through S1.
                    switch (this.houseVideoPlayerPlaybackAction)
                    {
                        case VideoPlaybackActionEnum.Play:
                            houseVideoPlayer.Play();
                            break;
                        case VideoPlaybackActionEnum.Resume:
                            houseVideoPlayer.Resume();
                            break;
                        case VideoPlaybackActionEnum.Pause:
                            houseVideoPlayer.Pause();
                            break;
                        case VideoPlaybackActionEnum.Stop:
                            houseVideoPlayer.Stop();
                            break;
                    }                    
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
            // Returned after a successful call and after either warning alike, so downstream nodes
            // run whether or not the command reached a player.
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            HouseVideoPlayerPlaybackControl node = base.MakeCopyOfLogicNode(typeof(HouseVideoPlayerPlaybackControl)) as HouseVideoPlayerPlaybackControl;
            // This assigns the list reference, so the copy and this node share one transition
            // list, and a change made through either affects both.
            node.slotOut1 = this.slotOut1;
            node.houseVideoPlayerObjectID = this.houseVideoPlayerObjectID;
            node.houseVideoPlayerPlaybackAction = this.houseVideoPlayerPlaybackAction;
            return node;
        }

        /// <summary>
        /// Member order fixes the underlying integers, Play 0 through Stop 3. Unity serializes enum
        /// fields by that integer, so reordering or inserting members changes what saved nodes
        /// select.
        /// </summary>
        public enum VideoPlaybackActionEnum
        {
            Play,
            Resume,
            Pause,
            Stop
        }
    }
}
