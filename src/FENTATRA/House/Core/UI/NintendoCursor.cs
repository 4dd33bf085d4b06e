/*
 * Moves a cursor image from directional input, keeps it inside the screen and hides it after a
 * delay. The position is a RectTransform anchored offset, clamped to half the screen width and
 * height. CursorPosition adds half the screen size, so an offset of zero reads as (Screen.width/2,
 * Screen.height/2). The hide delay runs as a coroutine that is restarted on each move unless A is
 * held, and every stop call here cancels it.
 */
using FENTATRA.General.Helpers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class NintendoCursor : MonoBehaviour
    {
        [SerializeField] private Image mainCursor;

        /// <summary>
        /// Integer division before conversion: widths of 1920 and 1921 both give 960.
        /// </summary>
        public float LimitWidth => Screen.width / 2;

        private RectTransform rect;
        public RectTransform Rect
        {
            get { return rect; }
        }
        public float LimitHeight => Screen.height / 2;

        private Vector2 position = GeneralMath.VECTOR2_ZERO;

        private Vector2 cursorPosition;
        public Vector2 CursorPosition
        {
            get
            {
                // Recomputed from the RectTransform on every read, which replaces any value
                // RecenterCursorPosition stored in the field.
                cursorPosition.x = rect.anchoredPosition.x + LimitWidth;
                cursorPosition.y = rect.anchoredPosition.y + LimitHeight;

                return cursorPosition;
            }
        }

        void Awake()
        {
            rect = GetComponent<RectTransform>();
            // The GameObject starts inactive, and the coroutines in this class can run only after
            // it is activated again.
            gameObject.SetActive(false);
        }

        public void RecenterCursorPosition()
        {
            cursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);
            position = Vector2.zero;
            rect.anchoredPosition = position;
        }
        public void deactivateCursor()
        {
            StopAllCoroutines();
            mainCursor.enabled = false;
        }
        public void deactivateCursorWithDelay(float waitTimeForDeactivate)
        {
            StopAllCoroutines();
            // Cancels any pending hide before starting the new timer.
            StartCoroutine(deactivateCursor(waitTimeForDeactivate));
        }
        public bool isActivatedCursor()
        {
            return mainCursor.enabled;
        }
        IEnumerator deactivateCursor(float time)
        {
            yield return new WaitForSeconds(time);
            mainCursor.enabled = false;
        }
        /// <summary>
        /// Speed scales with screen height. With cursorHeightTraverseDur 4 and x = 1, the cursor
        /// moves a quarter of Screen.height per second. On a 1080-high screen at 60 fps that is
        /// 1080 / 4 / 60 = 4.5 units per frame.
        /// </summary>
        public void changePositionCursor(float x, float y, bool holdingA, float waitTimeForDeactivate = 3, float cursorHeightTraverseDur = 4)
        {
            // While A is held, a pending hide keeps running and no new one starts. The cursor is
            // re-enabled on every call anyway.
            if (!holdingA)
            {
                StopAllCoroutines();
            }
            mainCursor.enabled = true;

            position.x = rect.anchoredPosition.x + Screen.height / cursorHeightTraverseDur * x * Time.unscaledDeltaTime;
            position.y = rect.anchoredPosition.y + Screen.height / cursorHeightTraverseDur * y * Time.unscaledDeltaTime;




            // Clamps each axis to plus or minus half the screen: x = 1000 on a 1920-wide screen
            // becomes 960.
            if (Mathf.Abs(position.x) > LimitWidth)
            {
                position.x = position.x < 0 ? LimitWidth * -1 : LimitWidth;
            }
            if (Mathf.Abs(position.y) > LimitHeight)
            {
                position.y = position.y < 0 ? LimitHeight * -1 : LimitHeight;
            }



            rect.anchoredPosition = position;

            if (!holdingA)
            {
                StartCoroutine(deactivateCursor(waitTimeForDeactivate));
            }
        }

    }

}
