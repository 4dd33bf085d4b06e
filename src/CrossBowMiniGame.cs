/*
 * Runs a crossbow mini-game in which the player aims and fires arrows at scene targets. While the
 * game is entered, LateUpdate turns the crossbow's two axes to follow a helper point fixed to the
 * camera. When the main lever enters its trigger zone with both the loaded and magazine value
 * nodes true, a coroutine fires one arrow per interval until ten are fired or the lever leaves the
 * zone. Each arrow casts a ray to find what it will hit and schedules that target's effect for
 * when the arrow arrives, at distance divided by shootingSpeedMS. Effects include jug destruction,
 * bell torque and custom signals, and finish is decided by correctStageUsage.
 */
using System;
using System.Linq;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General;
using FENTATRA.General.Helpers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using FENTATRA.House.Helpers;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.MiniGames;

/// <summary>
/// The implemented handler interfaces are how lever drags, snapping and trigger-zone events reach
/// this class.
/// </summary>
public class CrossBowMiniGame : BaseMiniGame, IEndSnappingHandlerActionObject, IEnterTriggerZoneHandleActionObject, IInitializePotentialDragHandlerActionObject, IStartSnappingHandlerActionObject, IExitTriggerZoneHandleActionObject
{

    #region Inner classes/structs
    /// <summary>
    /// Pairs the collider an arrow ray can hit with the effects run on impact: the collider's
    /// object is hidden, activateTransform is shown, animWig restarts its "During" state and
    /// barelValueNode is set to 1.
    /// </summary>
    [System.Serializable]
    class WineJug
    {
        public Collider hitCollider;
        public Animator animWig;
        public Transform activateTransform;
        [Header("Value")]
        [SerializeField]
        public ValueNode barelValueNode;
    }
    #endregion

    #region Exposed members

    [SerializeField]
    SnapNormalRotationActionObject mainLever;

	[SerializeField]
	SnapNormalRotationActionObject leverToLoad;

	[Header("CrossbowLoaded")]
    [SerializeField]
    ValueNode crossBowLoaded;

    [Header("MagazinePlaced")]
    [SerializeField]
    ValueNode magazinePlaced;

    [SerializeField]
    Transform crossBowVerticalAxis;

    [SerializeField]
    Transform crossBowHorizontalAxis;

    [SerializeField]
    Transform tmpPoint;

    [SerializeField]
    Transform zoomPoint;

    [Header("Shooting")]
    [SerializeField]
    Animator crosbowAnimator;

    [SerializeField]
    float waitForNextShotInSeconds = 0.3f;

    [SerializeField]
    Transform crossbowCounter;

    [SerializeField]
    Transform crossbowMagazineHelper;

    [SerializeField]
    private List<Transform> arrows = new List<Transform>();

    [SerializeField]
    private float durationCrossbowMagazine = 0.2f;

    [SerializeField]
    private AnimationCurve phaseCurveCrossBowMagazine = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    [SerializeField]
    private float durationCrossbowLock = 0.3f;

    [SerializeField]
    private AnimationCurve phaseCurveCrossBowLock = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    [Header("Arrows info")]
    [SerializeField]
    private GameObject prefabArrow;

    [SerializeField]
    private List<Collider> enviromentHitColliders = new List<Collider>();

    [SerializeField]
    private Transform parentArrow;

    [SerializeField]
    private float shootingSpeedMS = 10f;

    /// <summary>
    /// Not serialized, so it stays linear and arrows move at constant speed along their path.
    /// </summary>
    private AnimationCurve speedCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    [SerializeField]
    private float destroyTimeArrowSeconds = 3f;

    [SerializeField]
    private float offsetCircle = 1f;

    [Header("Progress Enviroment Info")]
    [SerializeField]
    private List<Collider> canalNodeGrides = new List<Collider>();

    [SerializeField]
    private Collider bell;

    [SerializeField]
    private Rigidbody bellRb;

    [SerializeField]
    private List<Collider> bellDrop = new List<Collider>();

    [SerializeField]
    private float powerBellTorque = 5f;

    [SerializeField]
    List<Transform> wineJugsPresent = new List<Transform>();

    [SerializeField]
    private Collider targetDisc;

    [SerializeField]
    private List<WineJug> wineJugs = new List<WineJug>();
    #endregion

    #region Members

