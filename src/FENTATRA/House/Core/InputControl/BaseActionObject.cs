/*
 * Turns pointer drags into Rigidbody control and passes each stage of the interaction on to
 * registered receiver components. OnInitializePotentialDrag claims one pointer, registers with the
 * shared PhysicRayCaster, moves and activates the input areas and hands control to the subclass.
 * OnBeginDrag, OnDrag, OnPointerUp and OnEndDrag act only for that same pointer id, and
 * OnPointerUp or OnEndDrag releases it. FixedUpdate runs the subclass's PhysicFixedUpdate while
 * the body is awake or held, and flags a coroutine that then checks the abstract moving predicates
 * and broadcasts start, moving and end events. Once the body sleeps and no hook keeps it alive,
 * the component disables itself.
 */
using FENTATRA.General.Attributes;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.General.InputControl;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENTATRA.House.Core.InputControl
{
    /// <summary>
    /// Unity adds both required components when this one is added; Awake reads the Rigidbody with
    /// GetComponent, and every physics helper below assumes it is present.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(ActivationActionObject))]
    public abstract class BaseActionObject : MonoBehaviour, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IBeginDragHandler, IPointerUpHandler, IPointerDownHandler
    {


        #region Variables

        /// <summary>
        /// Inspector entry pairing a GameObject with a BasicEvents mask; Awake and
        /// refreshEventReceivers add that object's components of each selected handler interface to
        /// the matching list below.
        /// </summary>
        [Serializable]
        public class BasicEventReceivers
        {
            public GameObject receiver;
            public BasicEvents receiveEvents;

            public BasicEventReceivers()
            {

            }

            public BasicEventReceivers(GameObject r, BasicEvents e)
            {
                receiver = r;
                receiveEvents = e;
            }
        }


        /// <summary>
        /// Gates the begin-drag, drag, end-drag, initialize and pointer-up broadcasts and
        /// checkTriggers; tryEndMoving, hardRefresh and the hit event calls broadcast regardless of
        /// it.
        /// </summary>
        [HeaderAttribute("SendTriggers")]
        public bool sendTriggers = true;

        /// <summary>
        /// Each entry's mask is expanded in Awake, so changes made at runtime take effect only
        /// after refreshEventReceivers.
        /// </summary>
        [HeaderAttribute("SendBasicEvents")]
        public List<BasicEventReceivers> eventReceivers = new List<BasicEventReceivers>();

        /// <summary>
        /// True while no end-moving event is owed: checkTriggers clears it when a start is detected
        /// and sets it again after the end event goes out. End-moving is therefore sent at most
        /// once per start, and never before the first start.
        /// </summary>
        protected bool wasEndMoveSend = true;

        [HeaderAttribute("Speed")]
        [SerializeField] protected float speed = 4.0f;

        [SerializeField]
        [InspectorLabel("AngleDistance", typeof(SnapNormalRotationActionObject))]
        protected float maxSQRDistanceMove = 200f;

        /// <summary>
        /// Default is a flat curve with value 1 over the time range 0 to 1.
        /// </summary>
        [SerializeField] protected AnimationCurve speedCurve = AnimationCurve.Constant(0, 1, 1);

        [HeaderAttribute("InputAreas")]
        public InputAreaGroup gameArea;

        public InputAreaGroup infiniteArea;

        /// <summary>
        /// The Moving drag, angular drag and mass values are written to the Rigidbody in
        /// OnBeginDrag and the Stopping values in OnEndDrag; a press released without a drag
        /// changes neither.
        /// </summary>
        [HeaderAttribute("Drag")]
        [SerializeField] protected float dragForStoppingObject = 0.5f;

        [SerializeField] protected float dragForMovingObject = 0.5f;

        [HeaderAttribute("AngularDrag")]
        [SerializeField] protected float angularDragForStoppingObject = 0.5f;

        [SerializeField] protected float angularDragForMovingObject = 0.5f;

        [HeaderAttribute("Mass")]
        [SerializeField] protected float massForStoppingObject = 1.0f;

        [SerializeField] protected float massForMovingObject = 1.0f;

        /// <summary>
        /// Set true when a grab is accepted and false at pointer-up; it is passed to every moving
        /// and hit receiver and keeps FixedUpdate from disabling the component.
        /// </summary>
        protected bool controlByUser = false;

        /// <summary>
        /// Latest hit on the input areas for the held pointer, refreshed by each accepted pointer
        /// event through GetRayCastResultFromAreas.
        /// </summary>
        protected RaycastResult rayCastResultOnInputArea;

        protected Rigidbody rigidBody;

        /// <summary>
        /// Colliders that make up this object, filled once in Awake; used to filter collisions, to
        /// enable or disable colliders, and to swap physic materials.
        /// </summary>
        protected List<Collider> rigidBodyColliders = new List<Collider>();

        /// <summary>
        /// Scratch list reused for PhysicRayCaster raycasts.
        /// </summary>
        List<RaycastResult> newRayCastResult = new List<RaycastResult>();

        /// <summary>
        /// Id of the pointer that owns the object; int.MinValue means none, and isValidPointerID
        /// only claims an id from that state.
        /// </summary>
        int lastPointerID = int.MinValue;

        /// <summary>
        /// When false, a new grab is accepted only if the shared PhysicRayCaster reports through
        /// isAOUnderControl that no object is held.
        /// </summary>
        [HeaderAttribute("MultipleInput")]
        [SerializeField]
        private bool enableMultipleInput = false;

        /// <summary>
        /// Result of the accept test in OnInitializePotentialDrag; every later pointer handler
        /// requires it together with a matching pointer id.
        /// </summary>
        private bool isValidMultipleInput = false;

        /// <summary>
        /// With controlGravity, gravity is off while the object is held and turned back on at
        /// pointer-up; controlKinematic likewise clears isKinematic while held and sets it at
        /// pointer-up.
        /// </summary>
        [HeaderAttribute("Gravity")]
        [SerializeField] protected bool controlGravity = false;

        [HeaderAttribute("Kinematic")]
        [SerializeField] protected bool controlKinematic = false;

        /// <summary>
        /// Applied to rigidBodyColliders as sharedMaterial only while the object is not dragged: it
        /// is removed in OnBeginDrag and restored in OnEndDrag, and the colliders are left
        /// untouched when this is null.
        /// </summary>
        [HeaderAttribute("PhysicMaterial")]
        [SerializeField] protected PhysicMaterial physicMaterial;

        /// <summary>
        /// When a grab is accepted, its position, converted into this object's local space, becomes
        /// the Rigidbody centre of mass.
        /// </summary>
        [HeaderAttribute("CenterOfMass")]
        [SerializeField] protected Transform centerOfMass;

        /// <summary>
        /// At pointer-up the centre of mass is first reset when resetCenterOfMassOnStop is set,
        /// then overridden by centerOfMassOnStop when that is assigned.
        /// </summary>
        [SerializeField] protected Transform centerOfMassOnStop;

        [SerializeField] protected bool resetCenterOfMassOnStop;

        /// <summary>
        /// When true, each qualifying child collider counts as part of this object and pointer
        /// events are accepted whichever collider was hit; when false, only this object's own
        /// collider counts and the press must land on this GameObject.
        /// </summary>
        [HeaderAttribute("Input")]
        [SerializeField] protected bool childrenColliders = false;

        /// <summary>
        /// Raycast target recorded at the end of every OnInitializePotentialDrag call, accepted or
        /// not; when childrenColliders is false, later handlers compare it with this GameObject.
        /// </summary>
        protected GameObject currentObjectOnInitPotentialDrag;

        /// <summary>
        /// Set by OnBeginDrag and cleared on each accepted grab; OnPointerUp uses it to decide
        /// whether it or OnEndDrag releases the pointer.
        /// </summary>
        protected bool beginOccured = false;

        /// <summary>
        /// True from an accepted grab until pointer-up; keeps FixedUpdate in its active branch.
        /// </summary>
        protected bool initializePotentialDragHandler = false;

        [HeaderAttribute("CollisionUNITY")]
        [SerializeField] protected List<Transform> ignoreCollisionObjects = new List<Transform>();

        /// <summary>
        /// Built in Awake from the Collider on each non-null entry of ignoreCollisionObjects;
        /// trigger and collision callbacks skip these colliders.
        /// </summary>
        protected List<Collider> ignoreCollisionColliders = new List<Collider>();

        /// <summary>
        /// Other colliders whose enter was reported. OnCollisionExit reports an exit only for
        /// members, so enters and exits stay paired. Because the set is keyed by the other
        /// collider, two of this object's colliders touching the same one give a single entry.
        /// </summary>
        HashSet<Collider> enterCollisionColliders = new HashSet<Collider>();

        /// <summary>
        /// Last accepted pointer event, replayed by releaseObject to end a hold from code.
        /// </summary>
        private PointerEventData lastPointerEventData;
        private PointerEventData beforelastPointerEventData;

        /// <summary>
        /// Guards firstInitValues so that InitValues runs through it at most once.
        /// </summary>
        protected bool firstInitOccur = false;

        /// <summary>
        /// Set when FixedUpdate grants the one extra physics step that lastTryForDeactivationAO
        /// asks for; cleared only when the component disables itself.
        /// </summary>
        private bool wasLastTryForDeactivationOccur = false;

        public bool useTriggerEvents = false;

        /// <summary>
        /// When set, Awake calls firstInitValues after the Rigidbody is cached, so a later grab
        /// does not run InitValues again through firstInitValues.
        /// </summary>
        [HeaderAttribute("InitValues")]
        [SerializeField] bool callFirstInitvaluesFunctionOnAwake = false;

        /// <summary>
        /// Awake sets enabled to false when this is ticked, so FixedUpdate is not called until the
        /// component is enabled again.
        /// </summary>
        [HeaderAttribute("Disable object on Awake")]
        [SerializeField] bool disableObjectOnAwake = false;

        /// <summary>
        /// Handle of the trigger-checking coroutine; CoroutineLaunched stops a second one from
        /// starting and is reset in OnDisable.
        /// </summary>
        private Coroutine checkTriggerCor;
        private bool CoroutineLaunched = false;

        /// <summary>
        /// Set by each FixedUpdate step that ran PhysicFixedUpdate and consumed by the coroutine,
        /// which then runs checkTriggers once.
        /// </summary>
        private bool CheckTriggersAfterFixedUpdate = false;

        #region MonoBehaviors

        /// <summary>
        /// Receiver lists, one per BasicEvents bit, filled from eventReceivers; each entry is
        /// called with either the event data or controlByUser, plus this object.
        /// </summary>
        List<IBeginDragHandlerActionObject> IBeginDragHandlerMonoBehaviours = new List<IBeginDragHandlerActionObject>();

        List<IDragHandlerActionObject> IDragHandlerMonoBehaviours = new List<IDragHandlerActionObject>();

        List<IPointerUpHandleActionObject> IPointerUpHandleActionObject = new List<IPointerUpHandleActionObject>();

        List<IEndDragHandlerActionObject> IEndDragHandlerMonoBehaviours = new List<IEndDragHandlerActionObject>();

        List<IInitializePotentialDragHandlerActionObject> IInitializePotentialDragHandlerMonoBehaviours = new List<IInitializePotentialDragHandlerActionObject>();

        List<IStartMovingHandlerActionObject> IStartMovingHandlerMonoBehaviours = new List<IStartMovingHandlerActionObject>();

        List<IMovingHandlerActionObject> IMovingHandlerActionMonoBehaviours = new List<IMovingHandlerActionObject>();

        protected List<IEndMovingHandlerActionObject> IEndMovingHandlerActionMonoBehaviours = new List<IEndMovingHandlerActionObject>();

        List<IHitLimitActionObject> IHitLimitActionMonoBehaviours = new List<IHitLimitActionObject>();

        List<IHitCollisionActionObject> IHitCollisionActionMonoBehaviours = new List<IHitCollisionActionObject>();

        #endregion

        /// <summary>
        /// Bit flags, so one receiver can subscribe to several events: IBeginDragHandler |
        /// IEndDragHandler is 1 + 8 = 9, which adds its components to both the begin-drag and
        /// end-drag lists.
        /// </summary>
        [Serializable, Flags]
        public enum BasicEvents
        {
            IBeginDragHandler = 1 << 0,
            IDragHandler = 1 << 1,
            IPointerUpHandleActionObject = 1<<2,
            IEndDragHandler = 1 << 3,
            IInitializePotentialDragHandler = 1 << 4,
            IStartMovingHandler = 1 << 5,
            IMovingHandlerAction = 1 << 6,
            IEndMovingHandlerAction = 1 << 7,
            IHitLimitAction = 1 << 8,
            IHitCollisionAction = 1 << 9
        }


        #endregion

        #region Properties

        public bool MultiInputEnabled
        {
            get
            {
                return enableMultipleInput;
            }
        }
        public bool ChildrenColliders
        {
            get
            {
                return childrenColliders;
            }

            private set
            {
                childrenColliders = value;
            }
        }

        public Rigidbody RigidBody
        {
            get
            {
                return rigidBody;
            }

            private set
            {
                rigidBody = value;
            }
        }
        public bool ControlByUser
        {
            get
            {
                return controlByUser;
            }

            private set
            {
                controlByUser = value;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect collider filtering and enabling
        /// here.
        /// </summary>
        public List<Collider> RigidBodyColliders
        {
            get
            {
                return rigidBodyColliders;
            }
        }

        #endregion

        #region AUX_METHODS

        /// <summary>
        /// Subclass physics step, called from FixedUpdate only in the two branches that keep the
        /// component running.
        /// </summary>
        protected abstract void PhysicFixedUpdate();

        public virtual void Update()
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Stopping the coroutine and clearing CoroutineLaunched lets OnEnable start a fresh one,
        /// which matters because FixedUpdate disables this component once the body settles.
        /// </summary>
        private void OnDisable()
        {
            if (checkTriggerCor != null)
            {
                StopCoroutine(checkTriggerCor);
                checkTriggerCor = null;
            }

            CoroutineLaunched = false;
        }

        private void OnEnable()
        {
            PrepareCheckingTriggersCoroutine();
        }

        private void FixedUpdate()
        {
            // The first branch runs while the body is awake, held, between grab and pointer-up, or
            // kept alive by notDeactivateAO. Once the body sleeps, lastTryForDeactivationAO can
            // buy one extra step through the last branch, and the next sleeping step refreshes
            // triggers and disables the component. Example with that hook returning true: sleeping
            // step 1 runs PhysicFixedUpdate and sets the flag, and sleeping step 2 disables. The
            // flag is cleared only on disabling, so a body that wakes in between disables on its
            // next sleeping step.
            if (!rigidBody.IsSleeping() || controlByUser || initializePotentialDragHandler || notDeactivateAO())
            {
                CheckTriggersAfterFixedUpdate = true;

                PhysicFixedUpdate();
            }
            else if(!lastTryForDeactivationAO()||wasLastTryForDeactivationOccur)
            {
                //final refresh
                checkTriggers();

                // Cleared so the next wake-up cycle gets its extra step again; disabling also
                // triggers OnDisable, which stops the coroutine.
                wasLastTryForDeactivationOccur = false;

                enabled = false;
            }
            else
            {
                wasLastTryForDeactivationOccur = true;

                CheckTriggersAfterFixedUpdate = true;

                PhysicFixedUpdate();
            }
        }

        /// <summary>
        /// True when go appears in any list of area.AllPossibleListColliders, stopping at the first
        /// match; false for a null area or when nothing matches.
        /// </summary>
        protected bool checkGameObjectOnArea(GameObject go, InputAreaGroup area)
        {
            bool isOnInputArea = false;
            if (area != null)
            {
                foreach (List<GameObject> list in area.AllPossibleListColliders)
                {
                    if (list.Contains(go))
                    {
                        isOnInputArea = true;
                        break;
                    }
                }
            }

            return isOnInputArea;
        }
        //on Awake
        public virtual void Awake()
        {


            //get all active colliders rigibody colliders
            if (childrenColliders)
            {
                // Gathers this object's colliders, including inactive ones, that are on the action
                // object layer, do not carry their own BaseActionObject, and whose
                // FindFirstParentComponent result is this. Colliders owned by a nested action
                // object are left to that object.
                foreach (Collider collider in GetComponentsInChildren<Collider>(true))
                {
                    if (LayerMask.LayerToName(collider.gameObject.layer) == Layers.ACTION_OBJECT_LAYER)//it's a action object collider
                    {
                        if (collider.GetComponent<BaseActionObject>() == null)//not other action object
                        {
                            if (collider.gameObject.FindFirstParentComponent<BaseActionObject>() == this)
                                rigidBodyColliders.Add(collider);
                        }
                    }
                }
            }
            else
            {
                // Without childrenColliders, only the collider on this GameObject is used.
                rigidBodyColliders.Add(GetComponent<Collider>());
            }

            // Null entries are skipped.
            for (int i = 0; i < ignoreCollisionObjects.Count; i++)
            {
                if (ignoreCollisionObjects[i] != null)
                {
                    ignoreCollisionColliders.Add(ignoreCollisionObjects[i].gameObject.GetComponent<Collider>());
                }
            }

            // Expands each receiver's mask into the handler lists; a GameObject with several
            // matching components contributes all of them.
            foreach (BasicEventReceivers bER in eventReceivers)
            {
                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IBeginDragHandler))
                {
                    AddComponentsToList(bER.receiver, IBeginDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IDragHandler))
                {
                    AddComponentsToList(bER.receiver, IDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IPointerUpHandleActionObject))
                {
                    AddComponentsToList(bER.receiver, IPointerUpHandleActionObject);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IEndDragHandler))
                {
                    AddComponentsToList(bER.receiver, IEndDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IInitializePotentialDragHandler))
                {
                    AddComponentsToList(bER.receiver, IInitializePotentialDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IStartMovingHandler))
                {
                    AddComponentsToList(bER.receiver, IStartMovingHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IMovingHandlerAction))
                {
                    AddComponentsToList(bER.receiver, IMovingHandlerActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IEndMovingHandlerAction))
                {
                    AddComponentsToList(bER.receiver, IEndMovingHandlerActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IHitLimitAction))
                {
                    AddComponentsToList(bER.receiver, IHitLimitActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IHitCollisionAction))
                {
                    AddComponentsToList(bER.receiver, IHitCollisionActionMonoBehaviours);
                }
            }

            // Cached before firstInitValues so that InitValues overrides can use the Rigidbody.
            rigidBody = GetComponent<Rigidbody>();

            if (callFirstInitvaluesFunctionOnAwake)
            {
                firstInitValues();
            }

            if(disableObjectOnAwake)
            {
                enabled = false;
            }
        
        }

        /// <summary>
        /// Repeats the expansion done in Awake. With clearPreviousEventReceivers false, the lists
        /// are appended to without removing duplicates, so a receiver that is already registered is
        /// called twice per event.
        /// </summary>
        public void refreshEventReceivers(bool clearPreviousEventReceivers = true)
        {
            if (clearPreviousEventReceivers)
            {
                IBeginDragHandlerMonoBehaviours.Clear();
                IDragHandlerMonoBehaviours.Clear();
                IPointerUpHandleActionObject.Clear();
                IEndDragHandlerMonoBehaviours.Clear();
                IInitializePotentialDragHandlerMonoBehaviours.Clear();
                IStartMovingHandlerMonoBehaviours.Clear();
                IMovingHandlerActionMonoBehaviours.Clear();
                IEndMovingHandlerActionMonoBehaviours.Clear();
                IHitLimitActionMonoBehaviours.Clear();
                IHitCollisionActionMonoBehaviours.Clear();
            }

            foreach (BasicEventReceivers bER in eventReceivers)
            {
                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IBeginDragHandler))
                {
                    AddComponentsToList(bER.receiver, IBeginDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IDragHandler))
                {
                    AddComponentsToList(bER.receiver, IDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IPointerUpHandleActionObject))
                {
                    AddComponentsToList(bER.receiver, IPointerUpHandleActionObject);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IEndDragHandler))
                {
                    AddComponentsToList(bER.receiver, IEndDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IInitializePotentialDragHandler))
                {
                    AddComponentsToList(bER.receiver, IInitializePotentialDragHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IStartMovingHandler))
                {
                    AddComponentsToList(bER.receiver, IStartMovingHandlerMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IMovingHandlerAction))
                {
                    AddComponentsToList(bER.receiver, IMovingHandlerActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IEndMovingHandlerAction))
                {
                    AddComponentsToList(bER.receiver, IEndMovingHandlerActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IHitLimitAction))
                {
                    AddComponentsToList(bER.receiver, IHitLimitActionMonoBehaviours);
                }

                if (MathematicFunctions.checkEventFlag((int)bER.receiveEvents, (int)BasicEvents.IHitCollisionAction))
                {
                    AddComponentsToList(bER.receiver, IHitCollisionActionMonoBehaviours);
                }
            }
        }

        #endregion

        /// <summary>
        /// Loops for as long as the component is enabled. After each yield on
        /// GeneralMath.WAIT_FOR_FIXED_UPDATE it runs checkTriggers only if FixedUpdate flagged a
        /// physics step, so moving events are checked after PhysicFixedUpdate and at most once per
        /// flag.
        /// </summary>
        private IEnumerator startCheckTriggers()
        {
            while (true)
            {
                yield return GeneralMath.WAIT_FOR_FIXED_UPDATE;
                if (CheckTriggersAfterFixedUpdate)
                {
                    CheckTriggersAfterFixedUpdate = false;
                    checkTriggers();
                }
            }
        }

        /// <summary>
        /// Called from OnEnable; the CoroutineLaunched guard keeps a single loop running.
        /// </summary>
        private void PrepareCheckingTriggersCoroutine()
        {
            if (!CoroutineLaunched)
            {
                CoroutineLaunched = true;

                checkTriggerCor = StartCoroutine(startCheckTriggers());
            }
        }

        #region UnityEvents

        /// <summary>
        /// Acts only for the pointer claimed in OnInitializePotentialDrag and, without
        /// childrenColliders, only if the initial press landed on this GameObject.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (isValidMultipleInput && eventData.pointerId == lastPointerID)
            {

                if (childrenColliders || (!childrenColliders && currentObjectOnInitPotentialDrag == gameObject))
                {
                    rayCastResultOnInputArea = GetRayCastResultFromAreas(eventData.pointerId);

                    lastPointerEventData = eventData;
                    beforelastPointerEventData = lastPointerEventData;

                    // The subclass hook runs before receivers are notified and before drag, mass
                    // and material are switched.
                    BeginDrag(eventData);

                    //send broadcast Events
                    if (sendTriggers)
                    {
                        foreach (IBeginDragHandlerActionObject iBDH in IBeginDragHandlerMonoBehaviours)
                        {
                            iBDH.OnBeginDragActionObject(eventData, this);
                        }
                    }

                    //config

                    beginOccured = true;

                    // Switches the body to its moving settings and strips the colliders' physic
                    // material for the length of the drag; OnEndDrag restores both.
                    changeDrag(dragForMovingObject);
                    changeAngularDrag(angularDragForMovingObject);
                    changeMass(massForMovingObject);

                    if (physicMaterial != null)
                        setMaterialOnColliders(null);
                }
            }

        }


        /// <summary>
        /// Refreshes the input-area hit before the Drag hook, so subclasses read the current hit
        /// from rayCastResultOnInputArea.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (isValidMultipleInput && eventData.pointerId == lastPointerID)
            {
                if (childrenColliders || (!childrenColliders && currentObjectOnInitPotentialDrag == gameObject))
                {
                    rayCastResultOnInputArea = GetRayCastResultFromAreas(eventData.pointerId);

                    lastPointerEventData = eventData;
                    beforelastPointerEventData = lastPointerEventData;

                    Drag(eventData);

                    //send broadcast Events
                    if (sendTriggers)
                    {
                        foreach (IDragHandlerActionObject iDH in IDragHandlerMonoBehaviours)
                        {
                            iDH.OnDragActionObject(eventData, this);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Releases the pointer claim first, so later events with this id are ignored until a new
        /// grab.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (isValidMultipleInput && eventData.pointerId == lastPointerID)
            {
                if (childrenColliders || (!childrenColliders && currentObjectOnInitPotentialDrag == gameObject))
                {
                    lastPointerID = int.MinValue;
                    isValidMultipleInput = false;

                    lastPointerEventData = eventData;
                    beforelastPointerEventData = lastPointerEventData;

                    // EndDrag and the receivers run while the body still has its moving drag and
                    // mass; the stopping values and the physic material are applied afterwards.
                    EndDrag(eventData);

                    //send broadcast Events
                    if (sendTriggers)
                    {
                        foreach (IEndDragHandlerActionObject iEndH in IEndDragHandlerMonoBehaviours)
                        {
                            iEndH.OnEndDragActionObject(eventData, this);
                        }
                    }

                    //config
                    changeDrag(dragForStoppingObject);
                    changeAngularDrag(angularDragForStoppingObject);
                    changeMass(massForStoppingObject);


                    if (physicMaterial != null)
                        setMaterialOnColliders(physicMaterial);
                }
            }
        }



        /// <summary>
        /// True when any contact's own collider is one of rigidBodyColliders, so collisions
        /// reported for other colliders on this Rigidbody are ignored.
        /// </summary>
        private bool checkCallerCollider(Collision collision)
        {
            HashSet<Collider> contactsOnCollision = new HashSet<Collider>();

            foreach (var item in collision.contacts)
            {
                contactsOnCollision.Add(item.thisCollider);
            }

             bool colliderAlreadyAdded;

            //if some collider of this GameObject Was contacted it's valid
            colliderAlreadyAdded = false;
            foreach (Collider otherCollider in rigidBodyColliders)
            {
                if (contactsOnCollision.Contains(otherCollider))
                {
                    colliderAlreadyAdded = true;
                    break;
                }
            }

            return colliderAlreadyAdded;
        }

        /// <summary>
        /// Returns true when the collider is not in the ignore list, meaning it should be
        /// processed.
        /// </summary>
        private bool checkIgnoreCollisionColliders(Collider colisionCollider)
        {
            return !ignoreCollisionColliders.Contains(colisionCollider);
        }

        #region Triggers
        /// <summary>
        /// Forwards trigger enters to EnterTriggerOccur only when useTriggerEvents is on, for
        /// colliders that are not ignored and whose layer name matches none of
        /// Layers.INPUT_AREA_LAYER, Layers.ZONE_LAYER or Layers.CAMERA_PLANE_FITTER.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (useTriggerEvents && checkIgnoreCollisionColliders(other))
            {
                if (LayerMask.LayerToName(other.gameObject.layer)!= Layers.INPUT_AREA_LAYER
                && LayerMask.LayerToName(other.gameObject.layer) != Layers.ZONE_LAYER
                && LayerMask.LayerToName(other.gameObject.layer) != Layers.CAMERA_PLANE_FITTER)
                    EnterTriggerOccur(other);          
            }
        }

        /// <summary>
        /// Uses the same filter as OnTriggerEnter.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (useTriggerEvents && checkIgnoreCollisionColliders(other))
            {
                if (LayerMask.LayerToName(other.gameObject.layer) != Layers.INPUT_AREA_LAYER
                && LayerMask.LayerToName(other.gameObject.layer) != Layers.ZONE_LAYER
                && LayerMask.LayerToName(other.gameObject.layer) != Layers.CAMERA_PLANE_FITTER)
                    ExitTriggerOccur(other);
            }
        }
        #endregion

        #region Collisions

        /// <summary>
        /// Reported only when one of this object's own colliders is in contact and the other
        /// collider is not ignored; the other collider is remembered for the matching exit.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (checkCallerCollider(collision) && checkIgnoreCollisionColliders(collision.collider))
            {
                enterCollisionColliders.Add(collision.collider);
                EnterCollisonOccur(collision);
            }
        }   

        /// <summary>
        /// The exit is tied to a recorded enter rather than a fresh contact check.
        /// </summary>
        private void OnCollisionExit(Collision collision)
        {
            if (enterCollisionColliders.Contains(collision.collider) && checkIgnoreCollisionColliders(collision.collider))
            {
                enterCollisionColliders.Remove(collision.collider);
                ExitCollisionOccur(collision);
            }      
        }

        #endregion

        /// <summary>
        /// Accepts a press only for the left-click pointer id while no pointer is claimed. With
        /// childrenColliders false, the press must hit this GameObject itself. Any rejection after
        /// the id was claimed resets lastPointerID, so the object can be grabbed later.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (isValidPointerID(eventData.pointerId))
            {
                if (childrenColliders || (!childrenColliders && eventData.pointerCurrentRaycast.gameObject == gameObject))
                {
                    // Always true when multiple input is enabled; otherwise true only if the
                    // shared PhysicRayCaster reports that no object is under control.
                    isValidMultipleInput = enableMultipleInput || (!enableMultipleInput && !PhysicRaycasterSingleton<PhysicRayCaster>.Instance(false).isAOUnderControl());
                    if (isValidMultipleInput)
                    {
                        // Setup order: register with the raycaster, move the input areas to the
                        // hit point and activate them, then raycast and read the areas' hit. This
                        // way rayCastResultOnInputArea is set before the InitializePotentialDrag
                        // hook and the receivers run.
                        PhysicRaycasterSingleton<PhysicRayCaster>.Instance(false).addNewActionObject(this);

                        moveInputPlanes(eventData.pointerCurrentRaycast.worldPosition);

                        changeStateInputAreas(true);

                        if (centerOfMass != null)
                            rigidBody.centerOfMass = transform.InverseTransformPoint(centerOfMass.transform.position);

                        newRayCastResult.Clear();
                        PhysicRaycasterSingleton<PhysicRayCaster>.Instance(false).Raycast(eventData, newRayCastResult);
                        rayCastResultOnInputArea = GetRayCastResultFromAreas(eventData.pointerId);

                        lastPointerEventData = eventData;
                        beforelastPointerEventData = lastPointerEventData;

                        if (controlGravity)
                            rigidBody.useGravity = false;


                        if (controlKinematic)
                            rigidBody.isKinematic = false;


                        controlByUser = true;

                        // Runs InitValues only on the first accepted grab, and not at all if it
                        // already ran from Awake.
                        firstInitValues();

                        InitializePotentialDrag(eventData);

                        //send Events
                        if (sendTriggers)
                        {
                            foreach (IInitializePotentialDragHandlerActionObject iIPD in IInitializePotentialDragHandlerMonoBehaviours)
                            {
                                iIPD.OnInitializePotentialDragActionObject(eventData, this);
                            }
                        }

                        // A new press starts with no drag begun; initializePotentialDragHandler
                        // keeps FixedUpdate active until pointer-up.
                        beginOccured = false;
                        initializePotentialDragHandler = true;
                    }
                    else
                    {
                        lastPointerID = int.MinValue;
                    }
                }
                else
                {
                    lastPointerID = int.MinValue;
                }
            }

            // Recorded on every call, including presses from other pointers.
            currentObjectOnInitPotentialDrag = eventData.pointerCurrentRaycast.gameObject;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Undoes the grab setup: centre of mass, gravity, kinematic state, controlByUser, input
        /// areas and raycaster registration. Drag, mass and material are left to OnEndDrag.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (isValidMultipleInput && eventData.pointerId == lastPointerID)
            {
                if (childrenColliders || (!childrenColliders && currentObjectOnInitPotentialDrag == gameObject))
                {
                    rayCastResultOnInputArea = GetRayCastResultFromAreas(eventData.pointerId);

                    // Without a begun drag, no OnEndDrag follows for this press, so the pointer is
                    // released here. After a drag the claim is kept, so OnEndDrag, which checks
                    // the same id, still runs.
                    if (!beginOccured)
                    {
                        lastPointerID = int.MinValue;
                        isValidMultipleInput = false;
                    }


                    lastPointerEventData = eventData;
                    beforelastPointerEventData = lastPointerEventData;

                    if (resetCenterOfMassOnStop)
                        rigidBody.ResetCenterOfMass();

                    if (centerOfMassOnStop != null)
                    {
                        rigidBody.centerOfMass = transform.InverseTransformPoint(centerOfMassOnStop.transform.position);
                    }

                    if (controlGravity)
                        rigidBody.useGravity = true;


                    if (controlKinematic)
                        rigidBody.isKinematic = true;

                    controlByUser = false;

                    PointerUp(eventData);

                    //send Events
                    if (sendTriggers)
                    {
                        foreach (IPointerUpHandleActionObject iPU in IPointerUpHandleActionObject)
                        {
                            iPU.OnPointerUpActionObject(eventData, this);
                        }
                    }
                    changeStateInputAreas(false);



                    initializePotentialDragHandler = false;

                    // Deregisters from the shared raycaster that OnInitializePotentialDrag
                    // registered with.
                    PhysicRaycasterSingleton<PhysicRayCaster>.Instance(false).removeActionObject(this);
                }
            }
        }

        #endregion

        /// <summary>
        /// Converts t's world position into this transform's local space, the space
        /// Rigidbody.centerOfMass uses.
        /// </summary>
        public void setCenterOfMass(Transform t)
        {
            rigidBody.centerOfMass = transform.InverseTransformPoint(t.position);
        }

        /// <summary>
        /// Ends a hold from code by replaying the last event. After a drag, OnPointerUp keeps the
        /// claim and OnEndDrag releases it. Without a drag, OnPointerUp releases it and OnEndDrag's
        /// id check fails, so it does nothing. If no event has been accepted yet, nothing is
        /// replayed.
        /// </summary>
        public void releaseObject(bool turnOffGravity = false)
        {
            if (lastPointerEventData != null)
            {
                OnPointerUp(lastPointerEventData);
                OnEndDrag(lastPointerEventData);
                beforelastPointerEventData = lastPointerEventData;
            }

            // Applied after the replay, which turns gravity back on when controlGravity is set, so
            // this request takes effect.
            if (turnOffGravity)
                rigidBody.useGravity = false;
        }

        /// <summary>
        /// Runs a PhysicRayCaster raycast with the stored event data into newRayCastResult; does
        /// nothing before any event has been accepted.
        /// </summary>
        public void tryInitPointerObject()
        {
            if (beforelastPointerEventData != null)
            {
                PhysicRaycasterSingleton<PhysicRayCaster>.Instance(false).Raycast(beforelastPointerEventData, newRayCastResult);
            }
        }

        #region AUXILIAR_METHODS

        //avoid multiples inputs
        private bool isValidPointerID(int pointerID)
        {
            // Only the left-click pointer id can claim the object, and only while it is unclaimed;
            // a passing check stores the id as a side effect.
            if (pointerID == GlobalInputManager.leftClickPointerID)
            {
                if (lastPointerID == int.MinValue)
                {
                    lastPointerID = pointerID;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each area is optional, and null ones are skipped.
        /// </summary>
        private void changeStateInputAreas(bool state)
        {
            if (gameArea != null)
            {
                if (state)
                    gameArea.ActivateInputArea();
                else
                    gameArea.DeactivateInputArea();
            }

            if (infiniteArea != null)
            {
                if (state)
                    infiniteArea.ActivateInputArea();
                else
                    infiniteArea.DeactivateInputArea();
            }
        }

        private void moveInputPlanes(Vector3 changePosition)
        {
            if (gameArea != null)
            {
                gameArea.MoveInputArea(changePosition);
            }
            if (infiniteArea != null)
            {
                infiniteArea.MoveInputArea(changePosition);
            }
        }

        private void setMaterialOnColliders(PhysicMaterial material)
        {
            foreach (Collider col in rigidBodyColliders)
            {
                col.sharedMaterial = material;
            }
        }

        /// <summary>
        /// Disables colliders, releases the hold, then calls stopObject without sleeping the body,
        /// in that order; each step can be switched off through its flag.
        /// </summary>
        public void deactivateAO(bool deactivateColliders = true, bool stopAO = true, bool releaseAO = true,bool turnOffGravity = false)
        {
            if (deactivateColliders)
                enabledAllRigidBodyColliders(false);

            if (releaseAO)
                releaseObject(turnOffGravity);

            if (stopAO)
                stopObject();
        }

        public void enabledAllRigidBodyColliders(bool enabled = true)
        {
            foreach (Collider col in rigidBodyColliders)
            {
                col.enabled = enabled;
            }
        }

        /// <summary>
        /// This and the two setters below write only when the value differs.
        /// </summary>
        private void changeDrag(float drag)
        {
            if (rigidBody.drag != drag)
                rigidBody.drag = drag;
        }

        private void changeAngularDrag(float angularDrag)
        {
            if (rigidBody.angularDrag != angularDrag)
                rigidBody.angularDrag = angularDrag;
        }

        private void changeMass(float mass)
        {
            if (rigidBody.mass != mass)
                rigidBody.mass = mass;
        }

        /// <summary>
        /// Appends every component of type T on that GameObject itself, not on its children, and
        /// returns the same list.
        /// </summary>
        protected List<T> AddComponentsToList<T>(GameObject gameObject, List<T> list)
        {
            foreach (T elem in gameObject.GetComponents<T>())
            {
                list.Add(elem);
            }
            return list;
        }

        /// <summary>
        /// Tries gameArea first and falls back to infiniteArea when gameArea reports no hit; the
        /// result is whatever the last GetRayCastResult call wrote. gameArea must be set.
        /// </summary>
        protected virtual RaycastResult GetRayCastResultFromAreas(int fingerID)
        {
            RaycastResult rayCastResultOnInputArea;
            if (!gameArea.GetRayCastResult(fingerID, out rayCastResultOnInputArea) && infiniteArea != null)
            {
                infiniteArea.GetRayCastResult(fingerID, out rayCastResultOnInputArea);
            }

            return rayCastResultOnInputArea;
        }
        #endregion

        /// <summary>
        /// Public entry point for an immediate checkTriggers outside the coroutine's schedule.
        /// </summary>
        public void checkAllTriggersOnce()
        {
            checkTriggers();
        }

        /// <summary>
        /// Sends start, moving and end notifications to every receiver unconditionally, without
        /// checking the moving predicates, sendTriggers or wasEndMoveSend.
        /// </summary>
        public virtual void hardRefresh()
        {
            foreach (IStartMovingHandlerActionObject iSM in IStartMovingHandlerMonoBehaviours)
                iSM.OnStartMovingActionObject(controlByUser, this);

            foreach (IMovingHandlerActionObject iM in IMovingHandlerActionMonoBehaviours)
                iM.OnMovingActionObject(controlByUser, this);

            foreach (IEndMovingHandlerActionObject iMM in IEndMovingHandlerActionMonoBehaviours)
                iMM.OnEndMovingActionObject(controlByUser, this);
        }

        /// <summary>
        /// Sends the owed end-moving event without asking isAOEndMoving, and does nothing if it was
        /// already sent; it ignores sendTriggers.
        /// </summary>
        protected void tryEndMoving()
        {
            if (!wasEndMoveSend)
            {
                foreach (IEndMovingHandlerActionObject iMM in IEndMovingHandlerActionMonoBehaviours)
                {
                    iMM.OnEndMovingActionObject(controlByUser, this);
                }

                wasEndMoveSend = true;
            }

        }

        public virtual void refreshSnap()
        {

        }

        /// <summary>
        /// Checks start, moving and end in that order within one call, so a start and an end
        /// detected together still produce start then end. End is sent only while wasEndMoveSend is
        /// false.
        /// </summary>
        protected virtual  void checkTriggers()
        {
            if (sendTriggers)
            {
                if (isAOStartMoving())
                {
                    wasEndMoveSend = false;

                    foreach (IStartMovingHandlerActionObject iSM in IStartMovingHandlerMonoBehaviours)
                        iSM.OnStartMovingActionObject(controlByUser, this);
                }

                if (isAOMoving())
                {
                    foreach (IMovingHandlerActionObject iM in IMovingHandlerActionMonoBehaviours)
                        iM.OnMovingActionObject(controlByUser, this);
                }


                if (isAOEndMoving())
                {
                    if (!wasEndMoveSend)
                    {
                        foreach (IEndMovingHandlerActionObject iMM in IEndMovingHandlerActionMonoBehaviours)
                        {
                            iMM.OnEndMovingActionObject(controlByUser, this);
                        }

                        wasEndMoveSend = true;
                    }
                }
            }
        }

        /// <summary>
        /// Subclass predicates queried by checkTriggers once per flagged physics step.
        /// </summary>
        protected abstract bool isAOMoving();

        protected abstract bool isAOStartMoving();

        protected abstract bool isAOEndMoving();

        #region OverrideMethods

        protected virtual void Drag(PointerEventData eventData)
        {

        }

        protected virtual void EndDrag(PointerEventData eventData)
        {

        }

        protected virtual void InitializePotentialDrag(PointerEventData eventData)
        {

        }

        protected virtual void BeginDrag(PointerEventData eventData)
        {

        }

        protected virtual void PointerUp(PointerEventData eventData)
        {
        }

        public virtual void EnterTriggerOccur(Collider collision)
        {
        }
        public virtual void ExitTriggerOccur(Collider collision)
        {

        }
        protected virtual void EnterCollisonOccur(Collision collision)
        {

        }
        protected virtual void ExitCollisionOccur(Collision collision)
        {

        }

        public virtual void HandleFinishAO()
        {

        }

        protected virtual void InitValues()
        {

        }

        /// <summary>
        /// The base version only sleeps the Rigidbody when asked; deactivateAO calls it without
        /// sleeping.
        /// </summary>
        public virtual void stopObject(bool sleepRigidBody = false)
        {
            if (sleepRigidBody)
                rigidBody.Sleep();
        }

        public virtual void setObjectByPhase(float phase)
        {

        }

        public virtual void setObjectPositionByPhase(float phase)
        {

        }



        #endregion

        /// <summary>
        /// Runs InitValues once; hardInitAO runs it again regardless of firstInitOccur.
        /// </summary>
        public virtual void firstInitValues()
        {
            if (!firstInitOccur)
            {
                InitValues();
                firstInitOccur = true;
            }
        }

        public void hardInitAO()
        {
            InitValues();
        }

        /// <summary>
        /// Returning true keeps FixedUpdate in its active branch even while the Rigidbody sleeps.
        /// </summary>
        protected virtual bool notDeactivateAO()
        {
            return false;
        }

        /// <summary>
        /// Returning true grants one extra PhysicFixedUpdate step after the body first sleeps,
        /// before the component disables itself.
        /// </summary>
        protected virtual bool lastTryForDeactivationAO()
        {
            return false;
        }


        /// <summary>
        /// Notifies hit-limit receivers regardless of sendTriggers, passing controlByUser and
        /// inSnap.
        /// </summary>
        protected virtual void CallHitLimitEvent(bool inSnap = false)
        {
            foreach (IHitLimitActionObject iH in IHitLimitActionMonoBehaviours)
            {
                iH.OnHitLimitActionObject(controlByUser, inSnap, this);
            }
        }

        /// <summary>
        /// Notifies hit-collision receivers regardless of sendTriggers, passing controlByUser.
        /// </summary>
        public virtual void CallHitCollisionEvent()
        {
            foreach (IHitCollisionActionObject iH in IHitCollisionActionMonoBehaviours)
            {
                iH.OnHitCollisionActionObject(controlByUser, this);
            }
        }

    }
}
