/*
 * Positions its own RectTransform by anchoring it to the parent's left edge, right edge or centre,
 * or stretching it over the whole parent, and adds caller offsets only on devices with a notch.
 * The left and right variants also subscribe to DeviceOrientationManager, so the offset follows
 * the notch side when the screen rotates. Every SetAnchor method first runs OnDestroy to drop both
 * orientation handlers, which keeps re-anchoring from stacking subscriptions. Separately, pause
 * changes from PauseManager move the object to the first or last sibling slot.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    /// <summary>
    /// The `transform as RectTransform` cast in every anchor method depends on this attribute to
    /// always find a RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class TutorialHandAnimsRoot : MonoBehaviour
    {
        #region Magic Anchors and Positions
        /// <summary>
        /// Pins the rect to the middle of the parent's left edge. Offsets are applied only on a
        /// notched device whose current orientation is LandscapeLeft; in every other case the
        /// position is (0, 0). Example: SetAnchorLeft(70) gives anchoredPosition (70, 0) in
        /// LandscapeLeft and (0, 0) in LandscapeRight.
        /// </summary>
        [Reflection]
        public void SetAnchorLeft(float offsetX = 0f, float offsetY = 0f)
        {
            // Both orientation handlers are removed before one is added again below. Repeated
            // calls, including those the handlers make, therefore leave at most one subscription,
            // and switching from right to left anchoring stops the right-side handler.
            OnDestroy();

            RectTransform rect = this.transform as RectTransform;

            rect.anchorMin = new Vector2(0f, 0.5f);
            rect.anchorMax = new Vector2(0f, 0.5f);

            float posX = 0;
            float posY = 0;

            if (GlobalSettingsManager.DeviceHasNotch())
            {
                // Subscribing keeps the offset in step with later rotations, and the handler
                // re-enters this method with its own fixed offsets.
                MonoSingleton<DeviceOrientationManager>.Instance().landScapeOrientation += inventoryOffsetChange;

                if (MonoSingleton<DeviceOrientationManager>.Instance().currentOrientation == ScreenOrientation.LandscapeLeft)
                {
                    posX += offsetX;
                    posY += offsetY;
                }
            }

            rect.anchoredPosition = new Vector2(posX, posY);
            rect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Runs on orientation change. Left landscape reapplies 70 units on x and right landscape
        /// resets to zero. Offsets passed to the earlier call, offsetY included, are replaced by
        /// these fixed values, and other orientations are ignored.
        /// </summary>
        void inventoryOffsetChange(ScreenOrientation orientation)
        {
            if (orientation == ScreenOrientation.LandscapeLeft)
            {
                SetAnchorLeft(70f);
            }
            else if (orientation == ScreenOrientation.LandscapeRight)
            {
                SetAnchorLeft(0f);
            }
        }

        /// <summary>
        /// Besides serving as Unity's destroy callback, this is called by every SetAnchor method to
        /// detach both orientation handlers.
        /// </summary>
        void OnDestroy()
        {
            if (GlobalSettingsManager.DeviceHasNotch())
            {
                DeviceOrientationManager dor = MonoSingleton<DeviceOrientationManager>.Instance(true);

                if (dor != null)
                {
                    dor.landScapeOrientation -= inventoryOffsetChange;
                    dor.landScapeOrientation -= powerButtonOffsetChange;
                }
            }
        }

        /// <summary>
        /// Mirrors SetAnchorLeft on the right edge: offsets apply only while a notched device is in
        /// LandscapeRight.
        /// </summary>
        [Reflection]
        public void SetAnchorRight(float offsetX = 0f, float offsetY = 0f)
        {
            OnDestroy();

            RectTransform rect = this.transform as RectTransform;

            rect.anchorMin = new Vector2(1f, 0.5f);
            rect.anchorMax = new Vector2(1f, 0.5f);

            float posX = 0;
            float posY = 0;

            if (GlobalSettingsManager.DeviceHasNotch())
            {
                MonoSingleton<DeviceOrientationManager>.Instance().landScapeOrientation += powerButtonOffsetChange;

                if (MonoSingleton<DeviceOrientationManager>.Instance().currentOrientation == ScreenOrientation.LandscapeRight)
                {
                    posX += offsetX;
                    posY += offsetY;
                }
            }

            rect.anchoredPosition = new Vector2(posX, posY);
            rect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Right landscape moves the rect 64 units inward, which is negative x at a right anchor,
        /// and left landscape resets it to zero.
        /// </summary>
        void powerButtonOffsetChange(ScreenOrientation orientation)
        {
            if (orientation == ScreenOrientation.LandscapeLeft)
            {
                SetAnchorRight(0f);
            }
            else if (orientation == ScreenOrientation.LandscapeRight)
            {
                SetAnchorRight(-64f);
            }
        }

        /// <summary>
        /// Unlike the edge variants, offsets here apply on any notched device whatever the
        /// orientation, and no orientation handler is registered.
        /// </summary>
        [Reflection]
        public void SetAnchorCenter(float offsetX = 0f, float offsetY = 0f)
        {
            OnDestroy();

            RectTransform rect = this.transform as RectTransform;

            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);

            float posX = 0;
            float posY = 0;

            if (GlobalSettingsManager.DeviceHasNotch())
            {
                posX += offsetX;
                posY += offsetY;
            }

            rect.anchoredPosition = new Vector2(posX, posY);
            rect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// With stretched anchors and a zero sizeDelta the rect fills the parent exactly, and a
        /// notch offset shifts the filled area.
        /// </summary>
        [Reflection]
        public void SetAnchorCenterWhole(float offsetX = 0f, float offsetY = 0f)
        {
            OnDestroy();

            RectTransform rect = this.transform as RectTransform;

            rect.anchorMin = new Vector2(0f, 0f);
            rect.anchorMax = new Vector2(1f, 1f);

            float posX = 0;
            float posY = 0;

            if (GlobalSettingsManager.DeviceHasNotch())
            {
                posX += offsetX;
                posY += offsetY;
            }

            rect.anchoredPosition = new Vector2(posX, posY);
            rect.sizeDelta = Vector2.zero;
        }
        #endregion

        #region Pause manager
        /// <summary>
        /// The pause subscription is made only when a PauseManager is found at Awake.
        /// </summary>
        void Awake()
        {
            if (MonoSingleton<PauseManager>.Instance(true) != null)
            {
                MonoSingleton<PauseManager>.Instance().PauseStateChengedEvent += TutorialHandAnimsRoot_PauseStateChengedEvent;
            }
        }

        private void TutorialHandAnimsRoot_PauseStateChengedEvent(PauseManager.GameState gameState)
        {
            // Unity's overloaded null test is true once this component is destroyed. The
            // subscription is dropped here because OnDestroy does not remove this handler.
            if (this == null)
            {
                PauseManager pm = MonoSingleton<PauseManager>.Instance(true);
                if (pm != null)
                {
                    pm.PauseStateChengedEvent -= TutorialHandAnimsRoot_PauseStateChengedEvent;
                }
                return;
            }

            // Sibling order is draw order in a UI hierarchy. While paused the hand is drawn
            // beneath its siblings, and otherwise it is drawn on top.
            if (gameState == PauseManager.GameState.Paused)
            {
                this.gameObject.transform.SetAsFirstSibling();
            }
            else
            {
                this.gameObject.transform.SetAsLastSibling();
            }
        }
        #endregion        
    }
}
