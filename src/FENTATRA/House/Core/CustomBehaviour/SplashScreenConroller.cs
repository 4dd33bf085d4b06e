/*
 * Runs a splash sequence: the cover starts opaque, fades away while the logo grows, and covers the
 * screen again before the next scene appears. Start launches three coroutines that run side by
 * side. WaitingLogic polls the FadedIn flag, starts an async scene load with activation held back,
 * waits MinimalLogoTime and then waits for loading to reach 0.9. It then starts the fade-out and
 * polls FadedOut. Only after that does it let the new scene activate, so the switch happens behind
 * a fully opaque cover.
 */
namespace FENTATRA.House.Core.CustomBehaviour
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class SplashScreenConroller : MonoBehaviour
    {
        #region Inspector
        [Header("Scene Loading")]
        public string NextUnitySceneName = "MainMenu";

        [Header("Fading")]
        public Image FadeCover;
        public Color FadingCoverColorOpaque = Color.black;
        public Color FadingCoverColorTransparent = Color.clear;

        [Header("Fade In")]
        [Range(0.25f, 5)]
        public float FadeInTime = 1.5f;
        public AnimationCurve FadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [Header("Fade Out")]
        [Range(0.25f, 5)]
        public float FadeOutTime = 1.5f;
        public AnimationCurve FadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [Header("Logo Scaling")]
        public Image Logo;
        public float LogoScaleStart = 1;
        public float LogoScaleEnd = 1.15f;
        /// <summary>
        /// Runs independently of loading, so the logo may still be scaling when the next scene
        /// activates.
        /// </summary>
        public float LogoScalingTime = 10;
        public AnimationCurve LogoScalingCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [Header("Waiting")]
        public float MinimalLogoTime = 2;
        #endregion

        private bool FadedIn;
        private bool FadedOut;
        private AsyncOperation Async;
        #region Fade In / Out

        #region Awake
        private void Awake()
        {
            // Set in Awake so the first rendered frame already shows the opaque cover.
            FadeCover.color = FadingCoverColorOpaque;
        }
        #endregion

        #region Start
        private void Start()
        {
            // The coroutines are started by name string, so renaming a method stops its coroutine
            // from starting without any compile error.
            StartCoroutine("FadeInRoutine");
            StartCoroutine("LogoScaling");
            //open scene
            StartCoroutine("WaitingLogic");
        }
        #endregion

        #region WatingLogic
        IEnumerator WaitingLogic()
        {

            while (!FadedIn)
            {
                yield return 0;
            }
            // The load starts only after the fade-in has finished.
            Async = SceneManager.LoadSceneAsync(NextUnitySceneName);
            if (Async != null)
                Async.allowSceneActivation = false;

            yield return new WaitForSeconds(MinimalLogoTime);

            // Because activation is held, 0.9 is the highest progress value reached, so this waits
            // for everything except activation.
            while (Async.progress < 0.9f)
            {
                yield return 0;
            }
            StartCoroutine("FadeOutRoutine");

            while (!FadedOut)
            {
                yield return 0;
            }

            if (Async != null)
                Async.allowSceneActivation = true;
           
        }
        #endregion

        #region Scaling
        IEnumerator LogoScaling()
        {
            float timer = 0;
            float x = 0f;
            float scale = 0;
            while (timer < LogoScalingTime)
            {
                // For example, at timer 5 with the default 10 seconds, x is 0.5, the linear curve
                // gives 0.5, and the scale is Lerp(1, 1.15, 0.5) = 1.075.
                x = timer / LogoScalingTime;
                scale = Mathf.Lerp(LogoScaleStart, LogoScaleEnd, LogoScalingCurve.Evaluate(x));
                Logo.transform.localScale = new Vector3(scale, scale, scale);
                timer += Time.deltaTime;
                yield return 0;
            }
            // The loop ends once timer passes the duration, usually without having drawn x = 1, so
            // the end scale is set exactly here.
            Logo.transform.localScale = new Vector3(LogoScaleEnd, LogoScaleEnd, LogoScaleEnd);
        }
        #endregion

        #region FadingIn
        IEnumerator FadeInRoutine()
        {
            float timer = 0;
            float x = 0f;
            while (timer < FadeInTime)
            {
                x = timer / FadeInTime;
                // Color.Lerp clamps the curve value to 0..1, so a curve that overshoots cannot
                // push the color past either end.
                FadeCover.color = Color.Lerp(FadingCoverColorOpaque, FadingCoverColorTransparent, FadeInCurve.Evaluate(x));
                timer += Time.deltaTime;
                yield return 0;
            }
            FadeCover.color = FadingCoverColorTransparent;
            // The final color is set before the flag, so WaitingLogic sees a fully transparent
            // cover once it continues.
            FadedIn = true;
        }
        #endregion

        #region FadingOut
        IEnumerator FadeOutRoutine()
        {
            float timer = 0;
            float x = 0f;
            while (timer < FadeOutTime)
            {
                x = timer / FadeOutTime;
                // Runs the same timing in the opposite direction, from transparent back to opaque.
                FadeCover.color = Color.Lerp(FadingCoverColorTransparent, FadingCoverColorOpaque, FadeOutCurve.Evaluate(x));
                timer += Time.deltaTime;
                yield return 0;
            }
            FadeCover.color = FadingCoverColorOpaque;
            // Once set, WaitingLogic allows the held scene to activate.
            FadedOut = true;
        }
        #endregion

        #endregion

    }
}
