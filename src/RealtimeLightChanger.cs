/*
 * Makes a Light drift without end. Intensity, local position and local rotation each chase a
 * random target drawn around the values captured in Start. Whenever a channel comes within 0.001
 * of its target, it draws a new target and a new time value. Each channel has its own toggle. Each
 * also chooses between SmoothDamp, where the value is a smoothing time in seconds, and
 * MoveTowards, where the same value is used as a rate per second.
 */
using UnityEngine;

/// <summary>
/// Ensures that GetComponent&lt;Light&gt;() in Start finds a Light on the same GameObject.
/// </summary>
[RequireComponent(typeof(Light))]
public class RealtimeLightChanger : MonoBehaviour
{
    #region Inspector

    [Header("Rotate")]
    [SerializeField] bool enabledRotate;
    /// <summary>
    /// When true, the rotation time values below are used as degrees per second rather than as
    /// smoothing times.
    /// </summary>
    [SerializeField] bool linearMovingRotation;

    [Header("Range")]
    [SerializeField] Vector3 fromRotationChange = Vector3.zero;
    [SerializeField] Vector3 toRotationChange = Vector3.zero;

    [Header("Properties")]
    [SerializeField] float fromSmoothTimeRotation = 0.3f;
    [SerializeField] float toSmoothTimeRotation = 0.3f;

    [Header("Position")]
    [SerializeField] bool enabledPosition;
    [SerializeField] bool linearMovingPosition;

    [Header("Range")]
    [SerializeField] Vector3 fromPositionChange = Vector3.zero;
    [SerializeField] Vector3 toPositionChange = Vector3.zero;

    [Header("Properties")]
    [SerializeField] float fromSmoothTimePosition = 0.3f;
    [SerializeField] float toSmoothTimePosition = 0.3f;

    [Header("Intensity")]
    [SerializeField] bool enabledIntensity;

    [Header("Range")]
    [SerializeField]  float fromIntensityChange;
    /// <summary>
    /// These are offsets from the base intensity. For example, a base of 2 with a range from -0.5
    /// to 0.5 gives targets between 1.5 and 2.5.
    /// </summary>
    [SerializeField]  float toIntensityChange;

    [SerializeField] bool linearMovingIntensity;

    [Header("Properties")]
    [SerializeField] float fromSmoothTimeIntensity = 0.3f;
    [SerializeField] float toSmoothTimeIntensity = 0.3f;

    #endregion

    #region Variables

    /// <summary>
    /// SmoothDamp velocity state; position and rotation keep one float per axis, so each axis
    /// damps independently of the others.
    /// </summary>
    float velocityRotation = 0.3f;
    /// <summary>
    /// Because these start at 0.3 rather than 0, the first SmoothDamp step begins with that
    /// velocity instead of from rest.
    /// </summary>
    float velocityRotationY = 0.3f;
    float velocityRotationZ = 0.3f;
    float velocityPosition = 0.3f;
    float velocityPositionY = 0.3f;
    float velocityPositionZ = 0.3f;
    float velocityIntensity = 0.3f;

    Light light;
    float newIntensityValue;

    /// <summary>
    /// Captured in Start and replaceable through REFLNODE_SetNewDefaultLightIntensity; each new
    /// intensity target is an offset from this value.
    /// </summary>
    float defaultLightIntensity;
    float newSmoothTimePosition;
    float newSmoothTimeRotation;
    float newSmoothTimeIntensity;

    Vector3 newPosition = Vector3.zero;
    Vector3 newRotation = Vector3.zero;

    Vector3 defaultPosition = Vector3.zero;
    Vector3 defaultRotation = Vector3.zero;
    #endregion

    #region StartUp
    /// <summary>
    /// The defaults must be captured before the first targets are drawn, because every target is an
    /// offset from them.
    /// </summary>
    void Start()
    {
        light = GetComponent<Light>();
        defaultLightIntensity = light.intensity;

        defaultPosition = transform.localPosition;
        // eulerAngles come back in the 0..360 range, so the rotation targets are offsets from that
        // form.
        defaultRotation = transform.localRotation.eulerAngles;

        setNewIntensity();
        setNewPosition();
        setNewRotation();

        newSmoothTimeIntensity = getNewSmoothTime(fromSmoothTimeIntensity, toSmoothTimeIntensity);
        newSmoothTimeRotation = getNewSmoothTime(fromSmoothTimeRotation, toSmoothTimeRotation);
        newSmoothTimePosition = getNewSmoothTime(fromSmoothTimePosition, toSmoothTimePosition);
    }

    #endregion

    #region SetValuesOnStewStart
    void setNewPosition()
    {
        newPosition = defaultPosition + new Vector3(Random.Range(fromPositionChange.x, toPositionChange.x), Random.Range(fromPositionChange.y, toPositionChange.y), Random.Range(fromPositionChange.z, toPositionChange.z));
    }

    void setNewRotation()
    {
        newRotation = defaultRotation + new Vector3(Random.Range(fromRotationChange.x, toRotationChange.x), Random.Range(fromRotationChange.y, toRotationChange.y), Random.Range(fromRotationChange.z, toRotationChange.z));
    }

    void setNewIntensity()
    {
        // Any channel sets its first target even while disabled, so enabling it later starts with
        // a target that has already been drawn.
        newIntensityValue = defaultLightIntensity + Random.Range(fromIntensityChange, toIntensityChange);
    }

