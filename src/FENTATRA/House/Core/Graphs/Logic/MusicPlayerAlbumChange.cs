/*
 * Sets the selected album on the AudioManager's MusicPlayer and can start or schedule the next
 * track in the same step. The flags pick at most one follow-up: immediate playback (random or by
 * name) takes precedence over random scheduling. The node acts only at finish and always continues
 * through S1.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(
    Name = "MusicPlayer Album Change",
    CategoryName = Categories.Audio,
    Height = 100f,
    Width = 260f,
    colorR = 95,
    colorG = 140,
    colorB = 255)]
    public class MusicPlayerAlbumChange : BaseLogicNode
    {
        /// <summary>
        /// Written to MusicPlayer.SelectedAlbum as-is; no range check is done here.
        /// </summary>
        [SerializeField]
        private int albumIndex = 0;
        [SerializeField]
        private bool playMusicImmediately = false;
        /// <summary>
        /// Read only when playMusicImmediately is false.
        /// </summary>
        [SerializeField]
        private bool scheduleMusicRandom = false;
        /// <summary>
        /// Read only when playMusicImmediately is true; false plays the track named by musicName
        /// instead.
        /// </summary>
        [SerializeField]
        private bool randomMusic = false;
        /// <summary>
        /// Used only when playback is immediate and not random.
        /// </summary>
        [SerializeField]
        private string musicName;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;

        public override List<LogicTransition> SlotOut1
        {
            get { return slotOut1; }
            set { slotOut1 = value; }
        }
        public override string GetHelpString()
        {
            return "Primarne nastavuje SelectedAlbum v MusicPlayer. Dodatocne este moze spustit prehravanie dalsej pesnicky.";
        }

        /// <summary>
        /// Example: playMusicImmediately false and scheduleMusicRandom true only set the album and
        /// schedule a random track; with both flags true, the track plays at once and no schedule
        /// is made.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // The album is assigned first, so the play and schedule calls below run against the
            // new selection.
            MonoSingleton<AudioManager>.Instance().MusicPlayer.SelectedAlbum = this.albumIndex;

            if (this.playMusicImmediately)
            {
                if (this.randomMusic)
                    MonoSingleton<AudioManager>.Instance().MusicPlayer.PlayNextMusicRandom();
                else
                    MonoSingleton<AudioManager>.Instance().MusicPlayer.PlayNextMusicSelected(this.musicName);
            }
            else if (this.scheduleMusicRandom)
            {
                MonoSingleton<AudioManager>.Instance().MusicPlayer.ScheduleMusicRandom();
            }

            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(MusicPlayerAlbumChange)) as MusicPlayerAlbumChange;

            nodeCopy.albumIndex = this.albumIndex;
            nodeCopy.playMusicImmediately = this.playMusicImmediately;
            nodeCopy.scheduleMusicRandom = this.scheduleMusicRandom;
            nodeCopy.randomMusic = this.randomMusic;
            nodeCopy.musicName = this.musicName;

            nodeCopy.slotOut1 = this.slotOut1;

            return nodeCopy;
        }
    }
}
