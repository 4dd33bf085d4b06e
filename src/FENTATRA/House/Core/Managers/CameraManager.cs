/*
 * Positions the main camera each frame and drives its screen effects. It also runs a hidden second
 * camera that follows the main one at a world offset and renders into a shared texture. During a
 * stage transition, CoreTimingUpdate fills the shared source, target, up and FOV fields from the
 * transition module and applies drag inertia; otherwise CoreTimingLateUpdate gets that pose from
 * the stage camera module. CoreTimingLateUpdate then adds the pinch zoom and bump offsets, places
 * the camera and moves the second camera to match. Fades, FOV, depth of field, bloom, fog, time
 * jump and bump each run as one coroutine per kind, and a new request replaces the running one.
 * Init must run first, because it creates the cameras, helper objects and render texture that
 * everything else uses.
 */
using System.Collections;
using System.IO;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.General.InputControl;
using FENTATRA.House.Core.Cameras;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Helpers;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace FENTATRA.House.Core.Managers
{
    /// <summary>
    /// Singleton hooked into the core timing loop; Init creates almost every runtime object below
    /// only in play mode, so in edit mode those fields stay unset.
    /// </summary>
    public class CameraManager : MonoSingleton<CameraManager>, IUpdatedFromCoreTiming
    {
        //OTHER FIELDS
        public Shader ShaderForOtherWorldReset;
        public Shader ShaderForOtherWorldPunchthrough;

        /// <summary>
        /// Asset material of the time-jump quad; TimeJumpEffect writes _S, _EdgeSize and _Edges
        /// straight onto it each frame.
        /// </summary>
        public Material TimeJumpEffectMat;

        /// <summary>
        /// Built on first request from the matching shader field and cached, so every caller shares
        /// one instance and a property change on it reaches all users.
        /// </summary>
        private Material hackPunchThrough;
        private Material hackResetForPortalsNearPlayer;
        public Material GetHackPunchThroughMaterial() {
            if (hackPunchThrough == null) {
                hackPunchThrough = new Material(ShaderForOtherWorldPunchthrough);
            }
            return hackPunchThrough;
        }
        /// <summary>
        /// Init requests this one to build the reset quad on the other-world camera, so its shader
        /// must be assigned before Init runs.
        /// </summary>
        public Material GetHackResetForPortalsNearPlayer() {
            if (hackResetForPortalsNearPlayer == null) {
                hackResetForPortalsNearPlayer = new Material(ShaderForOtherWorldReset);
            }
            return hackResetForPortalsNearPlayer;
        }



        //Virtual positions
        [HideInInspector] public TheHousePostEffect HousePostEffect;
        [HideInInspector] public TheHouseEffect HouseEffect;

        /// <summary>
        /// Colour last written to the fade overlay; each new fade starts from it, so an interrupted
        /// fade continues from where it stopped instead of jumping.
        /// </summary>
        private Color currentFadingColor = Color.clear;

        //Camera real positions and angles
        private GameObject focalPoint, _cameraSourceActual, _cameraTargetActual;
        /// <summary>
        /// Pose for the current frame, written either by the transition module (during a
        /// transition) or by the stage module's ExecuteNextStep, and read by CoreTimingLateUpdate
        /// to place the camera.
        /// </summary>
        private Vector3 _cameraSource = GeneralMath.VECTOR3_ZERO;
        private Vector3 _cameraTarget = GeneralMath.VECTOR3_ZERO;
        private Vector3 _vectorUp = GeneralMath.VECTOR3_UP;
        /// <summary>
        /// Values of zero or below mean no FOV change; CoreTimingLateUpdate only applies values
        /// above zero.
        /// </summary>
        private float _fov = -1;

        //Cur stage camera module
        private BaseCameraModule stageCameraModule;
        /// <summary>
        /// Only sampled in CoreTimingUpdate while the stage manager reports a transition.
        /// </summary>
        private BaseTransitionModule transitionModule;
        /// <summary>
        /// Cleared by CoreTimingLateUpdate once its phase reaches 0 or 1, after which post-process
        /// values are no longer overwritten until a new module is set.
        /// </summary>
        private BaseTransitionPostProcessModule transitionPostProcessModule;

        //camera view plane
        private BoxCollider planeFitterBoxCollider;

        //Camera attributes
        private float _fieldOfView;
        private float _nearClipPlane;
        private float _farClipPlane;

        //Drag/Touch camera control
        private bool _cameraLookAround = false;
        /// <summary>
        /// True only during the forward phase of a bump; StartCameraBump may replace a running bump
        /// only while this is set.
        /// </summary>
        private bool cameraBumpCanInterrupt = false;
        /// <summary>
        /// Signed forward offset reached in the bump's return phase; a replacing bump starts its
        /// backward move from it so the camera does not snap.
        /// </summary>
        private float cameraBumpPhase2Distance = 0;
        /// <summary>
        /// Added to the camera position in every placement branch of CoreTimingLateUpdate.
        /// </summary>
        private Vector3 cameraBumpOffset = Vector3.zero;
        /// <summary>
        /// Last scaled drag delta, kept so EndCameraLookAround can turn the final swipe into
        /// inertia.
        /// </summary>
        private Vector2 _lastCameraLookAroundDelta;
        //Inertia after touch move
        private Vector2 inertiaDirectionNormalized = Vector2.zero;
        private float inertiaStartMagnitude = 0f;
        private float inertiaElapsedTime = 0f, inertiaTiming = 0f;

        //Types
        private bool ARGB32TEXFORMATRENDERTEXSupported = false;

        //Render textures
        private RenderTexture portalRenderTexture;
        private RenderTexture gameCameraRenderTexture;

        private Canvas fadeCanvas;
        private Image fadeImage;
        //Camera cache
        private Camera gameCamera;
        private Camera otherWorldCamera;
        private AudioSource cameraMovementAudioSource;

        /// <summary>
        /// Reference count changed by +1 or -1 calls; the other-world camera renders only while it
        /// is above zero.
        /// </summary>
        private int howManyPortalsAreActiveAndVisibleToCamera = 0;
        //Coroutines
        #region camera Stuff

        private IEnumerator cameraFadingEffectCoroutine;
        /// <summary>
        /// Each effect keeps its running coroutine so its Start method can stop the previous run of
        /// the same effect before starting a new one, keeping two runs from writing the same
        /// values.
        /// </summary>
        private IEnumerator cameraFOVCoroutine;
        private IEnumerator DepthOfFieldCoroutine;
        private IEnumerator BloomCoroutine;
        private IEnumerator FogCoroutine;
        /// <summary>
        /// Unlike the other handles, CameraBump clears this itself when it finishes, which is how
        /// StartCameraBump tells whether a bump is still running.
        /// </summary>
        private IEnumerator cameraBumpCoroutine;

        #endregion

        #region time stuff

        /// <summary>
        /// Quads placed just past each camera's near plane; the time-jump effect shows the main one
        /// and hides the reset one while it runs, then swaps back.
        /// </summary>
        private GameObject otherWorldCameraReset, timeChangeMainPlane;
        /// <summary>
        /// Non-null while a time jump runs; that run holds one count on the portal counter.
        /// </summary>
        private IEnumerator TimeJumpEffectCoroutine;

        #endregion

        #region Click specific camera stuff

        /// <summary>
        /// Signed zoom amount: positive moves the camera toward the target and turns the view
        /// toward InStageZoomPoint, negative backs it away along the view line, and zero leaves the
        /// module pose unchanged.
        /// </summary>
        private float InStageZoomPhase = 0;
        /// <summary>
        /// How far the look point turns toward the pinch point; 0.5 for a pinch at screen centre
        /// and 0 at any screen edge.
        /// </summary>
        private float InStageZoomWidthCorrection = 0;
        private float InStageZoomWidthCorrectionTarget = 0;
        public float InStageZoomSpeedX = 1.5f;

        /// <summary>
        /// World point under the pinch midpoint, smoothed toward InStageZoomPointTarget by
        /// newInStageMovement.
        /// </summary>
        private Vector3 InStageZoomPoint = Vector3.zero;
        private Vector3 InStageZoomPointTarget = Vector3.zero;
        /// <summary>
        /// False until the first frame of a pinch after a reset; newInStageMovement then snaps
        /// point and correction to their targets instead of smoothing from old values.
        /// </summary>
        private bool FirstTimeUsed = false;

        /// <summary>
        /// Eases from 0 to 1 and is used as the blend weight when the zoom resets.
        /// </summary>
        public AnimationCurve InStageZoomResetCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 3f),new Keyframe(1f, 1f, 0f, 0f));
        /// <summary>
        /// Scales the change in pinch distance, measured as a fraction of screen height, before it
        /// becomes a zoom phase target.
        /// </summary>
        public float InStageZoomResolutionNormalizator = 2.5f;
        public float InStageZoomResetDuration = 1f;
        public float InStageZoomingSmoothTime = 0.15f;

        private IEnumerator TInStageZoomResetCoroutine;
        private IEnumerator TInStageZoomNEWCoroutine;
        /// <summary>
        /// Set when a pinch starts outside a transition and cleared when a reset starts; pinch move
        /// and end events do nothing while it is false.
        /// </summary>
        private bool StageZoomInInited = false;
        /// <summary>
        /// SmoothDamp velocity for the zoom phase, zeroed at each pinch start.
        /// </summary>
        private float InStageZoomingVelocity;

        /// <summary>
        /// SmoothDamp velocities for the zoom point and width correction, zeroed each time
        /// newInStageMovement enters its smoothing loop.
        /// </summary>
        private Vector3 velocQWE;
        private float velcasdasdas;

        /// <summary>
        /// Largest absolute normalized pinch distance seen in the current pinch, never below 1;
        /// dividing by it keeps the phase target within -1..1.
        /// </summary>
        private float MAXREACHED = 1f;

        #endregion

        /// <summary>
        /// Positions of the helper objects that CoreTimingLateUpdate sets to the current source and
        /// target; these only exist after Init.
        /// </summary>
        public Vector3 CameraSourceActualWPosition => _cameraSourceActual.transform.position;
        public Transform CameraSourceActualT => _cameraSourceActual.transform;
        public Vector3 CameraTargetActualWPosition => _cameraTargetActual.transform.position;

        /// <summary>
        /// World point one unit above the main camera along its own up axis.
        /// </summary>
        public Vector3 CameraUpAdditionalPointActualWPosition => GameCamera.transform.up + GameCamera.transform.position;

        public AudioSource CameraMovementAudioSource {
            get { return cameraMovementAudioSource; }
            private set { cameraMovementAudioSource = value; }
        }

        public Camera GameCamera {
            get { return gameCamera; }
            private set { gameCamera = value; }
        }

        public Camera OtherWorldCamera {
            get { return otherWorldCamera; }
            private set { otherWorldCamera = value; }
        }

        /// <summary>
        /// Each of these three setters writes the value to both cameras, so they stay identical,
        /// and resizes the plane fitter to the new frustum.
        /// </summary>
        public float FieldOfView {
            get { return _fieldOfView; }
            set {
                _fieldOfView = value;
                gameCamera.fieldOfView = _fieldOfView;
                otherWorldCamera.fieldOfView = _fieldOfView;
                refreshPlaneFitter();
            }
        }
        public float NearClipPlane {
            get { return _nearClipPlane; }
            set {
                _nearClipPlane = value;
                gameCamera.nearClipPlane = _nearClipPlane;
                otherWorldCamera.nearClipPlane = _nearClipPlane;
                refreshPlaneFitter();
            }
        }
        public float FarClipPlane {
            get { return _farClipPlane; }
            set {
                _farClipPlane = value;
                gameCamera.farClipPlane = _farClipPlane;
                otherWorldCamera.farClipPlane = _farClipPlane;
                refreshPlaneFitter();
            }
        }

        public bool CameraLookAround => _cameraLookAround;

        #region Init
        /// <summary>
        /// Setup runs only in play mode. The order matters: the main camera has to be found before
        /// anything attaches to it, and its FOV and clip values are cached before the other-world
        /// camera copies them.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (Application.isPlaying) {
                CoreTimingManager.Instance().Register(this, CoreTimingManager.CoreTimingPriorityTableUpdate.CameraManager);
                GlobalInputManager.Instance().DoubleTouching += CameraManager_DoubleTouching;
                GlobalInputManager.Instance().DoubleTouchingStarted += CameraManager_DoubleTouchingStarted;
                GlobalInputManager.Instance().DoubleTouchingEnded += CameraManager_DoubleTouchingEnded;

                StageManager.Instance().EnteredStage += CameraManager_EnteredStage;

                // Needs a camera tagged as main in the scene.
                gameCamera = Camera.main.GetComponent<Camera>();

                // Silent looping source on the main camera's object; it starts at volume 0 and is
                // exposed through CameraMovementAudioSource.
                CameraMovementAudioSource = gameCamera.gameObject.AddComponent<AudioSource>();
                CameraMovementAudioSource.volume = 0;
                CameraMovementAudioSource.loop = true;
                CameraMovementAudioSource.playOnAwake = false;
                CameraMovementAudioSource.outputAudioMixerGroup = AudioMixerManager.Instance().soundEffectsMixerGroup;

                // Clears the OTHER_WORLD_CAM_OPT layer bit so the main camera skips those objects;
                // if that layer were index 9, bit value 512 would be removed from the mask.
                gameCamera.cullingMask &= ~(1 << LayerMask.NameToLayer(Layers.OTHER_WORLD_CAM_OPT));

                HousePostEffect = gameCamera.GetComponent<TheHousePostEffect>();
                HouseEffect = gameCamera.GetComponent<TheHouseEffect>();

                _fieldOfView = gameCamera.fieldOfView;
                _nearClipPlane = gameCamera.nearClipPlane;
                _farClipPlane = gameCamera.farClipPlane;

                // Empty helpers under the manager; the focal point is later reparented to the
                // stage's depth-of-field target, and the two Actual objects carry the applied
                // pose.
                focalPoint = new GameObject("FocalPoint");
                focalPoint.transform.parent = transform;

                _cameraSourceActual = new GameObject("CameraSourceActual");
                _cameraSourceActual.transform.parent = transform;

                _cameraTargetActual = new GameObject("CameraTargetActual");
                _cameraTargetActual.transform.parent = transform;

                // Overlay canvas for fades, drawn above the game UI at the fade sorting order
                // until a fade sets its own order.
                this.fadeCanvas = new GameObject("CameraFadeCanvas", typeof(Canvas)).GetComponent<Canvas>();
                this.fadeCanvas.transform.SetParent(transform);
                this.fadeCanvas.sortingOrder = Layers.GAME_UI_LAYER_FADE_CANVAS_ORDER;
                this.fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

                this.fadeImage = new GameObject("CameraFadeImage", typeof(Image)).GetComponent<Image>();
                this.fadeImage.transform.SetParent(this.fadeCanvas.transform);
                this.fadeImage.rectTransform.localPosition = GeneralMath.VECTOR3_ZERO;
                // Sized once to the screen dimensions at Init time and starting fully clear.
                this.fadeImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
                this.fadeImage.color = currentFadingColor;

                // Second camera that matches the main camera's lens, with HDR and MSAA off; it
                // stays disabled until the portal counter rises above zero.
                this.otherWorldCamera = new GameObject("OtherWorldCamera", typeof(Camera)).GetComponent<Camera>();
                this.otherWorldCamera.fieldOfView = _fieldOfView;
                this.otherWorldCamera.nearClipPlane = _nearClipPlane;
                this.otherWorldCamera.farClipPlane = _farClipPlane;
                this.otherWorldCamera.allowHDR = false;
                this.otherWorldCamera.allowMSAA = false;
                this.otherWorldCamera.transform.SetParent(transform);
                this.otherWorldCamera.transform.localPosition = GeneralMath.VECTOR3_ZERO;
                this.otherWorldCamera.enabled = false;

                // Needs gameCamera and its FOV and far plane, so it runs after they are read.
                SetFarPlaneFitter();

                // The time-jump quad starts hidden, while the reset quad on the other-world camera
                // stays active using the lazily built reset material.
                timeChangeMainPlane = CreateQuadInFrontOfCamera("TimeJumpEffectPlane", gameCamera, TimeJumpEffectMat);
                timeChangeMainPlane.SetActive(false);
                otherWorldCameraReset = CreateQuadInFrontOfCamera("OtherWorldCameraReset", otherWorldCamera, GetHackResetForPortalsNearPlayer());

                ARGB32TEXFORMATRENDERTEXSupported = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32);

                if (ARGB32TEXFORMATRENDERTEXSupported) {
                    // Screen-sized ARGB32 texture with a 24-bit depth buffer; the other-world
                    // camera renders into it and shaders read it through the global _OtherWorldRT.
                    portalRenderTexture = new RenderTexture(Mathf.FloorToInt(Screen.width), Mathf.FloorToInt(Screen.height),
                        24, RenderTextureFormat.ARGB32);
                    portalRenderTexture.Create();

                    otherWorldCamera.targetTexture = portalRenderTexture;
                    Shader.SetGlobalTexture("_OtherWorldRT", portalRenderTexture);
                }

                // Applies the current antialiasing quality setting once at startup.
                UpdateCameraPostProcesses();
            }
        }

        /// <summary>
        /// Every stage entry eases the pinch zoom back to zero over the transition's duration.
        /// </summary>
        private void CameraManager_EnteredStage(StageControl newStageControl, float tranDur) {
            ResetInStageZoom(tranDur);
        }
        #endregion

        /// <summary>
        /// Stops the smoothing and any earlier reset, then starts a new reset; a negative duration
        /// uses InStageZoomResetDuration and zero ends on the first run.
        /// </summary>
        private void ResetInStageZoom(float tranDur) {

            if (TInStageZoomNEWCoroutine != null) {
                StopCoroutine(TInStageZoomNEWCoroutine);
            }
            if (TInStageZoomResetCoroutine != null) {
                StopCoroutine(TInStageZoomResetCoroutine);
            }
            TInStageZoomResetCoroutine = InStageZoomPhaseReseting(tranDur);
            StartCoroutine(TInStageZoomResetCoroutine);
        }
        /// <summary>
        /// Captures the phase and point at start and eases them toward 0 and the current camera
        /// target; for example, with a 1 s duration, half a second in, the phase equals Lerp(start,
        /// 0, curve(0.5)).
        /// </summary>
        private IEnumerator InStageZoomPhaseReseting(float tranDur) {
            this.StageZoomInInited = false;

            float localSIPhase = InStageZoomPhase;
            Vector3 localSIPoint = InStageZoomPoint;

            float durationLocal;
            if (tranDur < 0) {
                durationLocal = InStageZoomResetDuration;
            }
            else {
                durationLocal = tranDur;
            }

            float dTime = 0f;
            float normalTime;

            // The last step can push dTime past the duration, so normalTime may exceed 1 and the
            // curve's value there sets the final phase.
            while (dTime < durationLocal) {
                dTime += Time.deltaTime;
                normalTime = dTime / durationLocal;

                InStageZoomPhase = Mathf.Lerp(localSIPhase, 0, InStageZoomResetCurve.Evaluate(normalTime));
                InStageZoomPoint = Vector3.Lerp(localSIPoint, this._cameraTargetActual.transform.position, InStageZoomResetCurve.Evaluate(normalTime));

                yield return null;
            }
            // With zero duration the loop never runs, so the phase is set to 0 here; longer resets
            // end on the curve's last evaluated value.
            if (tranDur == 0) {
                this.InStageZoomPhase = 0;
            }
            // Lets the next pinch snap to its fresh targets.
            this.FirstTimeUsed = false;
        }
        /// <summary>
        /// Takes the screen midpoint of the two touches and projects it into the world at the
        /// camera-to-target distance, giving the zoom point, then sets the width correction from
        /// how central the midpoint is.
        /// </summary>
        private void CalcNewTargetsInStageZoomIN(Vector3 pos1, Vector3 pos2) {
            Vector3 centre = (pos1 + pos2) / 2;
            // ScreenToWorldPoint reads z as distance from the camera, so the point lands at the
            // target's depth.
            centre.z = Vector3.Distance(_cameraSourceActual.transform.position, _cameraTargetActual.transform.position);

            InStageZoomPointTarget = this.gameCamera.ScreenToWorldPoint(centre);
            //Calc correction
            float xNormalized = 1 - Mathf.Clamp01(Mathf.Abs(centre.x - Screen.width / 2) / (Screen.width / 2));
            float yNormalized = 1 - Mathf.Clamp01(Mathf.Abs(centre.y - Screen.height / 2) / (Screen.height / 2));

            // The less central axis decides, and halving puts the target in 0..0.5.
            InStageZoomWidthCorrectionTarget = Mathf.Min(xNormalized, yNormalized);
            InStageZoomWidthCorrectionTarget *= 0.5f;
        }

        /// <summary>
        /// Ignored during transitions; otherwise it cancels a running reset, aims at the new pinch
        /// centre, resets the per-pinch normalization and velocity, and restarts the smoothing
        /// coroutine.
        /// </summary>
        private void CameraManager_DoubleTouchingStarted(Vector3 pos1, Vector3 pos2) {
            if (!StageManager.Instance().InTransition) {
                if (TInStageZoomResetCoroutine != null) {
                    StopCoroutine(TInStageZoomResetCoroutine);
                }

                CalcNewTargetsInStageZoomIN(pos1, pos2);
                StageZoomInInited = true;
                MAXREACHED = 1f;
                InStageZoomingVelocity = 0;

                if (TInStageZoomNEWCoroutine != null) {
                    StopCoroutine(TInStageZoomNEWCoroutine);
                }
                // 0.25 s is the SmoothDamp time for the point and width correction.
                TInStageZoomNEWCoroutine = newInStageMovement(0.25f, InStageZoomPointTarget, InStageZoomWidthCorrectionTarget);
                StartCoroutine(TInStageZoomNEWCoroutine);
            }
        }

        /// <summary>
        /// A zero magnitude keeps the inertia timer running but moves by nothing for the remaining
        /// time.
        /// </summary>
        public void stopCameraMove() {
            inertiaStartMagnitude = 0;
        }
        /// <summary>
        /// Never finishes by itself; only StopCoroutine ends it. After one frame it snaps to the
        /// given values on the first pinch since a reset, then keeps smoothing toward the targets
        /// that CalcNewTargetsInStageZoomIN updates.
        /// </summary>
        private IEnumerator newInStageMovement(float tranDur, Vector3 InStageZoomPointNew, float InStageZoomWidthCorrectionNew) {
            while (true) {
                yield return null;
                if (!this.FirstTimeUsed) {
                    this.InStageZoomWidthCorrection = this.InStageZoomWidthCorrectionTarget = InStageZoomWidthCorrectionNew;
                    this.InStageZoomPoint = this.InStageZoomPointTarget = InStageZoomPointNew;
                    this.FirstTimeUsed = true;
                }
                velocQWE = Vector3.zero;
                velcasdasdas = 0;
                while (true) {
                    this.InStageZoomPoint = Vector3.SmoothDamp(this.InStageZoomPoint, this.InStageZoomPointTarget, ref velocQWE, tranDur);
                    this.InStageZoomWidthCorrection = Mathf.SmoothDamp(this.InStageZoomWidthCorrection, this.InStageZoomWidthCorrectionTarget, ref velcasdasdas, tranDur);
                    yield return null;
                }
            }
        }
        /// <summary>
        /// Compares the distance between the first touch pair with the distance between the second
        /// pair; a growing distance also re-aims the zoom at the second pair's midpoint.
        /// </summary>
        private void CameraManager_DoubleTouching(Vector3 s1Pos, Vector3 s2Posm, Vector3 c1Pos, Vector3 c2Pos) {
            if (StageZoomInInited) {

                float firstDist = Vector3.Distance(s1Pos, s2Posm);
                float secondDist = Vector3.Distance(c1Pos, c2Pos);

                float deltaDist = secondDist - firstDist;

                if (deltaDist > 0) {
                    CalcNewTargetsInStageZoomIN(c1Pos, c2Pos);
                }

                // With a normalizator of 2.5 and a screen height of 1000, spreading by 200 px
                // gives 0.5; a later 600 px spread gives 1.5, which raises MAXREACHED to 1.5 and
                // maps to 1, and 200 px then gives 0.33.
                float normalizedDist = deltaDist * InStageZoomResolutionNormalizator / Screen.height;
                if (MAXREACHED < Mathf.Abs(normalizedDist)) {
                    MAXREACHED = Mathf.Abs(normalizedDist);
                }
                normalizedDist /= MAXREACHED;

                // The phase eases toward the target instead of jumping, using the velocity that
                // was reset when the pinch started.
                this.InStageZoomPhase = Mathf.SmoothDamp(this.InStageZoomPhase, normalizedDist, ref this.InStageZoomingVelocity, InStageZoomingSmoothTime);

                int resValue;
                // A portal operation in progress or a positive resValue cancels the zoom by
                // resetting it; otherwise a zoom-in releases any objects the ray caster reports as
                // held.
                bool AOUnderControl = PhysicRayCaster.Instance().isAOUnderControl(out resValue);
                if (PowersManager.Instance().OperatingPortalInProgress) {
                    ResetInStageZoom(-1);
                }
                else if (resValue > 0) {
                    ResetInStageZoom(-1);
                }
                else if (this.InStageZoomPhase > 0) {
                    if (AOUnderControl) {
                        PhysicRayCaster.Instance().ReleaseAllAOsForInStageZoom();
                    }
                }
            }
        }
        /// <summary>
        /// Ending the pinch always eases the zoom back to zero over the default duration.
        /// </summary>
        private void CameraManager_DoubleTouchingEnded() {
            if (StageZoomInInited) {
                ResetInStageZoom(-1);
            }
        }

        /// <summary>
        /// Builds a 2 by 2 quad as a child of the camera, 0.01 units past its near clip plane and
        /// facing it, with light probes, reflection probes, shadows and motion vectors turned off,
        /// so it draws only the given material over the view.
        /// </summary>
        private GameObject CreateQuadInFrontOfCamera(string name, Camera parent, Material m) {
            //creation
            var goFrontMask = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer)) as GameObject;
            goFrontMask.transform.SetParent(parent.transform);
            goFrontMask.transform.localRotation = Quaternion.identity;
            goFrontMask.transform.localPosition = GeneralMath.VECTOR3_ZERO;
            // The distance comes from the near plane at creation; nothing here moves the quad when
            // NearClipPlane changes later.
            goFrontMask.transform.Translate(goFrontMask.transform.forward * (parent.nearClipPlane + 0.01f), Space.World);

            MeshFilter meshFilter = goFrontMask.GetComponent<MeshFilter>();
            Mesh frontMesh = new Mesh();
            meshFilter.mesh = frontMesh;
            float MaxPos = 1.0f;
            float MaxPosY = 1.0f;
            frontMesh.vertices = new[] { new Vector3(-MaxPos, -MaxPosY, 0f)
                                       , new Vector3(MaxPos, -MaxPosY, 0f)
                                       , new Vector3(-MaxPos, MaxPosY, 0f)
                                       , new Vector3(MaxPos, MaxPosY, 0f) };

            // Winding 0-2-1 and 2-3-1 is clockwise when seen from the camera, so the front face
            // looks back at the camera, matching the -Z normals.
            frontMesh.triangles = new[] { 0
                                        , 2
                                        , 1
                                        , 2
                                        , 3
                                        , 1 };
            frontMesh.normals = new[] { -Vector3.forward
                                      , -Vector3.forward
                                      , -Vector3.forward
                                      , -Vector3.forward };

            //mesh renderer
            var meshRenderer = goFrontMask.GetComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = m;
            meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            return goFrontMask;
        }
        #region Singeltons Unity things
        /// <summary>
        /// Releases the portal texture and unsubscribes from the input and stage events, checking
        /// each manager through Instance(true) first.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (portalRenderTexture!=null) {
                portalRenderTexture.Release();
            }

            if (GlobalInputManager.Instance(true) != null) {
                GlobalInputManager.Instance().DoubleTouching -= CameraManager_DoubleTouching;
                GlobalInputManager.Instance().DoubleTouchingStarted -= CameraManager_DoubleTouchingStarted;
                GlobalInputManager.Instance().DoubleTouchingEnded -= CameraManager_DoubleTouchingEnded;
            }

            if (StageManager.Instance(true) != null) {
                StageManager.Instance().EnteredStage -= CameraManager_EnteredStage;
            }
        }
        #endregion

        #region Debug helpers

        /// <summary>
        /// Editor gizmos in play mode: green from source to target, yellow one unit along the
        /// camera's up axis.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (Application.isPlaying && _cameraSourceActual != null && _cameraTargetActual != null) {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(_cameraSourceActual.transform.position, _cameraTargetActual.transform.position);
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(_cameraSourceActual.transform.position, _cameraSourceActual.transform.position + gameCamera.transform.up);
            }
        }
        #endregion

        #region Misc



        public void StartCameraLookAround()
        {
            _cameraLookAround = true;
        }

        /// <summary>
        /// Turns the last drag into inertia: magnitude is clamped to the module's X clamp, and
        /// duration is the inertia curve at magnitude/clamp times the final time; for example,
        /// clamp 10, magnitude 5 and curve(0.5) = 0.4 with a final time of 2 give 0.8 s.
        /// </summary>
        public void EndCameraLookAround(bool withNoInertia)
        {
            _cameraLookAround = false;

            inertiaElapsedTime = 0;
            // No inertia when it is asked for or when there is no module, whose curves would be
            // needed.
            if (withNoInertia || stageCameraModule == null) {
                inertiaStartMagnitude = 0.0f;
                inertiaTiming = 0.0f;
            }
            else {
                inertiaStartMagnitude = Mathf.Clamp(_lastCameraLookAroundDelta.magnitude, 0.0f, stageCameraModule.InertiaCurve_X_MagClamp);
                inertiaDirectionNormalized = _lastCameraLookAroundDelta.normalized;
                inertiaTiming = stageCameraModule.InertiaCalcCurve.Evaluate(inertiaStartMagnitude / stageCameraModule.InertiaCurve_X_MagClamp) * stageCameraModule.InertiaCurve_Y_FinTime;
            }
        }

        /// <summary>
        /// Skipped without a module, during transitions or while deltaTime is 0; pixel deltas are
        /// divided by screen height, so the same swipe fraction moves the same amount at any
        /// resolution (100 px on 1000 px with normalizator 1 gives 0.1, times 50 = 5).
        /// </summary>
        public void UpdateCameraDelta(Vector2 delta)
        {
            if (stageCameraModule != null && !StageManager.Instance().InTransition && Time.deltaTime > 0) {
                float deltaX = delta.x * stageCameraModule.ResolutionNormalizator / Screen.height;
                float deltaY = delta.y * stageCameraModule.ResolutionNormalizator / Screen.height;

                _lastCameraLookAroundDelta = new Vector2(deltaX, deltaY) * 50f;
                stageCameraModule.DeltaMovement(_lastCameraLookAroundDelta);
            }
        }
        public void setInStageZoomPhase(float value) {
            InStageZoomPhase = value;
        }

        #endregion

        #region Core timing events
        /// <summary>
        /// Applies drag inertia outside transitions and, during a transition, samples the
        /// transition pose; both branches skip frames with zero deltaTime.
        /// </summary>
        public void CoreTimingUpdate()
        {

            if (Time.deltaTime > 0) {
                if (!StageManager.Instance().InTransition && !_cameraLookAround && inertiaElapsedTime < inertiaTiming) {
                    // When the module reports a bounce on an edge and its value sits exactly on
                    // that edge (x at 0 or 1, y at 0 or 1), that direction component is flipped
                    // and the magnitude damped; only the first matching edge is handled per frame.
                    if (stageCameraModule.IsBounce(BaseCameraModule.CameraBounceType.Left) && stageCameraModule.InternalModuleValues.x == 0.0f) {
                        inertiaDirectionNormalized = new Vector2(-inertiaDirectionNormalized.x, inertiaDirectionNormalized.y);
                        inertiaStartMagnitude *= stageCameraModule.BounceDampModifikator;
                    }
                    else if (stageCameraModule.IsBounce(BaseCameraModule.CameraBounceType.Right) && stageCameraModule.InternalModuleValues.x == 1.0f) {
                        inertiaDirectionNormalized = new Vector2(-inertiaDirectionNormalized.x, inertiaDirectionNormalized.y);
                        inertiaStartMagnitude *= stageCameraModule.BounceDampModifikator;
                    }
                    else if (stageCameraModule.IsBounce(BaseCameraModule.CameraBounceType.Up) && stageCameraModule.InternalModuleValues.y == 0.0f) {
                        inertiaDirectionNormalized = new Vector2(inertiaDirectionNormalized.x, -inertiaDirectionNormalized.y);
                        inertiaStartMagnitude *= stageCameraModule.BounceDampModifikator;
                    }
                    else if (stageCameraModule.IsBounce(BaseCameraModule.CameraBounceType.Down) && stageCameraModule.InternalModuleValues.y == 1.0f) {
                        inertiaDirectionNormalized = new Vector2(inertiaDirectionNormalized.x, -inertiaDirectionNormalized.y);
                        inertiaStartMagnitude *= stageCameraModule.BounceDampModifikator;
                    }

                    // Here inertiaTiming is above zero because elapsed starts at 0 and is below
                    // it; progress 0..1 picks a magnitude factor from InertiaMagOverTime.
                    float normalizedElapsedTime = inertiaElapsedTime / inertiaTiming;
                    float curStepPassedNormilized = stageCameraModule.InertiaMagOverTime.Evaluate(normalizedElapsedTime);

                    stageCameraModule.DeltaMovement(inertiaDirectionNormalized * inertiaStartMagnitude * curStepPassedNormilized);
                    inertiaElapsedTime += Time.deltaTime;

                }
                else if (StageManager.Instance().InTransition) {
                    // Cancels inertia by pushing elapsed time past any timing.
                    inertiaElapsedTime = float.MaxValue;
                }
            }

            // A reversed transition feeds negative time so the transition module runs backwards.
            if (StageManager.Instance().GetCurrentStageControl() != null && Time.deltaTime > 0 && StageManager.Instance().InTransition) {
                float deltaValue = Time.deltaTime * (StageManager.Instance().TransitionReversed ? -1.0f : 1.0f);
                transitionModule.UpdateTransition(deltaValue, out _cameraSource, out _cameraTarget, out _vectorUp, out _fov);
            }
        }
        #endregion


        #region Core rendering Events

        /// <summary>
        /// Copies the main camera's rotation and offsets its position by WorldsOffset, negated
        /// while the player is not in the present.
        /// </summary>
        private void UpdateOtherWorldCamera()
        {
            var playerPowerMan = PowersManager.Instance();
            otherWorldCamera.transform.position = gameCamera.transform.position + playerPowerMan.WorldsOffset * ((!playerPowerMan.PlayerInPresent) ? -1f : 1f);
            otherWorldCamera.transform.rotation = gameCamera.transform.rotation;
        }

        /// <summary>
        /// Applies post-process transition values, takes the pose from the stage module when no
        /// transition runs, then places the main camera with zoom and bump and finally moves the
        /// other-world camera.
        /// </summary>
        public void CoreTimingLateUpdate()
        {
            if (StageManager.Instance().GetCurrentStageControl() != null && Time.deltaTime > 0) {
                if (transitionPostProcessModule != null) {
                    float deltaValue = 0;
                    // Outside a transition the post-process module still advances forward with
                    // normal time.
                    if (StageManager.Instance().InTransition) {
                        deltaValue = Time.deltaTime * ((StageManager.Instance().TransitionReversed) ? -1.0f : 1.0f);
                    }
                    else {
                        deltaValue = Time.deltaTime;
                    }
                    transitionPostProcessModule.UpdateTransition(deltaValue
                                                                , out float DOF_Aperture
                                                                , out float DOF_Strength
                                                                , out Vector3 DOF_FocalPoint
                                                                , out float BLOOM_Strength
                                                                , out float CC_Strength
                                                                , out float FOG_Strength
                                                                , out float FOG_MinDistance
                                                                , out float FOG_MaxDistance
                                                                , out Color FOG_Color);

                    HousePostEffect.DOF_Aperture = DOF_Aperture;
                    HousePostEffect.DOF_Strength = DOF_Strength;
                    focalPoint.transform.position = DOF_FocalPoint;
                    HousePostEffect.BLOOM_Strength = BLOOM_Strength;
                    HousePostEffect.CC_Strength = CC_Strength;
                    HouseEffect.FOG_Strength = FOG_Strength;
                    HouseEffect.FOG_MinDistance = FOG_MinDistance;
                    HouseEffect.FOG_MaxDistance = FOG_MaxDistance;
                    HouseEffect.FOG_Color = FOG_Color;

                    // A phase at either end means the blend is finished in whichever direction it
                    // ran; its final values were applied just above.
                    if (transitionPostProcessModule.TransitionPhase01 >= 1.0f || transitionPostProcessModule.TransitionPhase01 <= 0.0f) {
                        transitionPostProcessModule = null;
                    }
                }

                if (StageManager.Instance().InTransition) {
                    //If we are in transition camera is updated in CoreTimingUpdate - TransitionModule
                }
                else {
                    // Gives the module its ideal pose for the current values along with the pose
                    // applied last frame and the camera's up, and ExecuteNextStep returns this
                    // frame's pose and FOV.
                    stageCameraModule.GetCameraPositionsBasedOnCurrentValues(out Vector3 newCameraSource, out Vector3 newCameraTarget, out Vector3 vectorUp);
                    stageCameraModule.ExecuteNextStep(Time.deltaTime
                                                    , out _cameraSource, out _cameraTarget, out _vectorUp
                                                    , _cameraSourceActual.transform.position
                                                    , _cameraTargetActual.transform.position
                                                    , newCameraSource, newCameraTarget, gameCamera.transform.up, vectorUp
                                                    , out _fov);
                }

                if (_fov > 0) {
                    FieldOfView = _fov;
                }
                // Reads the focal point after any transition update moved it.
                HousePostEffect.DOF_FocalPoint = focalPoint.transform.position;

                //InStageZoom calc new target based on new module values
                BaseCameraModule stageCameraModuleOnContol = StageManager.Instance().GetCurrentStageControl().ControledStage.StageCameraModule;
                float inStageSpeedX = Mathf.Min(stageCameraModuleOnContol.HorizontalZoomInModCurve.Evaluate(stageCameraModuleOnContol.InternalModuleValues.x)
                                              , stageCameraModuleOnContol.VerticalZoomInModCurve.Evaluate(stageCameraModuleOnContol.InternalModuleValues.y))
                                              * stageCameraModuleOnContol.InStageZoomModifikatorPositiveX;

                float inStageSpeedY = stageCameraModuleOnContol.InStageZoomModifikatorNegative;

                //Apply InStage zoom
                if (InStageZoomPhase > 0 & inStageSpeedX > 0) {
                    // The look point shifts toward InStageZoomPoint by phase times width
                    // correction; the camera moves toward the target by phase times speed of the
                    // gap, so phase 0.5, speed 0.8 and a 10 unit gap bring it 4 units closer.
                    Vector3 point = (InStageZoomPoint - this._cameraTarget) * (InStageZoomPhase) * InStageZoomWidthCorrection;

                    this._cameraTargetActual.transform.position = this._cameraTarget;
                    Vector3 zoomMove = (this._cameraTargetActual.transform.position - this._cameraSource) * InStageZoomPhase * inStageSpeedX;

                    this._cameraSourceActual.transform.position = this._cameraSource;

                    gameCamera.transform.position = this._cameraSourceActual.transform.position + cameraBumpOffset + zoomMove;

                    // The up vector blends toward world up as the zoom grows, except on inventory
                    // stages, where it stays the module's up.
                    Vector3 vectorUpAt = Vector3.up;
                    if (StageManager.Instance().GetCurrentStageControl().IsInventoryStage) {
                        vectorUpAt = _vectorUp;
                    }

                    gameCamera.transform.LookAt(this._cameraTargetActual.transform.position + point, Vector3.Lerp(this._vectorUp, vectorUpAt, InStageZoomPhase));
                }
                else if (InStageZoomPhase < 0 && inStageSpeedY > 0) {
                    this._cameraTargetActual.transform.position = this._cameraTarget;
                    this._cameraSourceActual.transform.position = this._cameraSource;

                    Vector3 zoomMove = (this._cameraTargetActual.transform.position - this._cameraSourceActual.transform.position) * InStageZoomPhase * inStageSpeedY;
                    gameCamera.transform.position = this._cameraSourceActual.transform.position + cameraBumpOffset + zoomMove;

                    gameCamera.transform.LookAt(this._cameraTargetActual.transform.position, this._vectorUp);
                }
                else {
                    this._cameraTargetActual.transform.position = this._cameraTarget;
                    this._cameraSourceActual.transform.position = this._cameraSource;

                    gameCamera.transform.position = this._cameraSourceActual.transform.position + cameraBumpOffset;
                    gameCamera.transform.LookAt(this._cameraTargetActual.transform, this._vectorUp);
                }
                //end zoom apply
                UpdateOtherWorldCamera();
            }
        }
        /// <summary>
        /// Callers pass +1 or -1; for example, two visible portals give 2 and one hiding leaves 1,
        /// so the camera stays on, and at 0 or below it turns off.
        /// </summary>
        public void RefreshEnabledStatusOtherWorldCamera(int val)
        {
            howManyPortalsAreActiveAndVisibleToCamera += val;

            if (howManyPortalsAreActiveAndVisibleToCamera > 0) {
                if (ARGB32TEXFORMATRENDERTEXSupported) {
                    OtherWorldCamera.enabled = true;
                }
            }
            else {
                OtherWorldCamera.enabled = false;
            }
        }
        #endregion

        #region Camera modules and transition modules
        public void SetCCLookUpTexture(Texture2D lut)
        {
            HousePostEffect.SetLUT(lut);
        }
        public void SetDOFType(TheHousePostEffect.DOFType t)
        {
            HousePostEffect.DOF_Type = t;
        }

        /// <summary>
        /// Parents the focal point at zero local offset to the object whose ID the stage's
        /// post-process module names, or to the stage itself when no such component is found.
        /// </summary>
        public void FinishPostProcessingInStageControl(StageControl currentStageControl)
        {
            IdentifiableComponent idComponent;
            idComponent = ComponentsManager.Instance().TryGetIDComponent(currentStageControl.ControledStage.StagePostProcessModule.DOFFocalPoint);
            if (idComponent != null) {
                FocalPointSetParentAndResetLocal(idComponent.transform);
            }
            else {
                FocalPointSetParentAndResetLocal(currentStageControl.transform);
            }
        }

        public void DeAttachFocalPoint()
        {
            // Unparents the focal point and keeps its world position.
            focalPoint.transform.SetParent(null);
        }

        private void FocalPointSetParentAndResetLocal(Transform parent)
        {
            focalPoint.transform.SetParent(parent);
            focalPoint.transform.localPosition = GeneralMath.VECTOR3_ZERO;
        }

        /// <summary>
        /// Sets every depth-of-field, bloom, colour-grading and fog value at once with no blend.
        /// </summary>
        public void ApplyInstantPostProcessingFromModule(StagePostProcessModule module)
        {
            HousePostEffect.DOF_Type = module.DOFType;
            HousePostEffect.DOF_Aperture = module.DOFAperture;
            HousePostEffect.DOF_Strength = module.DOFStrength;
            HousePostEffect.BLOOM_Strength = module.BLOOMStrength;
            HousePostEffect.CC_Strength = module.CCStrength;
            HousePostEffect.SetLUT(module.CCLookUpTexture);

            HouseEffect.FOG_Strength = module.FOGStrength;
            HouseEffect.FOG_MinDistance = module.FOGMinDistance;
            HouseEffect.FOG_MaxDistance = module.FOGMaxDistance;
            HouseEffect.FOG_Color = module.FOGColor;
        }

        /// <summary>
        /// Calls InitWhenEntered on the module every time one is set.
        /// </summary>
        public void SetCameraModule(BaseCameraModule module)
        {
            stageCameraModule = module;
            stageCameraModule.InitWhenEntered();
        }

        public void SetTransitionModule(BaseTransitionModule module)
        {
            transitionModule = module;
        }

        public void SetTransitionPostProcessModule(BaseTransitionPostProcessModule module)
        {
            transitionPostProcessModule = module;
        }

        /// <summary>
        /// Jumps straight to the pose for the given values, bypassing ExecuteNextStep smoothing,
        /// and cancels any inertia left over.
        /// </summary>
        public void InstantTransitionToCurrentModuleWithValues(Vector2 newValues)
        {
            stageCameraModule.InternalModuleValues = newValues;
            stageCameraModule.GetCameraPositionsBasedOnCurrentValues(out var newCameraSource, out var newCameraTarget, out var vectorUp);

            _cameraSourceActual.transform.position = newCameraSource;
            _cameraTargetActual.transform.position = newCameraTarget;
            gameCamera.transform.position = _cameraSourceActual.transform.position;
            gameCamera.transform.LookAt(_cameraTargetActual.transform, vectorUp);

            inertiaElapsedTime = float.MaxValue;
        }

        #endregion

        #region camera stuff
        /// <summary>
        /// Creates a trigger box on the CameraCollider layer carrying a CameraDragHandler, parented
        /// to the main camera; refreshPlaneFitter sizes it to the frustum halfway to the far plane.
        /// </summary>
        private void SetFarPlaneFitter()
        {
            GameObject fitterObject = new GameObject();

            this.planeFitterBoxCollider = fitterObject.AddComponent<BoxCollider>();

            planeFitterBoxCollider.isTrigger = true;
            fitterObject.AddComponent(typeof(CameraDragHandler));

            fitterObject.name = "Camera plane fitter";
            fitterObject.gameObject.layer = LayerMask.NameToLayer("CameraCollider");

            fitterObject.transform.SetParent(gameCamera.transform);
            refreshPlaneFitter();
        }

        #region CameraEffects
        /// <summary>
        /// sort becomes the fade canvas's sorting order; with scaleTime true the fade advances with
        /// unscaled time, so it keeps running while time scale is 0.
        /// </summary>
        public void StartCameraFading(Color endColor, float duration, AnimationCurve curve, int sort, bool scaleTime = false)
        {
            if (cameraFadingEffectCoroutine != null) {
                StopCoroutine(cameraFadingEffectCoroutine);
            }

            cameraFadingEffectCoroutine = CameraFadingEffect(endColor, duration, curve, sort, scaleTime);
            StartCoroutine(cameraFadingEffectCoroutine);
        }
        public void StartCameraFOV(float endFov, float duration, AnimationCurve curve, bool AtEndSetFinal)
        {
            if (cameraFOVCoroutine != null) {
                StopCoroutine(cameraFOVCoroutine);
            }

            cameraFOVCoroutine = CameraFOVEffect(endFov, duration, curve, AtEndSetFinal);
            StartCoroutine(cameraFOVCoroutine);
        }
        public void StartCameraDOF(float dofSpread, float dofStrength, TheHousePostEffect.DOFType dofType, bool changeTypeOnStart, AnimationCurve curve, float duration)
        {
            if (DepthOfFieldCoroutine != null) {
                StopCoroutine(DepthOfFieldCoroutine);
            }

            DepthOfFieldCoroutine = DepthOfFieldPostProcessEffect(dofSpread, dofStrength, dofType, changeTypeOnStart, curve, duration);
            StartCoroutine(DepthOfFieldCoroutine);
        }
        public void StartCameraBloom(float bloomStrength, AnimationCurve curve, float duration)
        {
            if (BloomCoroutine != null) {
                StopCoroutine(BloomCoroutine);
            }

            BloomCoroutine = this.BloomPostProcessEffect(bloomStrength, curve, duration);
            StartCoroutine(BloomCoroutine);
        }
        public void StartCameraFog(float duration, float fogStr, AnimationCurve fogStrCurve, float fogMinDist, AnimationCurve fogMinDistCurve, float fogMaxDist, AnimationCurve fogMaxDistCurve, Color fogColor, AnimationCurve fogColorCurve)
        {
            if (FogCoroutine != null) {
                StopCoroutine(FogCoroutine);
            }

            FogCoroutine = this.FogEffect(duration, fogStr, fogStrCurve, fogMinDist, fogMinDistCurve, fogMaxDist, fogMaxDistCurve, fogColor, fogColorCurve);
            StartCoroutine(FogCoroutine);
        }
        /// <summary>
        /// Each fog value has its own curve; all four blend from their values when the coroutine
        /// starts and are set exactly to the targets at the end, and a duration of zero or less
        /// applies the targets at once.
        /// </summary>
        private IEnumerator FogEffect(float duration, float fogStr, AnimationCurve fogStrCurve, float fogMinDist, AnimationCurve fogMinDistCurve, float fogMaxDist, AnimationCurve fogMaxDistCurve, Color fogColor, AnimationCurve fogColorCurve)
        {
            float localFogStr = HouseEffect.FOG_Strength, localFogMinDist = HouseEffect.FOG_MinDistance, localFogMaxDist = HouseEffect.FOG_MaxDistance;
            Color localFogColor = HouseEffect.FOG_Color;

            if (duration > 0) {
                float dTime = 0;
                while (dTime <= duration) {
                    float normalizedtime = dTime / duration;
                    HouseEffect.FOG_Strength = Mathf.Lerp(localFogStr, fogStr, fogStrCurve.Evaluate(normalizedtime));
                    HouseEffect.FOG_MinDistance = Mathf.Lerp(localFogMinDist, fogMinDist, fogMinDistCurve.Evaluate(normalizedtime));
                    HouseEffect.FOG_MaxDistance = Mathf.Lerp(localFogMaxDist, fogMaxDist, fogMaxDistCurve.Evaluate(normalizedtime));
                    HouseEffect.FOG_Color = Color.Lerp(localFogColor, fogColor, fogColorCurve.Evaluate(normalizedtime));
                    dTime += Time.deltaTime;
                    yield return null;
                }
            }
            HouseEffect.FOG_Strength = fogStr;
            HouseEffect.FOG_MinDistance = fogMinDist;
            HouseEffect.FOG_MaxDistance = fogMaxDist;
            HouseEffect.FOG_Color = fogColor;
        }
        /// <summary>
        /// A stopped run never reaches its own -1, so this -1 keeps the portal counter balanced
        /// before the new run adds its +1.
        /// </summary>
        public void StartTimeJumpEffect(AnimationCurve dissovleCurv, float duration, Gradient edgeGrad, AnimationCurve edgeSizeCurv)
        {
            if (TimeJumpEffectCoroutine != null) {
                StopCoroutine(TimeJumpEffectCoroutine);
                this.RefreshEnabledStatusOtherWorldCamera(-1);
            }

            TimeJumpEffectCoroutine = TimeJumpEffect(dissovleCurv, duration, edgeGrad, edgeSizeCurv);
            StartCoroutine(TimeJumpEffectCoroutine);
        }
        /// <summary>
        /// Holds the other-world camera on for the whole effect, even with zero duration, and
        /// restores both quads and the counter at the end.
        /// </summary>
        private IEnumerator TimeJumpEffect(AnimationCurve dissolve, float duration, Gradient edgeGrad, AnimationCurve edgeSize)
        {
            RefreshEnabledStatusOtherWorldCamera(1);

            if (duration > 0) {
                otherWorldCameraReset.SetActive(false);
                timeChangeMainPlane.SetActive(true);
                TimeJumpEffectMat.SetFloat("_S", dissolve.Evaluate(0));
                TimeJumpEffectMat.SetFloat("_EdgeSize", edgeSize.Evaluate(0));
                TimeJumpEffectMat.SetColor("_Edges", edgeGrad.Evaluate(0));
                float dTime = 0;
                // Using <= lets the last frame evaluate the curves at or just past normalized time
                // 1.
                while (dTime <= duration) {
                    float normalizedtime = dTime / duration;

                    TimeJumpEffectMat.SetFloat("_S", dissolve.Evaluate(normalizedtime));
                    TimeJumpEffectMat.SetFloat("_EdgeSize", edgeSize.Evaluate(normalizedtime));
                    TimeJumpEffectMat.SetColor("_Edges", edgeGrad.Evaluate(normalizedtime));
                    dTime += Time.deltaTime;
                    yield return null;
                }
            }
            RefreshEnabledStatusOtherWorldCamera(-1);
            TimeJumpEffectCoroutine = null;
            otherWorldCameraReset.SetActive(true);
            timeChangeMainPlane.SetActive(false);
        }
        /// <summary>
        /// Ignored during transitions; a new bump replaces a running one only in its forward phase,
        /// and a request during the backward phase is dropped.
        /// </summary>
        public void StartCameraBump(float moveBackDuration, float moveForwardDuration, float distance, AnimationCurve moveBackCurve, AnimationCurve moveForwardCurve)
        {
            if (!StageManager.Instance().InTransition) {
                if (cameraBumpCoroutine == null) {
                    cameraBumpCoroutine = CameraBump(moveBackDuration, moveForwardDuration, distance, moveBackCurve, moveForwardCurve);
                    StartCoroutine(cameraBumpCoroutine);
                }
                else if (cameraBumpCoroutine != null && cameraBumpCanInterrupt) {
                    StopCoroutine(cameraBumpCoroutine);
                    cameraBumpCoroutine = CameraBump(moveBackDuration, moveForwardDuration, distance, moveBackCurve, moveForwardCurve);
                    StartCoroutine(cameraBumpCoroutine);
                }
            }
        }

        /// <summary>
        /// Blends from the current fade colour, and disables the image when the final alpha is 0.01
        /// or less so it no longer covers the screen.
        /// </summary>
        private IEnumerator CameraFadingEffect(Color endColor, float duration, AnimationCurve curve, int sort, bool scaleTime = false)
        {
            if (this.fadeCanvas != null) {
                this.fadeCanvas.sortingOrder = sort;
            }
            Color localCurrentFadingColor = currentFadingColor;

            this.fadeImage.enabled = true;
            if (duration > 0) {
                float dTime = 0;

                while (dTime <= duration) {
                    currentFadingColor = Color.Lerp(localCurrentFadingColor, endColor, curve.Evaluate(dTime / duration));
                    this.fadeImage.color = currentFadingColor;
                    if (scaleTime) {
                        dTime += Time.unscaledDeltaTime;
                    }
                    else {
                        dTime += Time.deltaTime;
                    }
                    yield return null;
                }
            }

            currentFadingColor = endColor;
            this.fadeImage.color = currentFadingColor;

            if (this.fadeImage.color.a <= 0.01f) {
                this.fadeImage.enabled = false;
            }
        }

        /// <summary>
        /// With AtEndSetFinal false the FOV ends at the curve's value at 1 rather than at endFov,
        /// which differs when the curve does not end at 1.
        /// </summary>
        private IEnumerator CameraFOVEffect(float endFov, float duration, AnimationCurve curve, bool AtEndSetFinal)
        {
            float localcurrentFov = FieldOfView;

            if (duration > 0) {
                float dTime = 0;
                while (dTime <= duration) {
                    FieldOfView = Mathf.Lerp(localcurrentFov, endFov, curve.Evaluate(dTime / duration));
                    dTime += Time.deltaTime;
                    yield return null;
                }
            }
            if (AtEndSetFinal) {
                FieldOfView = endFov;
            }
            else {
                FieldOfView = Mathf.Lerp(localcurrentFov, endFov, curve.Evaluate(1));
            }

        }
        /// <summary>
        /// changeTypeOnStart decides whether the DOF type switches before the blend or after it;
        /// strength and aperture always end on their targets.
        /// </summary>
        private IEnumerator DepthOfFieldPostProcessEffect(float dofSpread, float dofStrength, TheHousePostEffect.DOFType dofType, bool changeTypeOnStart, AnimationCurve curve, float duration)
        {
            float localDOF = HousePostEffect.DOF_Aperture;
            float localDOFStrength = HousePostEffect.DOF_Strength;

            if (changeTypeOnStart) {
                HousePostEffect.DOF_Type = dofType;
            }

            if (duration > 0) {
                float dTime = 0;
                while (dTime <= duration) {
                    float evValue = curve.Evaluate(dTime / duration);
                    HousePostEffect.DOF_Aperture = Mathf.Lerp(localDOF, dofSpread, evValue);
                    HousePostEffect.DOF_Strength = Mathf.Lerp(localDOFStrength, dofStrength, evValue);
                    dTime += Time.deltaTime;
                    yield return null;
                }
            }
            HousePostEffect.DOF_Aperture = dofSpread;
            HousePostEffect.DOF_Strength = dofStrength;

            if (!changeTypeOnStart) {
                HousePostEffect.DOF_Type = dofType;
            }
        }
        private IEnumerator BloomPostProcessEffect(float bloomStrength, AnimationCurve curve, float duration)
        {
            float localBloom = HousePostEffect.BLOOM_Strength;
            if (duration > 0) {
                float dTime = 0;
                while (dTime <= duration) {
                    HousePostEffect.BLOOM_Strength = Mathf.Lerp(localBloom, bloomStrength, curve.Evaluate(dTime / duration));
                    dTime += Time.deltaTime;
                    yield return null;
                }
            }
            HousePostEffect.BLOOM_Strength = bloomStrength;
        }
        /// <summary>
        /// The backward phase moves the camera back along its forward axis to -distance, starting
        /// from any offset left by an interrupted bump; the forward phase returns it to zero and is
        /// the only phase a new bump may interrupt. A distance of zero only clears the state.
        /// </summary>
        private IEnumerator CameraBump(float moveBackDuration, float moveForwardDuration, float distance, AnimationCurve moveBackCurve, AnimationCurve moveForwardCurve)
        {
            if (distance != 0) {
                // When replacing an interrupted forward phase, the backward phase is shortened by
                // the share already covered: duration 0.4, distance 2 and a leftover offset of -1
                // give 0.4 - 0.5 × 0.4 = 0.2 s.
                moveBackDuration = (!cameraBumpCanInterrupt) ? moveBackDuration : (moveBackDuration - Mathf.Abs(cameraBumpPhase2Distance / distance) * moveBackDuration);
                float dTimePhase1 = moveBackDuration;
                cameraBumpCanInterrupt = false;
                float dTimePhase2 = 0f;
                while (dTimePhase1 > 0) {
                    dTimePhase1 -= Time.deltaTime;
                    // The offset blends from the leftover forward-phase distance to -distance by
                    // the back curve.
                    cameraBumpOffset = gameCamera.transform.forward * cameraBumpPhase2Distance +
                        gameCamera.transform.forward * (-distance - cameraBumpPhase2Distance) *
                        moveBackCurve.Evaluate(Mathf.Clamp(moveBackDuration - dTimePhase1, 0, moveBackDuration) / moveBackDuration); ;
                    yield return null;
                }
                cameraBumpCanInterrupt = true;
                // dTimePhase1 ends at zero or slightly below, so the overshoot is taken off the
                // forward phase.
                dTimePhase2 += moveForwardDuration + dTimePhase1;
                while (dTimePhase2 > 0) {
                    dTimePhase2 -= Time.deltaTime;
                    cameraBumpPhase2Distance = -distance * moveForwardCurve.Evaluate(Mathf.Clamp(moveForwardDuration - dTimePhase2, 0, moveForwardDuration) / moveForwardDuration);
                    cameraBumpOffset = gameCamera.transform.forward * cameraBumpPhase2Distance;
                    yield return null;
                }
            }
            cameraBumpPhase2Distance = 0;
            cameraBumpOffset = Vector3.zero;
            cameraBumpCoroutine = null;
            cameraBumpCanInterrupt = false;
        }
        #endregion
        /// <summary>
        /// Places the box halfway to the far plane and sizes it to the frustum there: height =
        /// 2·(far/2)·tan(fov/2), so far 100 and fov 60 give about 57.7 high, times aspect wide, and
        /// 1 deep.
        /// </summary>
        public void refreshPlaneFitter()
        {
            planeFitterBoxCollider.transform.localPosition = Vector3.zero;
            planeFitterBoxCollider.transform.localRotation = Quaternion.identity;

            planeFitterBoxCollider.transform.localPosition = new Vector3(0, 0, gameCamera.farClipPlane / 2);

            float frustumHeight = 2.0f * (gameCamera.farClipPlane / 2) * Mathf.Tan(gameCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float frustumWidth = frustumHeight * gameCamera.aspect;

            planeFitterBoxCollider.size = new Vector3(frustumWidth, frustumHeight, 1.0f);
        }
        /// <summary>
        /// Switches the camera's PostProcessLayer between fast approximate antialiasing and none,
        /// following the quality setting; a camera without that layer is left alone.
        /// </summary>
        public void UpdateCameraPostProcesses()
        {
            var camLayer = GameCamera.GetComponent<PostProcessLayer>();
            if (camLayer != null) {
                if (QualitySettingsManager.Instance().Antialiasing)
                    camLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                else if (!QualitySettingsManager.Instance().Antialiasing)
                    camLayer.antialiasingMode = PostProcessLayer.Antialiasing.None;
            }
        }
        #endregion
    }
}
