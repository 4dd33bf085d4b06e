/*
 * Runs a player power that toggles time portals between a present and a past world, and drives the
 * teleport-through-portal sequence. Toggling the power shows or hides every registered portal,
 * ramps a weight from 0 to 1 and notifies listeners and the current stage. While the power is on,
 * Update pushes animated float and color values into one shared portal material and copies its
 * _MyScale value into materials from CameraManager. StartTeleporting runs a timed coroutine that
 * animates those values toward their teleport targets, locks diary use and reports success at the
 * end. EndTeleporting (also bound to right click) runs a reverse coroutine from the current
 * progress back to the default values.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using System.Collections.Generic;
using FENTATRA.General.Debugging;
using FENTATRA.House.Helpers;
using FENTATRA.General.Helpers;
using FENTATRA.House.Core.Powers;

namespace FENTATRA.House.Core.Managers
{
    /// <summary>
    /// Singleton component; the teleport and cancel coroutines share teleportElapsedTime, so at
    /// most one of them is meant to run at a time.
    /// </summary>
    public class PowersManager : MonoSingleton<PowersManager>
    {
        #region weight variables
        [SerializeField]
        private GameObject WorldRootPresent;
        [SerializeField]
        private GameObject WorldRootPast;

        //Compute by worldRootPresent And worldRootPast 
        private Vector3 worldsOffset;

        /// <summary>
        /// Half the distance between the two world roots, computed once in Start;
        /// RecalculateBetweenWorldPosition uses it as the radius of the present-world bubble around
        /// WorldRootPresent.
        /// </summary>
        private float MagnitudeHalfWorldOffset;
        private bool powerActive;
        private bool playerInPresent;
        private bool canUsePower;
        private bool canUsePowerUIButton;

        /// <summary>
        /// Listener hooks, each invoked only after a null check; CanUsePower and
        /// CanUsePowerUIButton changes pass no value, so listeners read the properties.
        /// </summary>
        public System.Action CanUsePowerUIButtonChanged;
        public System.Action CanUsePowerChanged;
        public System.Action<bool> PowerChanged;
        public System.Action TeleportingStarted;
        public System.Action TeleportingEnded;
        public System.Action TeleportSucess;
        
        #endregion

        #region teleportingVariables
        /// <summary>
        /// Non-null exactly while a teleport coroutine owns the sequence; OperatingPortalInProgress
        /// is derived from it.
        /// </summary>
        private GameObject CurrentOperatingPortal;

        /// <summary>
        /// Material taken from a registered portal renderer; every shader update in this class
        /// writes to it, so all portals sharing it change together.
        /// </summary>
        private Material SharedPortalAnomalyMaterial;
        /// <summary>
        /// Kept so the running coroutine can be stopped by reference in the Safe...RoutineStop
        /// methods.
        /// </summary>
        private System.Collections.IEnumerator teleportingCouritine;
        private System.Collections.IEnumerator teleportingCancelCouritine;

        /// <summary>
        /// Seconds a full teleport takes when starting from zero progress; also the denominator of
        /// PortalOpeningProgress.
        /// </summary>
        [Header("Timers")]
        [SerializeField, Range(1f, 5f)]
        private float TeleportTime = 3f;
        /// <summary>
        /// Maps current progress (0..1) to the fraction of TeleportTime a cancel takes to rewind.
        /// </summary>
        [SerializeField]
        private AnimationCurve curveTransformWhenTPCanceled = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// Inspector-authored shader parameters animated by both coroutines and written by
        /// RefreshPortalEffects.
        /// </summary>
        [Space(20), SerializeField]
        private List<Float_PairForShader> FloatShaderAnims = new List<Float_PairForShader>();
        [Space(20), SerializeField]
        private List<Color_PairForShader> ColorShaderAnims = new List<Color_PairForShader>();

        /// <summary>
        /// Written through the TeleportElapsedTime property, which clamps it to zero or more.
        /// </summary>
        private float teleportElapsedTime;

        /// <summary>
        /// This can be user as "Feedback" display animation like  and effect of portal!
        /// </summary>
        private System.Collections.IEnumerator TeleportingCancelProgressCoroutine()
        {
            // Snapshot current values as the start point, so a cancel begins exactly where an
            // interrupted teleport left off instead of jumping.
            foreach (Float_PairForShader anim in FloatShaderAnims)
            {
                anim.DependPart.reservedVal = anim.DependPart.currentValue;
            }

            foreach (Color_PairForShader anim in ColorShaderAnims)
            {
                anim.DependPart.reservedVal = anim.DependPart.currentValue;
            }

            float remainingTime;
            float elapsedRemainingTime;

            // Rewind length in seconds. With TeleportTime 3, elapsed 1.5 and a linear curve:
            // Evaluate(0.5) = 0.5, so 0.5 * 3 = 1.5 s of rewind.
            float remainingWithAnimationCurve = curveTransformWhenTPCanceled.Evaluate(TeleportElapsedTime / TeleportTime) * TeleportTime;
            float startElapsedTime = TeleportElapsedTime;

            remainingTime = 0f;
            elapsedRemainingTime = 0f;

            // Zero progress gives a zero rewind length, so the loop never runs and only the final
            // snap to phase 1 below applies.
            if (remainingWithAnimationCurve == 0f)
            {
                //NOTE: Special case! Used in power toggle - when portals automatically closes
                elapsedRemainingTime = 1.0f;
            }

            // Each frame TeleportElapsedTime shrinks in proportion to the fraction done; in the
            // 1.5 s example it goes from 1.5 to 0, which also lets a new StartTeleporting resume
            // from partial progress if it interrupts here.
            while (remainingTime < remainingWithAnimationCurve)
            {
                float deltaTime = Time.deltaTime;

                remainingTime += deltaTime;
                // Fraction of the rewind completed, used as the phase of the NOT TP curves.
                elapsedRemainingTime = Mathf.Clamp01(remainingTime / remainingWithAnimationCurve);

                //Update TP Time!
                TeleportElapsedTime = startElapsedTime * (1f - elapsedRemainingTime);

                //Apply phase to all <<NOT TP>> shader values
                foreach (Float_PairForShader anim in FloatShaderAnims)
                {
                    anim.DependPart.CalculateNotTP(elapsedRemainingTime);
                }

                foreach (Color_PairForShader anim in ColorShaderAnims)
                {
                    anim.DependPart.CalculateNotTP(elapsedRemainingTime);
                }

                yield return null;
            }

            // Final snap to phase 1 so the values end on their default targets even when the last
            // frame overshot or the loop was skipped.
            foreach (Float_PairForShader anim in FloatShaderAnims)
            {
                anim.DependPart.CalculateNotTP(1f);
            }

            foreach (Color_PairForShader anim in ColorShaderAnims)
            {
                anim.DependPart.CalculateNotTP(1f);
            }

            // Progress fully reset; the cancel coroutine leaves CurrentOperatingPortal untouched
            // because EndTeleporting already cleared it through
            // SafeTeleportingProgressRoutineStop.
            TeleportElapsedTime = 0f;
        }

        

        /// <summary>
        /// Animates toward the teleport targets over the time still missing from TeleportTime, then
        /// completes the teleport. With TeleportTime 3 and 1 s already elapsed, the phase runs 0 to
        /// 1 over 2 s while TeleportElapsedTime rises from 1 to 3.
        /// </summary>
        private System.Collections.IEnumerator TeleportingProgressCoroutine(GameObject portalGO)
        {
            foreach (Float_PairForShader anim in FloatShaderAnims)
            {
                anim.DependPart.reservedVal = anim.DependPart.currentValue;
            }

            foreach (Color_PairForShader anim in ColorShaderAnims)
            {
                anim.DependPart.reservedVal = anim.DependPart.currentValue;
            }

            // Diary use stays locked for the whole sequence; both normal completion and
            // SafeTeleportingProgressRoutineStop unlock it.
            LogicControllerManager.Instance(false).lockControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary);
            CurrentOperatingPortal = portalGO;

            //calculate remaining time to fullfill teleport duration
            float remainingTime = Mathf.Max(0f, TeleportTime - TeleportElapsedTime);
            float elapsedRemainingTime = 0f;

            // Progress already at TeleportTime: the loop is skipped and the sequence completes on
            // its first step.
            if (remainingTime == 0f)
            {
                //NOTE: Special case! Used in rare cases - like when can use teleporting twice and player goes to portal second time 
                elapsedRemainingTime = 1.0f;
            }

            //This is Phase Value!
            float phase = 0f;

            // Time.deltaTime makes the duration frame-rate independent; the phase is clamped so an
            // overshooting last frame still evaluates at 1.
            while (elapsedRemainingTime < remainingTime)
            {
                //calculate phase
                float deltaTime = Time.deltaTime;

                elapsedRemainingTime += deltaTime;
                // Advanced in step with the local timer so a cancel mid-way knows how far the
                // portal had opened.
                TeleportElapsedTime += deltaTime;
                phase = Mathf.Clamp01(elapsedRemainingTime / remainingTime);

                //Apply phase to all <<TP>> shader values
                foreach (Float_PairForShader anim in FloatShaderAnims)
                {
                    anim.DependPart.CalculateInTP(phase);
                }

                foreach (Color_PairForShader anim in ColorShaderAnims)
                {
                    anim.DependPart.CalculateInTP(phase);
                }

                yield return null;
            }

            // Final snap to the end of the TP curves regardless of the last frame's phase.
            foreach (Float_PairForShader anim in FloatShaderAnims)
            {
                anim.DependPart.CalculateInTP(Mathf.Clamp01(1f));
            }

            foreach (Color_PairForShader anim in ColorShaderAnims)
            {
                anim.DependPart.CalculateInTP(Mathf.Clamp01(1f));
            }

            // Cleanup runs before the success signals, so listeners already see no operating
            // portal and zero progress.
            LogicControllerManager.Instance(false).unlockControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary);

            CurrentOperatingPortal = null;
            teleportingCouritine = null;
            TeleportElapsedTime = 0f;

            // Success is reported to the current stage, a particle, a sound and the TeleportSucess
            // event, in that order.
            StageManager.Instance(false).SendSignalToCurrentStage("TeleportSuccess");

            EmittSuccessPortalParticle();


            AudioManager.Instance(false).PlayAudioSound(traverseTimeAudioItem);

        
            if (TeleportSucess != null)
            {
                TeleportSucess();
            }
        }

        #endregion

        #region particles
        [Header("Particle")]
        [SerializeField]
        private ParticleSystem SuccessfulPortParticlePrefab;

        /// <summary>
        /// Spawns the success particle at the game camera position minus GeneralMath.VECTOR3_UP and
        /// destroys its object after the particle system's main duration.
        /// </summary>
        public void EmittSuccessPortalParticle()
        {
            Vector3 particlePstn = CameraManager.Instance(false).GameCamera.transform.position - GeneralMath.VECTOR3_UP;
            ParticleSystem particle = Instantiate<ParticleSystem>(original: SuccessfulPortParticlePrefab, position: particlePstn, rotation: Quaternion.identity);

            Destroy(particle.gameObject, particle.main.duration);
        }
        #endregion 

        #region listAnimShaders
        /// <summary>
        /// One animated float shader property: an optional time-looping part plus an optional
        /// teleport-driven part, optionally scaled by the power weight. Because this is a struct,
        /// foreach yields copies, but DependPart is a class, so calls on it update the instance
        /// held in the list.
        /// </summary>
        [System.Serializable]
        private struct Float_PairForShader
        {
            [SerializeField]
            public string ParamName;
            [SerializeField]
            public bool UseIndepentPart;
            [SerializeField]
            public IndependFloat IndependPart;

            [SerializeField]
            public bool UseDependPart;
            [SerializeField]
            public DependFloat DependPart;

            [SerializeField]
            public bool UseWeight;

            /// <summary>
            /// Writes the combined value to the material under ParamName.
            /// </summary>
            public void UpdateMat(Material m, float weight)
            {
                m.SetFloat(ParamName, GetParam(weight));
            }


            /// <summary>
            /// Sums the enabled parts, then scales. Example: independent 0.3, dependent 0.5, weight
            /// 0.5 gives (0.3 + 0.5) * 0.5 = 0.4; with neither part enabled the result is 0.
            /// </summary>
            public float GetParam(float weight)
            {
                float val = 0f;

                if (UseIndepentPart)
                {
                    val += IndependPart.Calculate();
                }

                if (UseDependPart)
                {
                    val += DependPart.currentValue;
                }

                // Weight comes from WeightCoroutine, so weighted values fade in after the power is
                // switched on.
                if(UseWeight)
                {
                    val *= weight;
                }

                return val;
            }
        }

        /// <summary>
        /// Value that loops with level time regardless of teleport state: defaultValue plus the
        /// curve scaled by curveYValue.
        /// </summary>
        [System.Serializable]
        private class IndependFloat
        {           
            [SerializeField]
            private AnimationCurve curve;
            [SerializeField]
            private float curveYValue;
            [SerializeField]
            private float defaultValue;

            [SerializeField]
            private float periodSeconds;

            public float Calculate()
            {
                // Position inside the current period. With periodSeconds 4 and 10 s since level
                // load, t = 2, so the curve is read at 0.5.
                float t = Mathf.Repeat(Time.timeSinceLevelLoad, periodSeconds);
                float val = this.defaultValue + curve.Evaluate(t / periodSeconds) * curveYValue;

                return val;
            }
        }

        /// <summary>
        /// Value moved by the coroutines: toward finalValue while teleporting, back toward
        /// defaultValue on cancel, each time starting from reservedVal.
        /// </summary>
        [System.Serializable]
        private class DependFloat
        {
            [SerializeField]
            private AnimationCurve curveInTP;
            [SerializeField]
            private AnimationCurve curveNotTP;
            
            [SerializeField]
            public float currentValue;

            [SerializeField]
            private float defaultValue;
            [SerializeField]
            private float finalValue;

            /// <summary>
            /// Start point of the current transition, set by the coroutines before their loops.
            /// </summary>
            [HideInInspector]
            public float reservedVal;

            /// <summary>
            /// Linear mapping of the curve output between reservedVal and finalValue. Example:
            /// reserved 0.2, final 1, curve 0.5 gives 0.5 * 0.8 + 0.2 = 0.6; curve values outside
            /// 0..1 overshoot the ends.
            /// </summary>
            public void CalculateInTP(float phase)
            {
                float curveValue = curveInTP.Evaluate(phase);
                float distanceToRunThrought = finalValue - reservedVal;

                currentValue = (curveValue * distanceToRunThrought) + reservedVal;
            }

            /// <summary>
            /// Same mapping toward defaultValue, using the separate cancel curve.
            /// </summary>
            public void CalculateNotTP(float phase)
            {
                float curveValue = curveNotTP.Evaluate(phase);
                float distanceToRunThrought = defaultValue - reservedVal;

                currentValue = (curveValue * distanceToRunThrought) + reservedVal;
            }
        }

        /// <summary>
        /// Color counterpart of Float_PairForShader; it has no weight option.
        /// </summary>
        [System.Serializable]
        private struct Color_PairForShader
        {
            [SerializeField]
            public string ParamName;

            [SerializeField]
            public bool UseIndepentPart;
            [SerializeField]
            public IndependColor IndependPart;

            [SerializeField]
            public bool UseDependPart;
            [SerializeField]
            public DependColor DependPart;
            
            public void UpdateMat(Material m)
            {
                m.SetColor(ParamName, GetParam());
            }

            /// <summary>
            /// Both parts enabled gives a 50/50 blend, one part gives that part alone, and neither
            /// gives white.
            /// </summary>
            public Color GetParam()
            {
                Color val = Color.white;

                if(UseIndepentPart && UseDependPart)
                {
                    val = Color.Lerp(IndependPart.Calculate(), DependPart.currentValue, 0.5f);
                }
                else if(!UseIndepentPart && UseDependPart)
                {
                    val = DependPart.currentValue;
                }
                else if(UseIndepentPart && !UseDependPart)
                {
                    val = IndependPart.Calculate();
                }

                return val;
            }
        }

        /// <summary>
        /// Color that loops through a gradient with level time, period in seconds.
        /// </summary>
        [System.Serializable]
        private class IndependColor
        {
            [SerializeField]
            private Gradient gradient;

            [SerializeField]
            private float periodSeconds;

            /// <summary>
            /// Normalised position in the period picks the gradient color, as in IndependFloat.
            /// </summary>
            public Color Calculate()
            {
                float t = Mathf.Repeat(Time.timeSinceLevelLoad, periodSeconds);
                return gradient.Evaluate(t / periodSeconds);
            }
        }

        /// <summary>
        /// Color counterpart of DependFloat; Color.Lerp clamps the curve output to 0..1, so unlike
        /// the float version it cannot overshoot.
        /// </summary>
        [System.Serializable]
        private class DependColor
        {
            [SerializeField]
            private AnimationCurve curveInTP;
            [SerializeField]
            private AnimationCurve curveNotTP;

            [SerializeField]
            public Color currentValue;

            [SerializeField]
            private Color defaultValue;
            [SerializeField]
            private Color finalValue;

            [HideInInspector]
            public Color reservedVal;

            public void CalculateInTP(float phase)
            {
                float curveValue = curveInTP.Evaluate(phase);

                currentValue = Color.Lerp(reservedVal, finalValue, curveValue);
            }

            public void CalculateNotTP(float phase)
            {
                float curveValue = curveNotTP.Evaluate(phase);

                currentValue = Color.Lerp(reservedVal, defaultValue, curveValue);
            }
        }
        #endregion animated variables

        /// <summary>
        /// Factor applied to the shared material's _MyScale before it is copied to the near-player
        /// reset material; 0.5 copies half the scale.
        /// </summary>
        [Header("HackReset")]
        [SerializeField]
        private float PercentageOfMyScaleForHackResetForPortailInPlayerTime = 0.5f;
        /// <summary>
        /// Declared here; the _MyScale copies in this class go through the CameraManager materials.
        /// </summary>
        private Material _materialForDepthHacking;
        private const string MyScaleMatProperty = "_MyScale";
        /// <summary>
        /// Shader property ID for _MyScale, filled in Init; the refresh methods depend on Init
        /// having run.
        /// </summary>
        private int CachedMyScaleMatProperty;

        /// <summary>
        /// Portals registered through handlePortal, split by tag; toggling the power activates or
        /// deactivates every entry.
        /// </summary>
        private List<GameObject> PortalsPresent = new List<GameObject>();
        private List<GameObject> PortalsPast = new List<GameObject>();
        System.Collections.IEnumerator weightCoroutineStored;

        /// <summary>
        /// Power weight in 0..1, ramped by WeightCoroutine and passed to weighted float parameters.
        /// </summary>
        private float currentWeight;
        [SerializeField]
        private float weightDuration = 1f;
        [SerializeField]
        private AnimationCurve weightCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        [SerializeField]
        private string traverseTimeAudioItem = "traverse_time_S";

        /// <summary>
        /// Raises TeleportSucess without running the teleport sequence or its stage signal,
        /// particle and sound.
        /// </summary>
        public void ManualTeleportSuccessEvent()
        {
            if (TeleportSucess != null)
            {
                TeleportSucess();
            }
        }

        #region GetParams

        /// <summary>
        /// Returns the value of the entry named param using the current weight; with duplicate
        /// names the last match wins, and an unknown name yields 0.
        /// </summary>
        public float GetFloatShaderParam(string param)
        {
            float temp = 0f;
            foreach (Float_PairForShader pair in FloatShaderAnims)
            {
                if (pair.ParamName == param)
                    temp = pair.GetParam(CurrentWeight);
            }
            return temp;
        }

        /// <summary>
        /// Same lookup for colors; an unknown name yields white.
        /// </summary>
        public Color GetColorShaderParam(string param)
        {
            Color temp = Color.white;
            foreach (Color_PairForShader pair in ColorShaderAnims)
            {
                if (pair.ParamName == param)
                    temp = pair.GetParam();
            }
            return temp;
        }
        #endregion

        #region properties
        /// <summary>
        /// Teleport progress as a fraction of TeleportTime, e.g. 1.5 s of 3 s gives 0.5; it goes
        /// back down while a cancel rewinds.
        /// </summary>
        public float PortalOpeningProgress
        {
            get
            {
                return teleportElapsedTime / TeleportTime;
            }
        }

        public float CurrentWeight
        {
            get
            {
                return currentWeight;
            }
        }

        public bool PlayerInPresent
        {
            get
            {
                return playerInPresent;
            }

            private set
            {
                playerInPresent = value;
            }
        }

        public Vector3 WorldsOffset
        {
            get
            {
                return worldsOffset;
            }

            private set
            {
                worldsOffset = value;
            }
        }

        public bool PowerActive
        {
            get
            {
                return powerActive;
            }

            private set
            {
                powerActive = value;
            }
        }

        public bool OperatingPortalInProgress
        {
            get
            {
                return CurrentOperatingPortal != null;
            }
        }

        public float TeleportElapsedTime
        {
            get
            {
                return teleportElapsedTime;
            }
            // Negative values clamp to 0, so the rewind arithmetic cannot leave progress below
            // zero.
            private set
            {
                teleportElapsedTime = Mathf.Max(0f, value);
            }
        }

        public bool CanUsePower
        {
            get
            {
                return canUsePower;
            }
        }

        public bool CanUsePowerUIButton
        {
            get
            {
                return canUsePowerUIButton;
            }
        }

        #endregion
        /// <summary>
        /// Subscribes to right click for cancelling and caches the _MyScale ID; OnDestroy removes
        /// the subscription.
        /// </summary>
        public override void Init()
        {
            base.Init();
            GlobalInputManager.Instance(false).RightClick += PowersManager_RightClick;
            CachedMyScaleMatProperty = Shader.PropertyToID(MyScaleMatProperty);
        }

        /// <summary>
        /// Player side is recomputed every frame from the camera position; shader values are pushed
        /// only while the power is on, and the coroutines keep changing values even when it is off.
        /// </summary>
        public override void Update()
        {
            base.Update();
            RecalculateBetweenWorldPosition();

            if (powerActive)
            {
                RefreshPortalEffects();
                RefreshMyScaleOnDepthHack();
                RefreshMyScaleOnHackResetPortalsInPlayerTime();
            }
        }

        /// <summary>
        /// Picks the shared material and measures the world offset; MagnitudeHalfWorldOffset is set
        /// here, so the side test depends on Start having run.
        /// </summary>
        public override void Start()
        {
            base.Start();

            Logging.Log("TODO: Pripad ak zariadenie nepodporuje render texturu + Zmena render texuty pri zmene rozlisenia!",
                LoggingTagsEnum.DEBUG, LoggingPriorityEnum.DEBUG, LoggingColorsEnum.MAROON);

            refreshSharedMaterial();

            // Without both roots the offset is zero, and RecalculateBetweenWorldPosition then
            // leaves PlayerInPresent unchanged.
            if (WorldRootPast == null || WorldRootPresent == null)
                WorldsOffset = GeneralMath.VECTOR3_ZERO;
            else
                WorldsOffset = WorldRootPast.transform.position - WorldRootPresent.transform.position;

            // With roots 10 units apart the bubble radius is 5.
            MagnitudeHalfWorldOffset = Vector3.Magnitude(WorldsOffset) / 2f;

            RecalculateBetweenWorldPosition();
        }

        //Optimize - All power can use same Material!
        private void refreshSharedMaterial()
        {
            // The material comes from the last present portal in the list; past portals are
            // consulted only when no present one supplied a material, and with no portals the
            // previous value remains.
            foreach (GameObject item in PortalsPresent)
            {
                Renderer _portalRendererPresent = item.GetComponent<Renderer>();
                SharedPortalAnomalyMaterial = _portalRendererPresent.sharedMaterial;
            }

            if (SharedPortalAnomalyMaterial == null)
            {
                foreach (GameObject item in PortalsPast)
                {
                    Renderer _portalRendererPast = item.GetComponent<Renderer>();
                    SharedPortalAnomalyMaterial = _portalRendererPast.sharedMaterial;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Instance(true) returning null skips the unsubscribe.
            if (GlobalInputManager.Instance(true) != null)
            {
                GlobalInputManager.Instance(false).RightClick -= PowersManager_RightClick;
            }
        }

        /// <summary>
        /// Editor-only preview of the present bubble, drawn only outside play mode, with the same
        /// radius used by the side tests.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (!Application.isPlaying)
            {
                Gizmos.color = Color.red / 3f;

                if (WorldRootPresent != null && WorldRootPast != null)
                {
                    float halfDistanceBetweenWorldRoots = Vector3.Distance(WorldRootPresent.transform.position, WorldRootPast.transform.position) / 2f;
                    Gizmos.DrawSphere(WorldRootPresent.transform.position, halfDistanceBetweenWorldRoots);
                }
            }
        }

        /// <summary>
        /// Right click cancels a teleport in progress and does nothing otherwise.
        /// </summary>
        private void PowersManager_RightClick()
        {
            if (OperatingPortalInProgress)
            {
                EndTeleporting();
            }
        }

        /// <summary>
        /// Copies _MyScale from the shared portal material to the punch-through material from
        /// CameraManager so both use the same portal scale each frame.
        /// </summary>
        private void RefreshMyScaleOnDepthHack()
        {
            if (SharedPortalAnomalyMaterial != null)
            {
                Material punchMat = CameraManager.Instance(false).GetHackPunchThroughMaterial();
                punchMat.SetFloat(CachedMyScaleMatProperty, SharedPortalAnomalyMaterial.GetFloat(CachedMyScaleMatProperty));
            }
        }

        /// <summary>
        /// Same copy scaled by PercentageOfMyScaleForHackResetForPortailInPlayerTime, e.g. scale 2
        /// and factor 0.5 give 1.
        /// </summary>
        private void RefreshMyScaleOnHackResetPortalsInPlayerTime()
        {
            if (SharedPortalAnomalyMaterial != null)
            {
                Material punchMat = CameraManager.Instance(false).GetHackResetForPortalsNearPlayer();
                punchMat.SetFloat(CachedMyScaleMatProperty, SharedPortalAnomalyMaterial.GetFloat(CachedMyScaleMatProperty) * PercentageOfMyScaleForHackResetForPortailInPlayerTime);
            }
        }

        public enum PortalOperation
        {
            Add,
            Remove
        }

        /// <summary>
        /// Adds or removes a portal in the list matching its tag; unknown tags change no list, but
        /// the shared material is picked again in every case.
        /// </summary>
        public void handlePortal(GameObject portal, string tagTypePortal, PortalOperation operation)
        {
            if (tagTypePortal == Tags.PORTAL_PAST_TAG)
            {
                if (operation == PortalOperation.Add)
                {
                    PortalsPast.Add(portal);
                }
                else if (operation == PortalOperation.Remove)
                {
                    PortalsPast.Remove(portal);
                }
            }
            else if (tagTypePortal == Tags.PORTAL_PRESENT_TAG)
            {
                if (operation == PortalOperation.Add)
                {
                    PortalsPresent.Add(portal);
                }
                else if (operation == PortalOperation.Remove)
                {
                    PortalsPresent.Remove(portal);
                }
            }

            // Re-picked after each change so removing the portal that supplied the material can
            // switch to another one.
            refreshSharedMaterial();
        }

        /// <summary>
        /// True when t is within half the root-to-root distance of WorldRootPresent. With roots 10
        /// apart, a point 5 away counts as present and 5.01 away does not; with a root missing the
        /// answer is false.
        /// </summary>
        public bool IsObjectInPresentBubble(Transform t)
        {
            bool answ = false;

            if (WorldRootPresent != null && WorldRootPast != null)
            {
                float distanceBetweenWorldRoots = Vector3.Distance(WorldRootPresent.transform.position, t.position);
                Vector3 offsetBetweenWorldRoots = WorldRootPast.transform.position - WorldRootPresent.transform.position;
                float halfMagnitude = Vector3.Magnitude(offsetBetweenWorldRoots) / 2f;

                // Distance is measured from the present root to t, not between the roots.
                if (distanceBetweenWorldRoots > halfMagnitude)
                {
                    answ = false;
                }
                else
                {
                    answ = true;
                }
            }

            return answ;
        }

        /// <summary>
        /// Same bubble test applied to the game camera, storing the result in PlayerInPresent,
        /// which chooses the side whose portals play particles.
        /// </summary>
        public void RecalculateBetweenWorldPosition()
        {
            if (WorldRootPresent != null && WorldRootPast != null)
            {
                float distanceBetweenWorldRoots = Vector3.Distance(WorldRootPresent.transform.position, CameraManager.Instance(false).GameCamera.transform.position);

                if (distanceBetweenWorldRoots > MagnitudeHalfWorldOffset)
                {
                    PlayerInPresent = false;
                }
                else
                {
                    PlayerInPresent = true;
                }
            }
        }

        /// <summary>
        /// Ignores requests that match the current state, so repeated calls do not restart the
        /// weight ramp or resend stage signals.
        /// </summary>
        public void enabledPower(bool enable)
        {
            if (powerActive != enable)
            {
                serveEnablePower(enable);
            }
        }

        /// <summary>
        /// Toggle for the UI button; it needs the button to be enabled and no inventory item on
        /// display.
        /// </summary>
        public void reverseCurrentActivePower()
        {
            if (canUsePowerUIButton && !InventoryManager.Instance(false).IsShowingItem)
            {
                serveEnablePower(!powerActive);
            }
        }

        /// <summary>
        /// Everything here, including setting powerActive, happens only when LogicControllerManager
        /// allows UsePowers; otherwise the call changes nothing.
        /// </summary>
        private void serveEnablePower(bool enabled)
        {
            if (LogicControllerManager.Instance(false).CheckControl(LogicControllerManager.GameControlingFlagsEnum.UsePowers))
            {
                powerActive = enabled;

                // The weight ramp restarts from 0 each time the power turns on; turning it off
                // leaves currentWeight unchanged.
                if (enabled)
                {
                    if (weightCoroutineStored != null)
                        StopCoroutine(weightCoroutineStored);

                    weightCoroutineStored = WeightCoroutine();
                    StartCoroutine(weightCoroutineStored);
                }

                if (PowerChanged != null)
                    PowerChanged(powerActive);

                // Portal objects are shown or hidden before the stage signal and before effects
                // refresh, so the refresh below applies values as the portals appear.
                enabledPortals(powerActive);

                if (enabled)
                {
                    StageManager.Instance(false).SendSignalToCurrentStage("PortalPowerOn");

                    RefreshPortalEffects();
                    RefreshMyScaleOnDepthHack();
                    RefreshMyScaleOnHackResetPortalsInPlayerTime();
                }
                else
                {
                    // Switching off also cancels a teleport in progress, which rewinds through the
                    // cancel coroutine.
                    StageManager.Instance(false).SendSignalToCurrentStage("PortalPowerOff");
                    EndTeleporting();
                }
            }
        }

        /// <summary>
        /// Sets the flag StartTeleporting requires; clearing it does not stop a teleport already
        /// running.
        /// </summary>
        public void enableTeleporting(bool enabled)
        {
            canUsePower = enabled;
            if (CanUsePowerChanged != null)
                CanUsePowerChanged();
        }

        /// <summary>
        /// Ramps currentWeight from 0 to 1 over weightDuration seconds through weightCurve, then
        /// sets exactly 1; a duration of 0 or less skips the loop and jumps to 1.
        /// </summary>
        private System.Collections.IEnumerator WeightCoroutine()
        {
            currentWeight = 0f;
            float elapsedTime = 0f;
            float phase;

            // The phase is computed before elapsedTime advances, so the first frame always
            // evaluates the curve at 0.
            while (elapsedTime < weightDuration)
            {
                phase = elapsedTime / weightDuration;
                currentWeight = Mathf.Lerp(0f, 1f, weightCurve.Evaluate(phase));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            currentWeight = 1f;
        }

        /// <summary>
        /// Starts only when no teleport is running, teleporting is allowed and UsePowers is not
        /// locked; any rewind in progress is stopped and the new run continues from its current
        /// TeleportElapsedTime.
        /// </summary>
        public void StartTeleporting(GameObject portalGO)
        {
            if (!OperatingPortalInProgress && canUsePower && LogicControllerManager.Instance(false).CheckControl(LogicControllerManager.GameControlingFlagsEnum.UsePowers))
            {
                // The cancel routine is stopped first so the two coroutines never write the shader
                // values together.
                SafeTeleportingCancelRoutineStop();
                SafeTeleportingProgressRoutineStop();

                teleportingCouritine = TeleportingProgressCoroutine(portalGO);
                StartCoroutine(teleportingCouritine);

                if (TeleportingStarted != null)
                {
                    TeleportingStarted();
                }
            }
        }



        /// <summary>
        /// Has an effect only while a teleport runs; progress is kept so the rewind starts from
        /// where the teleport stopped.
        /// </summary>
        public void EndTeleporting()
        {
            if (OperatingPortalInProgress)
            {
                // Stopping the progress routine clears CurrentOperatingPortal and unlocks the
                // diary but keeps TeleportElapsedTime, which the cancel coroutine reads as its
                // start.
                SafeTeleportingProgressRoutineStop();
                SafeTeleportingCancelRoutineStop();
                teleportingCancelCouritine = TeleportingCancelProgressCoroutine();
                StartCoroutine(teleportingCancelCouritine);

                if (TeleportingEnded != null)
                {
                    TeleportingEnded();
                }
            }
        }

        /// <summary>
        /// Stops the teleport coroutine and undoes what it set up: clears the operating portal and
        /// unlocks diary use; it does nothing when no routine is stored.
        /// </summary>
        private void SafeTeleportingProgressRoutineStop()
        {
            if (teleportingCouritine != null)
            {
                StopCoroutine(teleportingCouritine);

                CurrentOperatingPortal = null;

                teleportingCouritine = null;

                // Matches the lock taken at the start of TeleportingProgressCoroutine, because the
                // coroutine's own unlock is skipped when it is stopped.
                LogicControllerManager.Instance(false).unlockControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary);
            }
        }

        /// <summary>
        /// Stops a running rewind; the stored reference is kept.
        /// </summary>
        private void SafeTeleportingCancelRoutineStop()
        {
            if (teleportingCancelCouritine != null)
            {
                StopCoroutine(teleportingCancelCouritine);
            }
        }

        /// <summary>
        /// Pushes every configured float (weighted by currentWeight) and color into the shared
        /// portal material; without a material nothing is written.
        /// </summary>
        private void RefreshPortalEffects()
        {
            if (SharedPortalAnomalyMaterial != null)
            {
                foreach (Float_PairForShader anim in FloatShaderAnims)
                {
                    anim.UpdateMat(SharedPortalAnomalyMaterial, currentWeight);
                }

                foreach (Color_PairForShader anim in ColorShaderAnims)
                {
                    anim.UpdateMat(SharedPortalAnomalyMaterial);
                }
            }
        }

        //Enabling game objects would solve! half performance and halth space issue ;]
        private void enabledPortals(bool enabled)
        {
            // Both lists are toggled together, so portals of both worlds share the power state.
            enableGameObjects(enabled, PortalsPresent);
            enableGameObjects(enabled, PortalsPast);

            // Particles start only on the side the player is currently on, as last computed by
            // RecalculateBetweenWorldPosition.
            if (enabled)
            {
                if (PlayerInPresent)
                {
                    playPortalParticles(PortalsPresent);
                }
                else
                {
                    playPortalParticles(PortalsPast);
                }
            }
        }

        /// <summary>
        /// Activates or deactivates each portal object in the list.
        /// </summary>
        private void enableGameObjects(bool enabled, List<GameObject> portals)
        {
            foreach (GameObject item in portals)
            {
                item.SetActive(enabled);
            }
        }

        /// <summary>
        /// Portals without a Portal component are skipped.
        /// </summary>
        private void playPortalParticles(List<GameObject> portals)
        {
            foreach (GameObject item in portals)
            {
                Portal portal = item.GetComponent<Portal>();
                if (portal != null)
                {
                    portal.StartParticles();
                }
            }
        }

        /// <summary>
        /// Enables the UI power button, which reverseCurrentActivePower requires, and notifies
        /// listeners.
        /// </summary>
        public void activateUsePower()
        {
            canUsePowerUIButton = true;
            if (CanUsePowerUIButtonChanged != null)
                CanUsePowerUIButtonChanged();
        }

        /// <summary>
        /// By default turns the power off through enabledPower, which still depends on the
        /// UsePowers control check, before disabling the button; pass false to keep the power
        /// state.
        /// </summary>
        public void deactivateUsePower(bool enablePower = true)
        {
            if (enablePower)
                enabledPower(false);
            canUsePowerUIButton = false;
            if (CanUsePowerUIButtonChanged != null)
                CanUsePowerUIButtonChanged();
        }
    }
}
