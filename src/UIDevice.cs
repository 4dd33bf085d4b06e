/*
 * Drives an in-game device display made of four year digit wheels, a time-of-the-day dial with two
 * gears, a lens shine that follows the game camera's yaw, and rising bubbles. Update recolours the
 * shine and spawns bubbles every frame, and spawns them faster while PowersManager reports that a
 * power can be used. RegisterEvents subscribes to PowersManager, and its power and teleport events
 * call RefreshDeviceTimeCURRENT. That method picks the present or past year and time of day from
 * PersistenceManager and passes them to SetTime. SetTime restarts coroutines that animate each
 * digit through a shader offset and the dial through Z rotations.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.House.Core.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIDevice : MonoBehaviour, RegisterEventInterface {

    #region Variables

    /// <summary>
    /// The digit wheels are driven only through their materials' _NumbersOffset and _Smudge values;
    /// YearTimeRoutine maps a digit to a tenth of offset on top of whole units of rotation.
    /// </summary>
    [Header("Year")]
    [SerializeField] Image yearLetterThousands;
    [SerializeField] Image yearLetterHundrets;
    [SerializeField] Image yearLetterTens;
    [SerializeField] Image yearLetterOnes;

    /// <summary>
    /// The dial is turned about Z to one of four fixed angles by TimeOfTheDayRoutine.
    /// </summary>
    [Header("TimeOfTheDay")]
    [SerializeField] Image timeOfTheDay;

    /// <summary>
    /// These gears are spun by whole turns in opposite directions while the dial animates.
    /// </summary>
    [Header("Gears")]
    [SerializeField] Image gearRevealed;
    [SerializeField] Image gearCoverd;

    /// <summary>
    /// The shine is turned and tinted each frame from the game camera's yaw.
    /// </summary>
    [Header("Lense shine")]
    [SerializeField] Transform lenseShineRoot;
    [SerializeField] Gradient shine1Grad;
    [SerializeField] Image shine1Image;
    [SerializeField] Gradient shine2Grad;
    [SerializeField] Image shine2Image;

    /// <summary>
    /// These are the bubble spawn and target markers; each is jittered along X by up to the
    /// matching spread in either direction.
    /// </summary>
    [Header("Bubbles")]
    [SerializeField] Transform bubblesParent;
    [SerializeField] UIBubble calmBubblePrefab;
    [SerializeField] UIBubble fastBubblePrefab;
    [SerializeField] Transform bubblesStart;
    [SerializeField] float bubblesStartRozptylXAxis = 10;
    [SerializeField] Transform bubblesEnd;
    [SerializeField] float bubblesEndRozptylXAxis = 10;

    /// <summary>
    /// This sound name is passed to AudioManager on every time refresh.
    /// </summary>
    [SerializeField] string yearsMechanismAudioItem = "portal_ui_S";

    /// <summary>
    /// With instant off, digit durations are staggered: thousands takes durationOnYears and each
    /// lower digit takes durationOnYearsAdd longer, so 1.0, 1.05, 1.1 and 1.15 seconds with the
    /// defaults.
    /// </summary>
    [SerializeField] float durationOnYears = 1.0f;
    [SerializeField] float durationOnYearsAdd = 0.05f;
    [SerializeField] float durationOnTimeOfTheDay = 1.0f;

    /// <summary>
    /// Whole extra turns added to each target: units of offset for digits, and multiples of 360
    /// degrees for the dial and gears.
    /// </summary>
    [SerializeField] int yearRotations = 1;
    [SerializeField] int timeOfTheDayRotations = 1;
    [SerializeField] int timeOfTheDayGearsRotations = 1;

    /// <summary>
    /// Animated offsets are scaled by 1 / ylEndVal, so the curve hits the exact target where it
    /// reads ylEndVal; e.g. target 1.3 gives endAngle ≈ 1.368, and 0.95 × 1.368 = 1.3. A curve
    /// ending at 1 goes past the target until the final snap.
    /// </summary>
    [SerializeField] float ylEndVal = 0.95f;

    [SerializeField] AnimationCurve yearLetterAnimCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] AnimationCurve smudgeCurve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Applies the same scaling to the dial and gears that ylEndVal applies to the digits.
    /// </summary>
    [SerializeField] float todEndVal = 0.95f;

    [SerializeField] AnimationCurve timeOfTheDayAnimCurve = AnimationCurve.Linear(0, 0, 1, 1);

    TimeOfTheDayEnum lastTimeOfTheDay = TimeOfTheDayEnum.evening;

    /// <summary>
    /// Enum order carries no meaning; TranslationToZAngle maps each value to its angle by name.
    /// </summary>
    public enum TimeOfTheDayEnum { noon, night, morning, evening };

    public enum YearLetterPosition { thousands, hundreds, tens, ones };

    /// <summary>
    /// Dial Z angles in degrees, a quarter turn apart.
    /// </summary>
    const float todRotationNoon = 90f;
    const float todRotationNight = 180f;
    const float todRotationMorning = 0f;
    const float todRotationEvening = 270f;

    /// <summary>
    /// Holds the last offset written to each digit's material by SetCurrentOffsetWithSmudge.
    /// </summary>
    float lastYearThousandsOffset;
    float lastYearHundretsOffset;
    float lastYearTensOffset;
    float lastYearOnesOffset;

    const string SHADER_OFFSET_PROPERTY = "_NumbersOffset";
    const string SHADER_SMUDGE_PROPERTY = "_Smudge";

    /// <summary>
    /// Property IDs are resolved from the names above in Awake; every material read and write uses
    /// them, so Awake must have run first.
    /// </summary>
    int SHADER_OFFSET_ID;
    int SHADER_SMUDGE_ID;

    #endregion Variables

    #region Unity Region

    /// <summary>
    /// Upper bounds of the random gap between bubbles; each gap is drawn uniformly from 0 to this
    /// value.
    /// </summary>
    [SerializeField] float delayBetweenCalmBubbles = 1.0f;
    [SerializeField] float delayBetweenFastBubbles = 0.1f;
    /// <summary>
    /// Seconds until the next bubble; Update counts it down, and it may go negative.
    /// </summary>
    float nextBubbleIn = 0.0f;

    void Update()
    {
        // Lens rotation
        var partialRot = CameraManager.Instance().GameCamera.transform.rotation;
        // eulerAngles.y lies in 0 to 360, so offset is a 0 to 1 position along both gradients; a
        // yaw of 90 gives 0.25.
        var alpha = partialRot.eulerAngles.y;
        var offset = alpha / 360.0f;
        // The shine root turns about Z by the same yaw in degrees.
        lenseShineRoot.localRotation = Quaternion.Euler(0, 0, CameraManager.Instance().GameCamera.transform.rotation.eulerAngles.y );
        shine1Image.color = shine1Grad.Evaluate(offset);
        shine2Image.color = shine2Grad.Evaluate(offset);

        // Bubbles
        nextBubbleIn -= Time.deltaTime;
        // At most one bubble spawns per frame. The delay is added to what remains, so time
        // overshot past zero shortens the next gap, and if the sum is still at or below zero
        // another bubble spawns next frame.
        if( nextBubbleIn <= 0 )
        {
            // Spawn a bubble
            if( PowersManager.Instance().CanUsePower )
            {
                // Fast bubbles spawn while PowersManager allows a power, and calm bubbles with
                // their longer gaps spawn otherwise.
                nextBubbleIn += UnityEngine.Random.Range(0,delayBetweenFastBubbles);
                InstantiateBubble(false);
            }
            else
            {
                nextBubbleIn += UnityEngine.Random.Range(0, delayBetweenCalmBubbles);
                InstantiateBubble(true);
            }
        }
    }

    /// <summary>
    /// This function sets the numbers on the year part of the device.
    /// </summary>
    /// <param name="thousandsDesiredNumber"></param>
    /// <param name="hundretsDesiredNumber"></param>
    /// <param name="tensDesiredNumber"></param>
    /// <param name="onesDesiredNumber"></param>
    public void SetTime(int thousandsDesiredNumber, int hundretsDesiredNumber, int tensDesiredNumber, int onesDesiredNumber, TimeOfTheDayEnum DesiredtimeOfTheDay, bool instant = false)
    {
        // Cancels any running digit or dial animation so new ones don't write the same materials
        // and transforms at once; this stops every coroutine on this component.
        StopAllCoroutines();
        // Coroutines can only start on an active object; while it is inactive, nothing is animated
        // or set.
        if (gameObject.activeInHierarchy == true)
        {
            // Passing instant as true gives zero duration, which makes each routine skip its loop
            // and write the target at once.
            StartCoroutine(YearTimeRoutine(YearLetterPosition.thousands, thousandsDesiredNumber, instant == false ? durationOnYears : 0, yearLetterAnimCurve));
            StartCoroutine(YearTimeRoutine(YearLetterPosition.hundreds, hundretsDesiredNumber, instant == false ? durationOnYears + durationOnYearsAdd : 0, yearLetterAnimCurve));
            StartCoroutine(YearTimeRoutine(YearLetterPosition.tens, tensDesiredNumber, instant == false ? durationOnYears + 2 * durationOnYearsAdd : 0, yearLetterAnimCurve));
            StartCoroutine(YearTimeRoutine(YearLetterPosition.ones, onesDesiredNumber, instant == false ? durationOnYears + 3 * durationOnYearsAdd : 0, yearLetterAnimCurve));
            StartCoroutine(TimeOfTheDayRoutine(DesiredtimeOfTheDay, instant == false ? durationOnTimeOfTheDay : 0, timeOfTheDayAnimCurve));
        }
    }

    /// <summary>
    /// This routine is responsible for rotating with the year number.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="desiredNumber"></param>
    /// <param name="duration"></param>
    /// <param name="curve"></param>
    /// <returns></returns>
    IEnumerator YearTimeRoutine(YearLetterPosition position, int desiredNumber, float duration, AnimationCurve curve)
    {
        var startAngle = GetCurrentOffsetFromMaterial(position) - yearRotations;
        // The digit becomes a tenth of offset plus whole turns; digit 7 with yearRotations 1 gives
        // 1.7.
        var targetAngle = desiredNumber / 10.0f + yearRotations;

        var t1 = 1 / ylEndVal;
        var endAngle = t1 * targetAngle;

        var timePassed = 0.0f; // Time since we started the action
        // The animated value is curve × endAngle, so each spin begins at curve(0) × endAngle,
        // which is 0 with the default curve.
        if( duration > 0)
        {
            while (timePassed < duration)
            {
                timePassed += Time.deltaTime;

                // Clamping keeps the last frame at factor 1 when deltaTime carries time past
                // duration.
                float factor = Mathf.Clamp01(timePassed / duration);
                var anim = yearLetterAnimCurve.Evaluate(factor);
                var angle = anim * endAngle;
                // smudgeCurve is sampled at the same normalized time and written alongside the
                // offset.
                var smudge = smudgeCurve.Evaluate(factor);
                SetCurrentOffsetWithSmudge(position, angle, smudge);

                yield return null;
            }
        }
        
        // Final exact write, with smudge back at its default 0; with zero duration this is the
        // only write.
        SetCurrentOffsetWithSmudge(position, targetAngle);
    }

    /// <summary>
    /// This routine is responsible for rotating with the time of the day icon.
    /// </summary>
    /// <param name="desiredTimeOfTheDay"></param>
    /// <param name="duration"></param>
    /// <param name="curve"></param>
    /// <returns></returns>
    IEnumerator TimeOfTheDayRoutine(TimeOfTheDayEnum desiredTimeOfTheDay, float duration, AnimationCurve curve)
    {
        var startAngle = timeOfTheDay.transform.localRotation.z; // Z rotation of the buttons
        // The dial target is its angle plus whole turns; night with one rotation gives 180 + 360 =
        // 540 degrees.
        var targetAngle = TranslationToZAngle(desiredTimeOfTheDay) + timeOfTheDayRotations * 360; // desired end angle
        // t1 scales the dial and gears so the curve lands on their targets where it reads
        // todEndVal.
        var t1 = 1 / todEndVal;
        var endAngle = t1 * targetAngle;


        var startAngleRevealedGear = gearRevealed.transform.localRotation.z;
        // The revealed gear target adds whole turns and the covered gear target subtracts them, so
        // the two spin in opposite directions.
        var targetAngleAngleRevealedGear = startAngleRevealedGear + timeOfTheDayGearsRotations * 360;
        var endAngleRevealedGear = t1 * targetAngleAngleRevealedGear;

        var startAngleCoverdGear = gearCoverd.transform.localRotation.z;
        var targetAngleAngleCoverdGear = startAngleCoverdGear - timeOfTheDayGearsRotations * 360;
        var endAngleCoverdGear = t1 * targetAngleAngleCoverdGear;

        var timePassed = 0.0f; // Time since we started the action
        if (duration > 0)
        {
            while (timePassed < duration)
            {
                timePassed += Time.deltaTime;

                // The factor is clamped to 0..1 so the curve is never sampled past its end.
                float factor = Mathf.Clamp01(timePassed / duration);
                var anim = timeOfTheDayAnimCurve.Evaluate(factor);


                var angle = anim * endAngle;
                // Quaternion.Euler accepts angles beyond 360, so 540 gives the same orientation as
                // 180, while the growing angle over frames shows as spinning.
                timeOfTheDay.transform.localRotation = Quaternion.Euler(0, 0, angle);

                var revealedAngle = anim * endAngleRevealedGear;
                var coverdAngle = anim * endAngleCoverdGear;
                gearRevealed.transform.localRotation = Quaternion.Euler(0, 0, revealedAngle);
                gearCoverd.transform.localRotation = Quaternion.Euler(0, 0, coverdAngle);

                yield return null;
            }
        }
        // Only the dial is snapped to its target; the gears keep the rotation from the last loop
        // frame, and with zero duration they are not touched.
        timeOfTheDay.transform.localRotation = Quaternion.Euler(0, 0, targetAngle);
    }

    #endregion Unity Region

    #region Internal Function

    /// <summary>
    /// Maps a time of day to its dial angle; an unmatched value returns 0, the morning angle.
    /// </summary>
    private float TranslationToZAngle( TimeOfTheDayEnum time )
    {
        float alpha = 0;
        if (time == TimeOfTheDayEnum.noon)
        {
            alpha = todRotationNoon;
        }
        else if (time == TimeOfTheDayEnum.evening)
        {
            alpha = todRotationEvening;
        }
        else if (time == TimeOfTheDayEnum.morning)
        {
            alpha = todRotationMorning;
        }
        else if (time == TimeOfTheDayEnum.night)
        {
            alpha = todRotationNight;
        }
        return alpha;
    }

    /// <summary>
    /// Records the offset in the matching last*Offset field and writes offset and smudge to that
    /// digit's material; an unmatched position does nothing.
    /// </summary>
    private void SetCurrentOffsetWithSmudge(YearLetterPosition pos, float offset, float smudge = 0.0f)
    {
        if (pos == YearLetterPosition.ones)
        {
            lastYearOnesOffset = offset;
            yearLetterOnes.material.SetFloat(SHADER_OFFSET_ID, offset);
            yearLetterOnes.material.SetFloat(SHADER_SMUDGE_ID, smudge);
        }
        else if (pos == YearLetterPosition.tens)
        {
            lastYearTensOffset = offset;
            yearLetterTens.material.SetFloat(SHADER_OFFSET_ID, offset);
            yearLetterTens.material.SetFloat(SHADER_SMUDGE_ID, smudge);
        }
        else if (pos == YearLetterPosition.hundreds)
        {
            lastYearHundretsOffset = offset;
            yearLetterHundrets.material.SetFloat(SHADER_OFFSET_ID, offset);
            yearLetterHundrets.material.SetFloat(SHADER_SMUDGE_ID, smudge);
        }
        else if (pos == YearLetterPosition.thousands)
        {
            lastYearThousandsOffset = offset;
            yearLetterThousands.material.SetFloat(SHADER_OFFSET_ID, offset);
            yearLetterThousands.material.SetFloat(SHADER_SMUDGE_ID, smudge);
        }
    }

    /// <summary>
    /// Reads the digit's current _NumbersOffset from its material; an unmatched position returns 0.
    /// </summary>
    private float GetCurrentOffsetFromMaterial(YearLetterPosition pos)
    {
        float offset = 0;
        if (pos == YearLetterPosition.ones)
        {
            offset = yearLetterOnes.material.GetFloat(SHADER_OFFSET_ID);
        }
        else if (pos == YearLetterPosition.tens)
        {
            offset = yearLetterTens.material.GetFloat(SHADER_OFFSET_ID);
        }
        else if (pos == YearLetterPosition.hundreds)
        {
            offset = yearLetterHundrets.material.GetFloat(SHADER_OFFSET_ID);
        }
        else if (pos == YearLetterPosition.thousands)
        {
            offset = yearLetterThousands.material.GetFloat(SHADER_OFFSET_ID);
        }
        return offset;
    }
    #endregion Internal Functions

    #region Events

    /// <summary>
    /// Resolves the shader property IDs before any digit is written.
    /// </summary>
    void Awake()
    {
        SHADER_OFFSET_ID = Shader.PropertyToID(SHADER_OFFSET_PROPERTY);
        SHADER_SMUDGE_ID = Shader.PropertyToID(SHADER_SMUDGE_PROPERTY);
    }

    /// <summary>
    /// RegisterEventInterface entry point; until it is called, power and teleport changes don't
    /// reach the device.
    /// </summary>
    public void RegisterEvents()
    {
        PowersManager.Instance().PowerChanged += PowerChanged;
        PowersManager.Instance().TeleportingStarted += TeleportingStarted;
        PowersManager.Instance().TeleportingEnded += TeleportingEnded;
    }

    /// <summary>
    /// A teleport start shows the era opposite to where PlayerInPresent says the player is; its end
    /// shows the player's own era again.
    /// </summary>
    void TeleportingStarted()
    {
        RefreshDeviceTimeCURRENT(true);
    }

    void TeleportingEnded()
    {
        RefreshDeviceTimeCURRENT(false);
    }


    /// <summary>
    /// The activation state changes first, so turning the device off makes the refresh do nothing,
    /// and turning it on lets SetTime start its coroutines.
    /// </summary>
    private void PowerChanged(bool active)
    {
        gameObject.SetActive(active);
        RefreshDeviceTimeCURRENT();
    }

    private void RefreshDeviceTimeCURRENT(bool inverted = false)
    {
        if (gameObject.activeInHierarchy == true)
        {
            // setPresentTime equals PlayerInPresent unless inverted flips it: being in the present
            // with inverted set gives the past values.
            bool setPresentTime = false;
            if(PowersManager.Instance().PlayerInPresent == true )
            {
                if( inverted == false )
                {
                    setPresentTime = true;
                }
                else
                {
                    setPresentTime = false;
                }
            }
            else
            {
                if( inverted == false )
                {
                    setPresentTime = false;
                }
                else
                {
                    setPresentTime = true;
                }
            }

            // Both branches read year digits and time of day from PersistenceManager, animate them
            // with SetTime, then stop and replay the mechanism sound.
            if( setPresentTime == true )
            {
                SetTime(PersistenceManager.Instance().presentYearThousands, PersistenceManager.Instance().presentYearHundrets,
                   PersistenceManager.Instance().presentYearTens, PersistenceManager.Instance().presentYearOnes, PersistenceManager.Instance().presentTimeOfTheDay);
                AudioManager.Instance().StopAudioSound(yearsMechanismAudioItem);
                AudioManager.Instance().PlayAudioSound(yearsMechanismAudioItem);
            }
            else
            {
                SetTime(PersistenceManager.Instance().pastYearThousands, PersistenceManager.Instance().pastYearHundrets,
                   PersistenceManager.Instance().pastYearTens, PersistenceManager.Instance().pastYearOnes, PersistenceManager.Instance().pastTimeOfTheDay);
                AudioManager.Instance().StopAudioSound(yearsMechanismAudioItem);
                AudioManager.Instance().PlayAudioSound(yearsMechanismAudioItem);
            }
        }
    }

    #endregion Events

    #region Bubble

    /// <summary>
    /// Creates a calm or fast bubble under bubblesParent and sets its start and final local
    /// positions.
    /// </summary>
    void InstantiateBubble( bool calm )
    {
        UIBubble newBubble = null;
        if ( calm == true )
        {
            newBubble = Instantiate(calmBubblePrefab, bubblesParent);
        }
        else
        {
            newBubble = Instantiate(fastBubblePrefab, bubblesParent);
        }
        // Only X is jittered: a start marker at x 50 with spread 10 gives x between 40 and 60,
        // while y and z are copied from the marker.
        newBubble.StartPosition = new Vector3(bubblesStart.localPosition.x + UnityEngine.Random.Range(-bubblesStartRozptylXAxis, bubblesStartRozptylXAxis), bubblesStart.localPosition.y, bubblesStart.localPosition.z);
        newBubble.FinalPosition = new Vector3(bubblesEnd.localPosition.x + UnityEngine.Random.Range(-bubblesEndRozptylXAxis, bubblesEndRozptylXAxis), bubblesEnd.localPosition.y, bubblesEnd.localPosition.z);
    }

    #endregion Bubble
}
