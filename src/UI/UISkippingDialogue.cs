/*
 * Shows skipping progress as the fill of the Image on this object. Awake subscribes to
 * SkippingManager's RefreshSkippingUI and applies phase 0 at once, which hides the object;
 * OnDestroy unsubscribes only when Instance(true) returns a manager.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UISkippingDialogue : MonoBehaviour
    {
        Image MaskImage;

        [SerializeField] AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        private void Awake()
        {
            MaskImage = GetComponent<Image>();
            SkippingManager.Instance().RefreshSkippingUI += UISkippingDialogue_RefreshSkippingUI;
            UISkippingDialogue_RefreshSkippingUI(0.0f);
        }

        private void UISkippingDialogue_RefreshSkippingUI(float SkippingPhase)
        {
            // A phase of exactly 0 hides the object; any other phase shows it again if it was
            // hidden.
            if( SkippingPhase == 0)
            {
                MaskImage.gameObject.SetActive(false);
            }
            else if( MaskImage.gameObject.activeSelf == false )
            {
                MaskImage.gameObject.SetActive(true);
            }

            // The curve output is clamped to 0..1; with the default linear curve, a phase of 0.4
            // fills 40 percent of the image.
            MaskImage.fillAmount = Mathf.Clamp(curve.Evaluate(SkippingPhase),0,1);
        }

        private void OnDestroy()
        {
            if (SkippingManager.Instance(true) != null)
            {
                SkippingManager.Instance().RefreshSkippingUI -= UISkippingDialogue_RefreshSkippingUI;
            }
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
