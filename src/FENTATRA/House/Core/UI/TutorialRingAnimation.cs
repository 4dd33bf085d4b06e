/*
 * Plays SpriteList once as a flipbook on the required Image at FPS frames per second, enabling the
 * Image only while it plays; StopRing cuts a pass short and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    [RequireComponent(typeof(Image))]
    public class TutorialRingAnimation : MonoBehaviour
    {
        public List<Sprite> SpriteList = new List<Sprite>();
        Image CashedImage;

        [Range(5, 60)]
        public float FPS = 30;

        #region Unity methods
        void Awake()
        {
            CashedImage = GetComponent<Image>();
            CashedImage.enabled = false;
        }
        #endregion

        #region Animation
        public void StartAnimation()
        {
            // Any running pass is stopped first, so a restart begins from the start.
            StopAllCoroutines();
            StartCoroutine(AnimationRoutine());
        }

        IEnumerator AnimationRoutine()
        {
            int index = 0;
            // This is seconds per frame: at FPS 30 it is about 0.033 s.
            float speed = 1.0f / FPS;

            CashedImage.enabled = true;
            float elapsedSeconds = 0f;

            // Index is raised before each assignment, so the routine sets SpriteList[1] onward,
            // and the loop ends once the last sprite has been shown.
            while (index < SpriteList.Count - 1)
            {
                elapsedSeconds += Time.deltaTime;

                if (elapsedSeconds > speed)
                {
                    index++;
                    // At most one frame advances per rendered frame, and leftover time is kept so
                    // the average rate stays near FPS.
                    elapsedSeconds -= speed;
                    CashedImage.sprite = SpriteList[index];
                }

                yield return null;
            }

            CashedImage.enabled = false;
            yield break;
        }

        public void StopRing()
        {
            // CashedImage is still null before Awake, so this call does nothing then.
            if (CashedImage != null)
            {
                StopAllCoroutines();
                CashedImage.enabled = false;
            }
        }
        #endregion
    }
}