    float getNewSmoothTime(float min, float max)
    {
        // Drawn uniformly between min and max, which lets each new target use a different pace.
        return Random.Range(min, max);
    }

    /// <summary>
    /// Only moves the base. The current target stays in place until it is reached, and the next
    /// intensity target is drawn around the new base.
    /// </summary>
    public void REFLNODE_SetNewDefaultLightIntensity(float newIntensity)
    {
        defaultLightIntensity = newIntensity;
    }

    #endregion

    #region Update

    private void Update()
    {
        // Nothing is updated on frames with zero delta time, for example while timeScale is 0.
        if (Time.deltaTime > 0)
        {
            if (enabledIntensity)
            {
                if (!linearMovingIntensity)
                {
                    // SmoothDamp can land within 0.001 of the target, which is what triggers the
                    // redraw below.
                    light.intensity = Mathf.SmoothDamp(light.intensity, newIntensityValue, ref velocityIntensity, newSmoothTimeIntensity);
                }
                else
                {
                    // Here the smoothing time acts as a rate. For example, 0.3 moves intensity by
                    // 0.3 per second, so a gap of 0.6 takes two seconds.
                    light.intensity = Mathf.MoveTowards(light.intensity, newIntensityValue, newSmoothTimeIntensity * Time.deltaTime);
                }

                // The velocity is not reset when a new target is drawn, so the motion carries its
                // current speed into the next target.
                if (Mathf.Abs(light.intensity - newIntensityValue) < 0.001)
                {
                    setNewIntensity();
                    newSmoothTimeIntensity = getNewSmoothTime(fromSmoothTimeIntensity, toSmoothTimeIntensity);
                }
            }


            if (enabledPosition)
            {
                if (!linearMovingPosition)
                {
                    // velocityPosition serves as the x-axis velocity, alongside velocityPositionY
                    // and velocityPositionZ.
                    transform.localPosition = new Vector3(Mathf.SmoothDamp(transform.localPosition.x, newPosition.x, ref velocityPosition, newSmoothTimePosition), Mathf.SmoothDamp(transform.localPosition.y, newPosition.y, ref velocityPositionY, newSmoothTimePosition), Mathf.SmoothDamp(transform.localPosition.z, newPosition.z, ref velocityPositionZ, newSmoothTimePosition));
                }
                else
                {
                    // Each axis moves at the full rate on its own, so the axes can finish at
                    // different times and a diagonal move covers more distance per second than a
                    // move along one axis.
                    transform.localPosition = new Vector3(Mathf.MoveTowards(transform.localPosition.x, newPosition.x, newSmoothTimePosition * Time.deltaTime), Mathf.MoveTowards(transform.localPosition.y, newPosition.y, newSmoothTimePosition * Time.deltaTime), Mathf.MoveTowards(transform.localPosition.z, newPosition.z, newSmoothTimePosition * Time.deltaTime));
                }

                // The check uses the distance across all three axes together, so a new target is
                // drawn only once every axis is close.
                if (Vector3.Distance(transform.localPosition, newPosition) < 0.001)
                {
                    setNewPosition();
                    newSmoothTimePosition = getNewSmoothTime(fromSmoothTimePosition, toSmoothTimePosition);
                }
            }


            if (enabledRotate)
            {
                if (!linearMovingRotation)
                {
                    // eulerAngles come back in 0..360, so each axis takes the shorter way to its
                    // target, which also reaches a negative offset.
                    transform.localRotation = Quaternion.Euler(new Vector3(Mathf.SmoothDampAngle(transform.localRotation.eulerAngles.x, newRotation.x, ref velocityRotation, newSmoothTimeRotation), Mathf.SmoothDampAngle(transform.localRotation.eulerAngles.y, newRotation.y, ref velocityRotationY, newSmoothTimeRotation), Mathf.SmoothDampAngle(transform.localRotation.eulerAngles.z, newRotation.z, ref velocityRotationZ, newSmoothTimeRotation)));
                }
                else
                {
                    // MoveTowardsAngle takes the shorter way around the circle, moving
                    // newSmoothTimeRotation degrees per second on each axis.
                    transform.localRotation = Quaternion.Euler(new Vector3(
                    Mathf.MoveTowardsAngle(transform.localRotation.eulerAngles.x, newRotation.x, newSmoothTimeRotation * Time.deltaTime),
                    Mathf.MoveTowardsAngle(transform.localRotation.eulerAngles.y, newRotation.y, newSmoothTimeRotation * Time.deltaTime),
                    Mathf.MoveTowardsAngle(transform.localRotation.eulerAngles.z, newRotation.z, newSmoothTimeRotation * Time.deltaTime)));
                }

                // Compares orientations, so an equivalent orientation written with different
                // angles counts as reached.
                if (Quaternion.Angle(transform.localRotation, Quaternion.Euler(newRotation)) < 0.001)
                {
                    // Draws a new rotation target and a new time value together; the angular
                    // velocities are kept, as with position.
                    setNewRotation();
                    newSmoothTimeRotation = getNewSmoothTime(fromSmoothTimeRotation, toSmoothTimeRotation);
                }
            }
        }
    }
    #endregion
}
