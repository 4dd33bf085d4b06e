/*
 * Each frame, animates an hourglass UI from HintManager's elapsed and total hourglass times. The
 * top sand shrinks, the bottom sand grows, the middle stream thins and shortens, and an arrow
 * makes one full turn.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine;

public class RotatingHourGlass : MonoBehaviour
{
    private const float sandTopStart = 1f;
    private const float sandTopEnd = 0f;
    private const float sandBottomStart = 0.2f;
    private const float sandBottomEnd = 1f;
    private const float sandMiddleStart = 1.56f;
    private const float sandMiddleEnd = 1f;
    private const float sandMiddleStartX = 1f;
    private const float sandMiddleEndX = 0.2f;
    private const float helpArrowRotationEnd = -360f;
    private const float helpArrowRotationStart = 0f;
    [SerializeField]
    public RectTransform sandTop;
    [SerializeField]
    public RectTransform sandMiddle;
    [SerializeField]
    public RectTransform sandBottom;
    [SerializeField]
    public RectTransform helpArrow;
    [SerializeField]
    public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public void Update()
    {
        float hourGlassElapsedTime = MonoSingleton<HintManager>.Instance(false).hourGlassElapsedTime;
        float hourGlassDurationTime = MonoSingleton<HintManager>.Instance(false).hourGlassDurationTime;
        // Progress is elapsed divided by duration; Mathf.Lerp clamps it to 0..1, so elapsed times
        // past the duration hold the end pose.
        this.sandTop.localScale = new Vector3(1f, Mathf.Lerp(1f, 0f, (float) (hourGlassElapsedTime / hourGlassDurationTime)), 1f);
        this.sandBottom.localScale = new Vector3(1f, Mathf.Lerp(0.2f, 1f, (float) (hourGlassElapsedTime / hourGlassDurationTime)), 1f);
        // Only the middle width passes through animationCurve; with the default linear curve,
        // halfway progress gives a width of 0.6 and a height of 1.28.
        this.sandMiddle.localScale = new Vector3(Mathf.Lerp(1f, 0.2f, this.animationCurve.Evaluate((float) (hourGlassElapsedTime / hourGlassDurationTime))), Mathf.Lerp(1.56f, 1f, (float) (hourGlassElapsedTime / hourGlassDurationTime)), 1f);
        // Assigns world rotation, not local rotation, so any rotation of a parent is overridden.
        this.helpArrow.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(0f, -360f, (float) (hourGlassElapsedTime / hourGlassDurationTime)));
    }
}