    /// <summary>
    /// While true, LateUpdate re-initialises the main lever every frame; a drag clears it and the
    /// end of snapping sets it again.
    /// </summary>
    bool refreshAOLever = true;
	private const int MAX_ARROWS = 10;
    private int countShootedJugs;
    /// <summary>
    /// One-based shot counter that also indexes arrows as indexOfArrow - 1, so arrows needs at
    /// least MAX_ARROWS entries.
    /// </summary>
    private int indexOfArrow = 1;
    /// <summary>
    /// Keeps the shooting loop running; cleared by the tenth shot or by the lever leaving its
    /// trigger zone.
    /// </summary>
    private bool shootCondition = true;
    private bool enableMiniGame;
    /// <summary>
    /// Set from outside through setSpoutReady; gates only the SPOUT progress signal, not the
    /// particle signal.
    /// </summary>
    private bool spoutIsReady = true;

    #endregion

    #region Awake and Initialization Functions

    public override void Awake()
    {
        base.Awake();
    }

    #endregion

    #region Back-end
    protected override bool IsMiniGameFinished()
    {
        bool ret = false;

        if (correctStageUsage())
        {
            ret = true;
        }

        return ret;
    }

    void enableColliders(List<Collider> colliders, bool enable)
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = enable;
        }
    }
    #endregion

    public override void enterMiniGame()
    {
        base.enterMiniGame();

        mainLever.enabledAllRigidBodyColliders(true);

        // Parenting to the camera source and resetting puts the aim helper at the camera, so
        // LookAt in LateUpdate yields the camera-to-target direction.
        tmpPoint.SetParent(CameraManager.Instance().CameraSourceActualT);
        tmpPoint.Reset();
        enableMiniGame = true;
        enableColliders(enviromentHitColliders, true);
	}

	public override void exitMiniGame()
	{
        base.exitMiniGame();

        mainLever.deactivateAO(true, true, true);
        enableMiniGame = false;
        enableColliders(enviromentHitColliders, false);
	}

	[Reflection]
    public void addShotWineJuge()
    {
        // Hides the present-jug markers in list order, one per destroyed jug, so wineJugsPresent
        // needs an entry for every jug that can be shot.
        wineJugsPresent[countShootedJugs].gameObject.SetActive(false);
        countShootedJugs++;
    }

    void createArrow()
    {
        GameObject goPrefabArrow = Instantiate(prefabArrow);
        goPrefabArrow.transform.SetParent(parentArrow);
        goPrefabArrow.Reset();

        RaycastHit hit;
        Coroutine arrowMove;
        // Arrows travel along their local -forward, matching the z decrease in moveArrowHit; only
        // the custom mini-game layer is tested.
        if (Physics.Raycast(goPrefabArrow.transform.position, -goPrefabArrow.transform.forward, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Layers.CUSTOM_MINIGAME_LAYER)))
        {
            // Travel time is distance over speed, e.g. a hit 15 units away at 10 units per second
            // lands after 1.5 s, and every effect below waits that long.
            arrowMove = StartCoroutine(moveArrowHit(goPrefabArrow, hit.distance / shootingSpeedMS, hit.distance));

            if (wineJugs.Any(p => p.hitCollider == hit.collider))
            {
                StartCoroutine(destroyWineJug(hit.distance / shootingSpeedMS, wineJugs.Find(p => p.hitCollider == hit.collider), goPrefabArrow));
                // Layer 2 is Unity's Ignore Raycast layer, which drops the jug from this mask so
                // later rays, including the one below, pass through it.
                hit.collider.gameObject.layer = 2;

                RaycastHit hit2;
                // A second ray continues from the hit point so a jug directly behind the first is
                // also broken, 0.3 s after the first.
                if (Physics.Raycast(hit.point, -goPrefabArrow.transform.forward, out hit2, Mathf.Infinity, 1 << LayerMask.NameToLayer(Layers.CUSTOM_MINIGAME_LAYER)) && wineJugs.Any(p => p.hitCollider == hit2.collider))
                {
                    hit2.collider.gameObject.layer = 2;
                    StartCoroutine(destroyWineJug(hit.distance / shootingSpeedMS + 0.3f, wineJugs.Find(p => p.hitCollider == hit2.collider), goPrefabArrow));
                }
            }

            if (canalNodeGrides.Contains(hit.collider))
            {
                StartCoroutine(sendSignalAfterSeconds("CANAL_GRILE_NODE", hit.distance / shootingSpeedMS, goPrefabArrow));
            }

            if (bellDrop.Contains(hit.collider))
            {
                // The bell is stopped when the shot is fired, not when the arrow arrives.
                bellRb.velocity = GeneralMath.VECTOR3_ZERO;
                bellRb.angularVelocity = GeneralMath.VECTOR3_ZERO;
                StartCoroutine(sendSignalAfterSeconds("BELL_DROP", hit.distance / shootingSpeedMS, goPrefabArrow));
            }

            if (bell == hit.collider)
            {
                // The bell collider gets a spin impulse on impact; bellDrop colliders send
                // BELL_DROP instead.
                StartCoroutine(sendTorqueAfterSeconds(hit.distance / shootingSpeedMS, goPrefabArrow));
            }

            if (targetDisc == hit.collider)
            {
                // The particle signal is sent on every disc hit; the progress signal is sent only
                // while the spout is ready.
                StartCoroutine(spoutParticle(hit.distance / shootingSpeedMS, goPrefabArrow));
                if (spoutIsReady)
                {
                    StartCoroutine(spoutProgress(hit.distance / shootingSpeedMS));
                }
            }
        }
        else
        {
            // On a miss the arrow flies for the full lifetime at shooting speed, e.g. 10 × 3 = 30
            // units over 3 s.
            arrowMove = StartCoroutine(moveArrowHit(goPrefabArrow, destroyTimeArrowSeconds, shootingSpeedMS * destroyTimeArrowSeconds));
        }

        // Every arrow, hit or miss, is destroyed after destroyTimeArrowSeconds, which also stops
        // its movement coroutine.
        StartCoroutine(destroyArrow(goPrefabArrow, arrowMove));
    }

    private IEnumerator spoutParticle(float duration, GameObject arrow)
    {
        yield return new WaitForSeconds(duration);
        arrow.SetActive(false);
        sendCustomSignal("SPOUT_PARTICLE");
    }

    private IEnumerator spoutProgress(float duration)
    {
        yield return new WaitForSeconds(duration);
        sendCustomSignal("SPOUT");
    }

    [Reflection]
    public void setSpoutReady(bool enable)
    {
        spoutIsReady = enable;
    }

    private IEnumerator sendTorqueAfterSeconds(float duration, GameObject arrow)
    {
        yield return new WaitForSeconds(duration);
        // Parenting the arrow to the bell makes it swing with the bell until destroyArrow removes
        // it.
        arrow.transform.SetParent(bell.transform);
        bellRb.AddTorque(bellRb.transform.up * powerBellTorque);
    }

    private IEnumerator sendSignalAfterSeconds(string signal, float duration, GameObject arrow)
    {
        yield return new WaitForSeconds(duration);
        arrow.SetActive(false);
        sendCustomSignal(signal);
    }

    private IEnumerator destroyWineJug(float waitForArrowHit, WineJug wine, GameObject arrow)
    {
        yield return new WaitForSeconds(waitForArrowHit);
        wine.hitCollider.gameObject.SetActive(false);
        wine.activateTransform.gameObject.SetActive(true);
        wine.animWig.Play("During", 0, 0f);
        wine.barelValueNode.Value = 1f;
        arrow.SetActive(false);

        addShotWineJuge();
    }

    private IEnumerator moveArrowHit(GameObject arrow, float duration, float hitDistance)
    {
        float timeElapsed = 0f;
        Vector3 initialPoint = arrow.transform.localPosition;
        Vector3 lastPoint = arrow.transform.localPosition;
        lastPoint.z -= hitDistance;

        // Both endpoints are fixed in world space before the arrow is reparented, and position is
        // set in world space, so later crossbow rotation does not bend an arrow already in flight.
        Vector3 initialPointInWorldSpace = arrow.transform.TransformPoint(initialPoint);
        Vector3 lastPointInWorldSpace = arrow.transform.TransformPoint(lastPoint);

        arrow.transform.SetParent(gameObject.transform);

        //Loop every frame to make lerp in position with time and speed curve.
        while (duration >= timeElapsed)
        {
            timeElapsed += Time.deltaTime;
            // Clamping keeps the curve input at 1 on the final frame, so the arrow stops exactly
            // at the end point instead of overshooting.
            float phaseClamp01 = Mathf.Clamp01(timeElapsed / duration);
            arrow.transform.position = Vector3.Lerp(initialPointInWorldSpace, lastPointInWorldSpace, speedCurve.Evaluate(phaseClamp01));

            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        }
    }

    private IEnumerator destroyArrow(GameObject go, Coroutine arrowMove)
    {
        yield return new WaitForSeconds(destroyTimeArrowSeconds);
        StopCoroutine(arrowMove);
        Destroy(go);
    }

    private IEnumerator startShooting()
    {
        // Reset here because exiting the zone or the last shot of a previous round left it false.
        shootCondition = true;
        do
        {
            createArrow();

            // Hides one arrow model in the magazine per shot.
            arrows[indexOfArrow - 1].gameObject.SetActive(false);

            // indexOfArrow counts from 1, so the tenth shot is the last. It then starts again from 1
            // and releases the lever for the next round.
            if (indexOfArrow == MAX_ARROWS)
            {
                crosbowAnimator.Play("DuringThird", 0, 0f);
                sendCustomSignal("LAST_SHOT");
                shootCondition = false;
                // Set to 0 rather than 1 because the increment below runs after this branch,
                // giving 1 for the next round.
                indexOfArrow = 0;
                // Releases the lever so the player must pull it again for a new round of ten.
                mainLever.deactivateAO(false, false, true);
            }
            else
            {
                crosbowAnimator.Play("DuringSecond", 0, 0f);
            }

            // Advances the magazine and counter visuals on each shot, each with its own duration
            // and curve.
            CustomCoroutinesManager.Instance().rotationCustom(crossbowMagazineHelper, durationCrossbowMagazine, phaseCurveCrossBowMagazine, 0f, 5f, 0f);
            CustomCoroutinesManager.Instance().rotationCustom(crossbowCounter, durationCrossbowLock, phaseCurveCrossBowLock, 0f, 45f, 0f);
            indexOfArrow++;

            // The condition is checked only after this wait, so leaving the zone stops the next
            // shot, not the one already fired.
            yield return new WaitForSeconds(waitForNextShotInSeconds);
        }
        while (shootCondition);
    }

    #region Callbacks

    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        // Firing needs both the crossbow loaded and the magazine placed; otherwise the lever is
        // released and a signal names what is missing.
        if(currentAO == mainLever)
		{
            if (crossBowLoaded.GetValueAsBool)
            {
                if (magazinePlaced.GetValueAsBool)
                {
                    StartCoroutine(startShooting());
                }
                else
                {
                    mainLever.deactivateAO(false, false, true);
                    sendCustomSignal("BBT_NOT_ARROWS");
                }
            }
            else
            {
                mainLever.deactivateAO(false, false, true);
                sendCustomSignal("BBT_NOT_LOADED");
            }
        }
		else if (currentAO == leverToLoad)
		{
            // The loading lever only reports loading; crossBowLoaded is read here but not written.
            sendCustomSignal("LOADED_CROSSBOW", true);
		}
    }

    private void LateUpdate()
    {
        if (enableMiniGame)
        {
            tmpPoint.LookAt(zoomPoint);
            // Yaw follows the helper plus 180°, while the existing x and z are kept.
            crossBowHorizontalAxis.rotation = Quaternion.Euler(crossBowHorizontalAxis.rotation.eulerAngles.x, tmpPoint.rotation.eulerAngles.y + 180f, crossBowHorizontalAxis.rotation.eulerAngles.z);
            // Pitch goes into the z axis, negated and offset, e.g. helper pitch 10° with
            // offsetCircle 1 gives z = -9.
            crossBowVerticalAxis.rotation = Quaternion.Euler(crossBowVerticalAxis.rotation.eulerAngles.x, crossBowVerticalAxis.rotation.eulerAngles.y, -tmpPoint.rotation.eulerAngles.x + offsetCircle);
            // Called after the axes are set so the camera update in this frame uses the new
            // crossbow pose.
            CameraManager.Instance().LateUpdate();

            if (refreshAOLever)
            {
                mainLever.hardInitAO();
            }
        }
	}


    public void OnInitializePotentialDragActionObject(PointerEventData eventData, BaseActionObject current)
    {
        // Stops per-frame lever re-initialisation and camera motion so the drag is not overridden.
        refreshAOLever = false;
        CameraManager.Instance().stopCameraMove();
    }

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Input stays locked for the whole snap and is unlocked in OnEndSnappingActionObject.
        LogicControllerManager.Instance().LockEverything();
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        refreshAOLever = true;
        LogicControllerManager.Instance().UnlockEverything();
    }


    public void OnExitTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        // Ends the shooting loop after its current wait, whichever object left the zone.
        shootCondition = false;
    }

    #endregion
}
