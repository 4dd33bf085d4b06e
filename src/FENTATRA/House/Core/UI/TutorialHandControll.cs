/*
 * Drives the tutorial hand overlay: it plays named clips on the required Animation and, while the
 * move flags are set, places two rings and two fingerprints over world objects every frame. Each
 * position is projected through CameraManager's GameCamera and divided by the canvas scale factor.
 * When a second target is set, the second ring or print follows its own object; otherwise it
 * copies the first one's position. StopAnimation stops the rings, clears the first-target flags
 * and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Attributes;

namespace FENTATRA.House.Core.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Animation))]
    public class TutorialHandControll : MonoBehaviour
    {
        public Canvas OurCanvas;
        public TutorialRingAnimation RingAnim1;
        public TutorialRingAnimation RingAnim2;
        public RectTransform FingerPrint;
        public RectTransform FingerPrint2;

        /// <summary>
        /// These world-space targets are addressed by index from the Move methods, and an index
        /// outside the list throws in Update.
        /// </summary>
        public List<Transform> GameobjectList = new List<Transform>();

        /// <summary>
        /// Each flag and index pair is set by one of the shortcut methods below and read every
        /// frame in Update.
        /// </summary>
        private bool moveRingsOnGO = false;
        private int moveRingsOnGOIndex = 0;

        private bool movePrintOnGO = false;
        private int movePrintOnGOIndex = 0;

        private bool moveRingsOnGOSecond = false;
        private int moveRingsOnGOIndexSecond = 0;

        private bool movePrintOnGOSecond = false;
        private int movePrintOnGOIndexSecond = 0;

        #region Shortcuts
        public void StartRing1Anim()
        {
            RingAnim1.StartAnimation();
        }

        public void StartRing2Anim()
        {
            RingAnim2.StartAnimation();
        }

        public void MoveRingsOnGameObject(int index)
        {
            moveRingsOnGO = true;
            moveRingsOnGOIndex = index;
        }

        public void MoveFingerPrintOnGameObject(int index)
        {
            movePrintOnGO = true;
            movePrintOnGOIndex = index;
        }

        public void MoveRingsOnSecondGameObject(int index)
        {
            moveRingsOnGOSecond = true;
            moveRingsOnGOIndexSecond = index;
        }

        public void MoveFingerSecondPrintOnGameObject(int index)
        {
            movePrintOnGOSecond = true;
            movePrintOnGOIndexSecond = index;
        }
        #endregion

        #region Unity methods
        void Update()
        {
            if (moveRingsOnGO)
            {
                // The target is projected to screen pixels, then divided by scaleFactor to get
                // canvas units. For example, screen point (540, 960) with scaleFactor 2 becomes
                // (270, 480).
                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CameraManager>.Instance().GameCamera, GameobjectList[moveRingsOnGOIndex].position);
                Vector2 recalculatedPos = (Vector2)screenPosition / OurCanvas.scaleFactor;
                (RingAnim1.transform as RectTransform).anchoredPosition = recalculatedPos;

                // Without a second target, RingAnim2 gets the same position as RingAnim1, so both
                // rings sit on one object.
                if (moveRingsOnGOSecond)
                {
                    screenPosition = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CameraManager>.Instance().GameCamera, GameobjectList[moveRingsOnGOIndexSecond].position);
                    recalculatedPos = (Vector2)screenPosition / OurCanvas.scaleFactor;
                }
                (RingAnim2.transform as RectTransform).anchoredPosition = recalculatedPos;
            }

            // The fingerprints follow the same scheme, independent of the ring flags.
            if (movePrintOnGO)
            {
                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CameraManager>.Instance().GameCamera, GameobjectList[movePrintOnGOIndex].position);
                Vector2 recalculatedPos = (Vector2)screenPosition / OurCanvas.scaleFactor;
                FingerPrint.anchoredPosition = recalculatedPos;

                if (movePrintOnGOSecond)
                {
                    screenPosition = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CameraManager>.Instance().GameCamera, GameobjectList[movePrintOnGOIndexSecond].position);
                    recalculatedPos = (Vector2)screenPosition / OurCanvas.scaleFactor;
                }
                FingerPrint2.anchoredPosition = recalculatedPos;
            }
        }
        #endregion

        #region Animation Control
        [Reflection]
        public void PlayAnimation(string name)
        {
            // StopAnimation leaves the object inactive, so it is reactivated before the clip
            // plays.
            this.gameObject.SetActive(true);
            var animation = GetComponent<Animation>();
            animation.Play(name);
        }

        [Reflection]
        public void StopAnimation()
        {
            // Only moveRingsOnGO and movePrintOnGO are cleared. The second-target flags keep their
            // values, so a later MoveRingsOnGameObject again sends RingAnim2 to the earlier second
            // index.
            RingAnim1.StopRing();
            RingAnim2.StopRing();
            moveRingsOnGO = false;
            movePrintOnGO = false;

            var animation = GetComponent<Animation>();
            animation.Stop();
            this.gameObject.SetActive(false);
        }
        #endregion
    }
}
