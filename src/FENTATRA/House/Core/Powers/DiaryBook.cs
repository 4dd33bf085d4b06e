/*
 * Runs the on-screen diary as a two-page spread that the player can leaf through by dragging and
 * open letters in by double-clicking. An opening coroutine builds a left and a right page slot and
 * animates the first turn. After that, drag events from the slots create a temporary extra page
 * for the neighbouring spread and drive a turn phase from 0 to 1, which is written straight into
 * the page's turn animation. When the pointer is released, Update lets the page fall by inertia
 * and a curve until the phase reaches 0 or 1; at 1 the slots are shifted and the DiaryManager
 * spread index moves. Stage-change events switch page colliders on and off and close open letters,
 * and the closing coroutine waits for any turn or letter to finish before it destroys the diary.
 */
using UnityEngine;
using System.Collections;
using FENTATRA.General.Helpers;
using UnityEngine.EventSystems;
using FENTATRA.General.DesingPatterns;
using System.Collections.Generic;
using FENTATRA.House.Helpers;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Graphs.Stage;

namespace FENTATRA.House.Core.Powers
{
    /// <summary>
    /// Holds two live page slots (left and right) plus at most one addition page at a time, created
    /// for a drag and either dropped back or promoted into a slot once the turn settles.
    /// </summary>
    public class DiaryBook : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Chooses which idle clip a freshly instantiated page starts in; None leaves the prefab's
        /// animator untouched.
        /// </summary>
        private enum NewPageAnim
        {
            None,
            IdleLeft,
            IdleRight
        }

        /// <summary>
        /// Local z offset given to the slot being dragged, while the other slot is set back to
        /// zero, so the two slots never share the same depth during a turn.
        /// </summary>
        private const float Z_SLOT_OFFSET = 0.0007f;

        [Header("Diary")]
        public GameObject DiaryPagePrefab;
        public Transform DiaryPagesRoot;
        public Animator DiaryBookAnimator;

        [Header("DiaryOpening -  pre timing a name")]
        public AnimationClip DiaryOpening;

        [Header("DiaryClosing -  pre timing a name")]
        public AnimationClip DiaryClosing;

        [Header("OpeningListingAnimClip Anim -  pre timing a name")]
        public AnimationClip OpeningListingAnimClip;

        [Header("OpeningNotListing Anim -  pre timing a name")]
        public AnimationClip OpeningNotListing;

        [Header("Closing Anim -  pre timing a name")]
        public AnimationClip Closing;

        [Header("PageIdleRight Anim -  pre timing a name")]
        public AnimationClip PageIdleRight;

        [Header("PageIdleLeft Anim -  pre timing a name")]
        public AnimationClip PageIdleLeft;

        [Header("TurnPageLeftToRight Anim -  pre timing a name")]
        public AnimationClip TurnPageLeftToRight;

        [Header("TurnPageLeftToRightWithLetter Anim -  pre timing a name")]
        public AnimationClip TurnPageLeftToRightWithLetter;

        [Header("TurnPageRightToLeft Anim -  pre timing a name")]
        public AnimationClip TurnPageRightToLeft;

        [Header("TurnPageRightToLeftWithLetter Anim -  pre timing a name")]
        public AnimationClip TurnPageRightToLeftWithLetter;

        [Header("InitTurnGeneralRightToLeft Anim -  pre timing a name")]
        public AnimationClip InitTurnGeneralRightToLeft;

        /// <summary>
        /// Signal name sent to the current stage once the opening animation has run its full
        /// length.
        /// </summary>
        public string SignalAfterInitDone = "DiaryInitDone";

        [Header("InitPages")]
        public float InitPagesStartDelay = 0.5f;
        public float InitPagesStartDelayRightPage = 0.3f;
        public float InitPagesStartDelayLeftPage = 0.3f;
        /// <summary>
        /// Delay used by InitListingRoutine before the first turn; the second wait adds a fixed
        /// 0.05 seconds on top of it.
        /// </summary>
        public float InitPagesWaitBetweenPages = 0.05f;
        public int InitPagesCount = 10;

        /// <summary>
        /// The page shown on the left of the current spread; its back face is the visible side, so
        /// its back letter is what the player sees.
        /// </summary>
        private DiaryPage DiaryPageSlotLEFT;
        /// <summary>
        /// The page shown on the right of the current spread; its front face is the visible side.
        /// </summary>
        private DiaryPage DiaryPageSlotRIGHT;

        /// <summary>
        /// Extra page for the previous spread, present only while the left slot is being turned or
        /// falling; never set at the same time as AdditionPageRightSide.
        /// </summary>
        private DiaryPage AdditionPageLeftSide;
        /// <summary>
        /// Extra page for the next spread, present only while the right slot is being turned or
        /// falling.
        /// </summary>
        private DiaryPage AdditionPageRightSide;

        /// <summary>
        /// Grab point projected onto the guide-line plane; during a drag it is moved to the left or
        /// right anchor once the phase crosses 0.5.
        /// </summary>
        private Vector3 BeginDragPosition;
        /// <summary>
        /// True when the dragged page currently lies on the left half, which selects which of the
        /// two phase formulas the drag uses.
        /// </summary>
        private bool BeginDragOnLeft;

        /// <summary>
        /// Points on the left, right and middle guide segments at the height of the grab, used as
        /// anchors for the phase calculation.
        /// </summary>
        private Vector3 DragPositionLEFT;
        private Vector3 DragPositionRIGHT;
        private Vector3 DragPositionMID;

        /// <summary>
        /// True between a begin-drag that set up a turn and the matching end-drag; Update only
        /// advances the falling page while this is false.
        /// </summary>
        private bool HOLDINGPAGE;
        /// <summary>
        /// Phase from the previous drag event, kept only to compute PageInertiaSpeed.
        /// </summary>
        private float pageOldPhase;
        /// <summary>
        /// Turn progress of the moving page, 0 for its starting side and 1 for fully turned; also
        /// used as the normalized time of the turn clip.
        /// </summary>
        private float pagePhase;
        /// <summary>
        /// Phase the current drag formula is anchored to; it is reset to 0 or 1 when the page
        /// crosses the middle.
        /// </summary>
        private float beginPagePhase;

        /// <summary>
        /// Limit, in phase units per second, for the inertia measured from the pointer's speed.
        /// </summary>
        private float PageInertialMaxSpeed = 1;

        [Header("OVLADANIE PAGE SPADU")]
        private float PageInertiaSpeed;

        /// <summary>
        /// Phase units per second by which inertia decays toward zero; for example 0.6 with falloff
        /// 2 and a 0.02 s frame becomes 0.56.
        /// </summary>
        public float PageInertiaFalloffSpeed = 2f;
        /// <summary>
        /// Extra fall speed sampled at the current phase; with the default linear curve the push is
        /// 0 at phase 0 and grows to 1 at phase 1, so it is never negative.
        /// </summary>
        public AnimationCurve SpeedsWhenFalling = AnimationCurve.Linear(0, 0, 1, 1);
        public float SpeedsWhenFallingMultiplicator = 1;

        /// <summary>
        /// Input area moved under the pointer and activated while a page is dragged, after the page
        /// colliders are turned off.
        /// </summary>
        public InfiniteInputArea BookInputArea;

        [Header("Guiding Lines For Input")]
        public Transform LeftLineTop;
        public Transform LeftLineBot;

        public Transform MidLineTop;
        public Transform MidLineBot;

        public Transform RightLineTop;
        public Transform RightLineBot;

        /// <summary>
        /// Normal of the plane spanned by the bottom edge and the spine, computed once in Awake, so
        /// moving the guide lines afterwards does not change it.
        /// </summary>
        Vector3 VectorUpOnGuidingLines;

        [SerializeField] private StageControl DiaryZoomRightStageControl;
        [SerializeField] private StageControl DiaryZoomLeftStageControl;
        [SerializeField] private StageControl DiaryMainStageControl;

        /// <summary>
        /// Set when the closing coroutine starts and never cleared, so later calls to
        /// PrepareToDestroyDiary do nothing.
        /// </summary>
        private bool PreparingToDestroyDiary;

        [Header("Left Letter Open Position")]
        public GameObject letterViewObjectLeft;

        [Header("Left Letter Open Position")]
        public GameObject letterViewObjectRight;

        [SerializeField] private StageControl LetterViewStageControl;

        #region Private Fucniotn For Instantiate Diary Pages etc

        /// <summary>
        /// Spawns a page under DiaryPagesRoot and, when asked, starts its idle-left or idle-right
        /// clip from time 0 so it appears already lying on that side.
        /// </summary>
        private DiaryPage InstantiatePage( NewPageAnim anim = NewPageAnim.None)
        {
            var pageObj = Instantiate(DiaryPagePrefab, DiaryPagesRoot);
            DiaryPage retVal = pageObj.GetComponent<DiaryPage>();

            switch (anim)
            {
                case NewPageAnim.IdleLeft:
                    retVal.DiaryPageAnimator.Play(PageIdleLeft.name, 0, 0);
                    break;
                case NewPageAnim.IdleRight:
                    retVal.DiaryPageAnimator.Play(PageIdleRight.name, 0, 0);
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Unsubscribes the two stage handlers added in Start, only when the StageManager lookup
        /// yields an instance.
        /// </summary>
        private void OnDestroy()
        {
            if (StageManager.Instance(true) != null)
            {
                StageManager.Instance(false).EnteredStageAfterTransition -= DiaryBook_EnteredStageAfterTransition;
                StageManager.Instance(false).EnteredStage -= DiaryBook_EnteredStage;
            }
        }

        private void Start()
        {
            // Both handlers live for the whole life of the book; EnteredStage fires at the start
            // of a stage change and EnteredStageAfterTransition when it ends.
            StageManager.Instance(false).EnteredStageAfterTransition += DiaryBook_EnteredStageAfterTransition;
            StageManager.Instance(false).EnteredStage += DiaryBook_EnteredStage;
        }

        /// <summary>
        /// On any stage entry: returning to the main diary stage closes letters still open on the
        /// visible faces, while any other stage turns off the slot colliders so the book ignores
        /// clicks there.
        /// </summary>
        private void DiaryBook_EnteredStage(StageControl newStageControl, float tranDur)
        {
            if (StageManager.Instance(false).GetCurrentStageControl() == DiaryMainStageControl)
            {
                if (DiaryPageSlotRIGHT != null && DiaryPageSlotRIGHT.FrontLetterOpened)
                {
                    DiaryPageSlotRIGHT.CloseFrontLetter();
                }

                if (DiaryPageSlotLEFT != null && DiaryPageSlotLEFT.BackLetterOpened)
                {
                    DiaryPageSlotLEFT.CloseBackLetter();
                }
            }

            if (StageManager.Instance(false).GetCurrentStageControl() != DiaryMainStageControl)
            {
                Col_TurnOffBasicColl();
            }
        }

        private void DiaryBook_EnteredStageAfterTransition(StageControl newStageControl)
        {
            // Colliders come back only once the transition into the main diary stage is complete,
            // so pages cannot be grabbed mid-transition.
            if (StageManager.Instance(false).GetCurrentStageControl() == DiaryMainStageControl)
            {
                Col_TurnOnBasicColl();
            }
        }

        #endregion

        #endregion

        #region Init Diary Book After Init And Open Diary Book Anim After Init

        /// <summary>
        /// Hlavna metoda ktora spusti animaciu otvorenia knihy, ktora rozlozi a vysunie vsetky strany.
        /// </summary>
        public void InitDiaryBook()
        {
            // Entry point for opening the book; everything else happens in the DiaryOpeningAnim
            // coroutine.
            StartCoroutine(DiaryOpeningAnim());
        }
        
        /// <summary>
        /// Corutina ktora zamkne vstup, pusti animaciu otvorenia knihy a vysunutie stran.
        /// Vo finale odomkne vstup a pusti signal vnutornemu grafu ze je hotovo.
        /// </summary>
        /// <returns></returns>
        IEnumerator DiaryOpeningAnim()
        {
            // Input stays locked for exactly DiaryOpening.length seconds, while InitListingRoutine
            // runs alongside and builds the pages.
            LogicControllerManager.Instance(false).LockEverything();

            DiaryBookAnimator.Play(DiaryOpening.name, 0, 0);

            StartCoroutine(InitListingRoutine());

            yield return new WaitForSeconds(DiaryOpening.length);

            LogicControllerManager.Instance(false).UnlockEverything();

            // The completion signal is sent after unlocking, so whatever reacts to it already has
            // input back.
            StageManager.Instance(false).SendSignalToCurrentStage(SignalAfterInitDone);
        }

        /// <summary>
        /// Corutina reprezentujuca vytiahnutie stran z knihy.
        /// Pomocna strana predchadzajucej dvojstrany sa vytvori, prehra animaciu otocenia a po nej sa znici.
        /// Nasledne sa otoci lava strana aktualnej dvojstrany.
        /// </summary>
        /// <returns></returns>
        IEnumerator InitListingRoutine()
        {
            // A throw-away page for the previous spread, made directly rather than through
            // InstantiatePage because it is destroyed as soon as its one turn ends.
            var pageObj = Instantiate(DiaryPagePrefab, DiaryPagesRoot);
            DiaryPage localPage = pageObj.GetComponent<DiaryPage>();

            // The slots must exist and have their events registered before any drag can reach
            // them.
            DiaryPageSlotLEFT = InstantiatePage();
            DiaryPageSlotRIGHT = InstantiatePage();
            RegisterEventsForDiaryPage(DiaryPageSlotLEFT);
            RegisterEventsForDiaryPage(DiaryPageSlotRIGHT);

            DiaryPageDescriptor frontLocalPage, backLocalPage, frontPageLeftSide, backPageLeftSide;
            
            // Fills the local page from spread CurrentDvojstrana - 1; only the first two
            // descriptors of that call are used.
            DiaryManager.Instance(false).GetDescriptorsForDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana - 1, out frontLocalPage, out backLocalPage, out frontPageLeftSide, out backPageLeftSide);

            localPage.AssignBack(backLocalPage);
            localPage.AssignFront(frontLocalPage);

            // The same call for the current spread: the first two descriptors go to the left slot
            // and the third and fourth to the right slot.
            DiaryManager.Instance(false).GetDescriptorsForDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana, out frontLocalPage, out backLocalPage, out frontPageLeftSide, out backPageLeftSide);

            DiaryPageSlotLEFT.AssignFront(frontLocalPage);
            DiaryPageSlotLEFT.AssignBack(backLocalPage);
            DiaryPageSlotRIGHT.AssignFront(frontPageLeftSide);
            DiaryPageSlotRIGHT.AssignBack(backPageLeftSide);

            // All three pages start stacked on the right so the opening looks like pages being
            // pulled out of a closed book.
            localPage.DiaryPageAnimator.Play(PageIdleRight.name, 0, 0);
            DiaryPageSlotRIGHT.DiaryPageAnimator.Play(PageIdleRight.name, 0, 0);
            DiaryPageSlotLEFT.DiaryPageAnimator.Play(PageIdleRight.name, 0, 0);

            yield return new WaitForSeconds(InitPagesWaitBetweenPages);

            // The previous-spread page turns first and is destroyed exactly when its turn clip
            // ends.
            localPage.DiaryPageAnimator.Play(InitTurnGeneralRightToLeft.name, 0, 0);
            Destroy(localPage.gameObject, InitTurnGeneralRightToLeft.length);

            yield return new WaitForSeconds(InitPagesWaitBetweenPages + 0.05f);

            // The left slot turns second, after the wait plus 0.05 seconds, ending as the visible
            // left page of the current spread.
            DiaryPageSlotLEFT.DiaryPageAnimator.Play(InitTurnGeneralRightToLeft.name, 0, 0);
        }


        #endregion
        #region Close Diary Book Area

        /// <summary>
        /// odigra closing animaciu knihy a zahrati closing animaciu pre pravu stranu
        /// </summary>
        public void PrepareToDestroyDiary()
        {
            // Guard so repeated close requests start the coroutine only once.
            if (PreparingToDestroyDiary == false)
                StartCoroutine(DiaryPrepareToDestr());
        }


        IEnumerator DiaryPrepareToDestr()
        {
            PreparingToDestroyDiary = true;


            // If a letter is open, a back signal goes to the current stage first; the loop below
            // then waits until no visible letter reports itself open.
            if (IsAnyLetterOpened())
            {

                StageManager.Instance(false).SendBackSignalToCurrentStage();

            }
            
            // Releases any held page as if the pointer had been lifted; both arguments are ignored
            // by the handler, so nulls are accepted.
            Page_EndDiaryPageDrag(null, null);

            // Waits for Update to let a released page fall; the loop ends once pagePhase is
            // exactly 0 or 1, which Update guarantees by clamping.
            while (pagePhase < 1 && pagePhase > 0 )
            {
                yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            }

            while (IsAnyLetterOpened())
            {
                yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            }

            AudioManager.Instance(false).PlayAudioSound(DiaryManager.DiaryCloseAudioItem);

            DiaryBookAnimator.Play(DiaryClosing.name, 0, 0);

            // Only the right slot gets its own closing clip alongside the book's closing clip.
            DiaryPageSlotRIGHT.DiaryPageAnimator.Play(Closing.name, 0, 0);
            

            LogicControllerManager.Instance(false).LockEverything();
            // Input is locked and the diary is destroyed after three quarters of the closing clip,
            // not its full length.
            yield return new WaitForSeconds(DiaryClosing.length *0.75f);

            CameraManager.Instance(false).HousePostEffect.enabled = true;
            LogicControllerManager.Instance(false).UnlockEverything();

            DiaryManager.Instance(false).DestroyDiary();
        }
        #endregion

        #region Colliders Handling For Diary
        /// <summary>
        /// At drag start the page colliders are turned off and a large input area is placed under
        /// the pointer, so the drag keeps receiving events even when the pointer leaves the page.
        /// Nothing happens unless an addition page exists.
        /// </summary>
        private void Col_EvalueteOnBeginDrag(Vector3 mousePositionWhenHoldingPage)
        {
            if (AdditionPageLeftSide != null)
            {
                AdditionPageLeftSide.DeActivatePageCollider();
                DiaryPageSlotLEFT.DeActivatePageCollider();
                DiaryPageSlotRIGHT.DeActivatePageCollider();



                BookInputArea.gameObject.layer = LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER);
                BookInputArea.movePositionOnPoint(mousePositionWhenHoldingPage);
                BookInputArea.ActivateInputArea();

            }
            else if (AdditionPageRightSide != null)
            {
                AdditionPageRightSide.DeActivatePageCollider();
                DiaryPageSlotLEFT.DeActivatePageCollider();
                DiaryPageSlotRIGHT.DeActivatePageCollider();


                BookInputArea.gameObject.layer = LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER);
                BookInputArea.movePositionOnPoint(mousePositionWhenHoldingPage);
                BookInputArea.ActivateInputArea();
            }
        }

        /// <summary>
        /// Reverses Col_EvalueteOnBeginDrag once the pointer is released; again nothing happens
        /// without an addition page.
        /// </summary>
        private void Col_StopDragging()
        {
            if (AdditionPageLeftSide != null)
            {
                AdditionPageLeftSide.ActivatePageCollider();

                DiaryPageSlotLEFT.ActivatePageCollider();
                DiaryPageSlotRIGHT.ActivatePageCollider();

                BookInputArea.DeactivateInputArea();

            }
            else if (AdditionPageRightSide != null)
            {
                AdditionPageRightSide.ActivatePageCollider();
                DiaryPageSlotLEFT.ActivatePageCollider();
                DiaryPageSlotRIGHT.ActivatePageCollider();

                BookInputArea.DeactivateInputArea();

            }
        }


        /// <summary>
        /// Restores normal clicking on the two slots, used when the main diary stage has finished
        /// its transition.
        /// </summary>
        private void Col_TurnOnBasicColl()
        {
            DiaryPageSlotLEFT.ActivatePageCollider();
            DiaryPageSlotRIGHT.ActivatePageCollider();
            BookInputArea.DeactivateInputArea();
        }

        /// <summary>
        /// Disables clicking on both slots and the drag area, used when any other stage is entered.
        /// </summary>
        private void Col_TurnOffBasicColl()
        {
            DiaryPageSlotLEFT.DeActivatePageCollider();
            DiaryPageSlotRIGHT.DeActivatePageCollider();

            BookInputArea.DeactivateInputArea();
        }

        /// <summary>
        /// Every page that becomes a slot needs these handlers; Update calls this again for an
        /// addition page when it is promoted.
        /// </summary>
        private void RegisterEventsForDiaryPage(DiaryPage page)
        {
            page.BeginDiaryPageDrag += Page_BeginDiaryPageDrag;
            page.EndDiaryPageDrag += Page_EndDiaryPageDrag;
            page.DiaryPageDrag += Page_DiaryPageDrag;
            page.DiaryPageDoubleClick += Page_DiaryPageDoubleClick; 
        }
        #endregion

        #region DiaryBookDragCode

        private Vector3 DEBUGPROJEKCIAIMPUTU;
        private Vector3 DEBUGWORLDRAYCASTPOINT;

        /// <summary>
        /// Editor-only markers for the grab point (default colour), the projected pointer (red) and
        /// the raw raycast hit (blue).
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.DrawSphere(BeginDragPosition, 0.01f);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(DEBUGPROJEKCIAIMPUTU, 0.01f);

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(DEBUGWORLDRAYCASTPOINT, 0.01f);
        }

        void Awake()
        {         
            // Cross product of the bottom edge direction and the spine direction gives the book's
            // up direction, used as the projection plane normal.
            VectorUpOnGuidingLines = Vector3.Cross((RightLineBot.position - MidLineBot.position).normalized, (MidLineTop.position - MidLineBot.position).normalized);
        }
        
        /// <summary>
        /// Projects the hit point onto the book plane through MidLineBot, then finds the matching
        /// point on each of the three guide segments. A later drag position is measured against
        /// these anchors.
        /// </summary>
        void InitDragPositions(Vector3 raycastWorldPosition)
        {
            BeginDragPosition = MathematicFunctions.ProjectPointOnPlane(VectorUpOnGuidingLines, MidLineBot.position, raycastWorldPosition);

            DragPositionLEFT = MathematicFunctions.ProjectPointOnLineSegment(LeftLineBot.position, LeftLineTop.position, BeginDragPosition);
            DragPositionRIGHT = MathematicFunctions.ProjectPointOnLineSegment(RightLineBot.position, RightLineTop.position, BeginDragPosition);
            DragPositionMID = MathematicFunctions.ProjectPointOnLineSegment(MidLineBot.position, MidLineTop.position, BeginDragPosition);
        }


        /// <summary>
        /// Only the two visible faces count: the right slot's front letter and the left slot's back
        /// letter.
        /// </summary>
        private bool IsAnyLetterOpened()
        {
            bool lastLetter1 = false, lastLetter2 = false;

            if (DiaryPageSlotRIGHT != null && DiaryPageSlotRIGHT.FrontLetterOpened)
            {
                lastLetter1 = true;
            }

            if (DiaryPageSlotLEFT != null && DiaryPageSlotLEFT.BackLetterOpened)
            {
                lastLetter2 = true;
            }

            return lastLetter1 || lastLetter2;
        }

        /// <summary>
        /// Starts or resumes a turn. A fresh turn needs no addition page and a valid neighbouring
        /// spread; grabbing a page that is still falling continues from its current phase. A page
        /// cannot be grabbed while a letter is open, and the opposite side cannot be grabbed while
        /// one side is turning.
        /// </summary>
        private void Page_BeginDiaryPageDrag(DiaryPage page, PointerEventData data)
        {
            if (IsAnyLetterOpened() == false)
            {
                if (page == DiaryPageSlotLEFT)
                {

                    if (AdditionPageRightSide == null && AdditionPageLeftSide == null && 
                        DiaryManager.Instance(false).IsValidDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana - 1) == true)
                    {
                        // The addition page holds the previous spread and lies on the left under
                        // the left slot, so it is revealed as the left slot turns right.
                        AdditionPageLeftSide = InstantiatePage(NewPageAnim.IdleLeft);

                        DiaryPageDescriptor page1desc, page2desc, page3desc, page4desc;
                        DiaryManager.Instance(false).GetDescriptorsForDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana - 1, out page1desc, out page2desc, out page3desc, out page4desc);

                        AdditionPageLeftSide.AssignBack(page2desc);
                        AdditionPageLeftSide.AssignFront(page1desc);

                        // Higher render queues draw later, so the turning left slot (front 3005,
                        // back 3004) draws over the right slot and the addition page, which both
                        // sit at 3003.
                        DiaryPageSlotLEFT.SetRenderQueueFront(3005);
                        DiaryPageSlotLEFT.SetRenderQueueBack(3004);

                        DiaryPageSlotRIGHT.SetRenderQueueFront(3003);
                        DiaryPageSlotRIGHT.SetRenderQueueBack(3003);

                        AdditionPageLeftSide.SetRenderQueueFront(3003);
                        AdditionPageLeftSide.SetRenderQueueBack(3003);
                        InitDragPositions(data.pointerCurrentRaycast.worldPosition);
                        BeginDragOnLeft = true;

                        // A fresh turn always starts at phase 0, with the page still lying on its
                        // own side.
                        pageOldPhase = 0;
                        pagePhase = 0;
                        beginPagePhase = 0;

                        HOLDINGPAGE = true;

                        // The addition page was just created above, so the collider switch always
                        // takes effect here.
                        Col_EvalueteOnBeginDrag(data.pointerCurrentRaycast.worldPosition);

                    }
                    else if (AdditionPageRightSide == null && AdditionPageLeftSide != null &&
                            DiaryManager.Instance(false).IsValidDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana - 1) == true) { 

                        // Resuming a fall: the left addition page already exists, so only render
                        // order, anchors and phase base are reset.
                        DiaryPageSlotLEFT.SetRenderQueueFront(3005);
                        DiaryPageSlotLEFT.SetRenderQueueBack(3004);

                        DiaryPageSlotRIGHT.SetRenderQueueFront(3003);
                        DiaryPageSlotRIGHT.SetRenderQueueBack(3003);

                        AdditionPageLeftSide.SetRenderQueueFront(3003);
                        AdditionPageLeftSide.SetRenderQueueBack(3003);

                        InitDragPositions(data.pointerCurrentRaycast.worldPosition);
                        // A left page past the middle (phase 0.5 or more) is now on the right
                        // half, so the second formula is used.
                        BeginDragOnLeft = pagePhase < 0.5f;

                        // The current phase becomes the base of the formula, so grabbing a page at
                        // 0.7 does not make it jump.
                        pageOldPhase = pagePhase;
                        beginPagePhase = pagePhase;

                        HOLDINGPAGE = true;
                        Col_EvalueteOnBeginDrag(data.pointerCurrentRaycast.worldPosition);
                    }


                }
                else if (page == DiaryPageSlotRIGHT)
                {
                    if (AdditionPageRightSide == null && AdditionPageLeftSide == null &&
                         DiaryManager.Instance(false).IsValidDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana + 1) == true)
                    {

                        // The addition page holds the next spread and lies on the right under the
                        // right slot; it receives the third and fourth descriptors of that spread.
                        AdditionPageRightSide = InstantiatePage(NewPageAnim.IdleRight);
                        DiaryPageDescriptor page1desc, page2desc, page3desc, page4desc;
                        DiaryManager.Instance(false).GetDescriptorsForDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana + 1, out page1desc, out page2desc, out page3desc, out page4desc);

                        AdditionPageRightSide.AssignBack(page4desc);
                        AdditionPageRightSide.AssignFront(page3desc);

                        // Render order is mirrored from the left case: the turning right slot gets
                        // back 3005 and front 3004, the rest 3003.
                        DiaryPageSlotRIGHT.SetRenderQueueFront(3004);
                        DiaryPageSlotRIGHT.SetRenderQueueBack(3005);

                        DiaryPageSlotLEFT.SetRenderQueueFront(3003);
                        DiaryPageSlotLEFT.SetRenderQueueBack(3003);

                        AdditionPageRightSide.SetRenderQueueFront(3003);
                        AdditionPageRightSide.SetRenderQueueBack(3003);

                        InitDragPositions(data.pointerCurrentRaycast.worldPosition);
                        BeginDragOnLeft = false;

                        pageOldPhase = 0;
                        pagePhase = 0;
                        beginPagePhase = 0;

                        HOLDINGPAGE = true;

                        Col_EvalueteOnBeginDrag(data.pointerCurrentRaycast.worldPosition);

                    }
                    else if (AdditionPageRightSide != null && AdditionPageLeftSide == null &&
                         DiaryManager.Instance(false).IsValidDvojstranka(DiaryManager.Instance(false).CurrentDvojstrana + 1) == true)
                    {

                        DiaryPageSlotRIGHT.SetRenderQueueFront(3004);
                        DiaryPageSlotRIGHT.SetRenderQueueBack(3005);

                        DiaryPageSlotLEFT.SetRenderQueueFront(3003);
                        DiaryPageSlotLEFT.SetRenderQueueBack(3003);

                        AdditionPageRightSide.SetRenderQueueFront(3003);
                        AdditionPageRightSide.SetRenderQueueBack(3003);

                        InitDragPositions(data.pointerCurrentRaycast.worldPosition);
                        // For the right page, phase above 0.5 means it has crossed onto the left
                        // half.
                        BeginDragOnLeft = pagePhase > 0.5f;

                        pageOldPhase = pagePhase;
                        beginPagePhase = pagePhase;

                        HOLDINGPAGE = true;
                        Col_EvalueteOnBeginDrag(data.pointerCurrentRaycast.worldPosition);

                    }
                }
            }
        }

        /// <summary>
        /// Turns the pointer's position into pagePhase and scrubs the turn clip to it. Each formula
        /// mixes three segment measures weighted so the weights add up to 1, and the anchor is
        /// re-based when the page crosses the middle.
        /// </summary>
        private void Page_DiaryPageDrag(DiaryPage page, PointerEventData data)
        {
            var raycastdata = data.pointerCurrentRaycast;

            // A raycast with no hit leaves a zero world position, so such events are skipped
            // instead of snapping the page.
            if (raycastdata.worldPosition != GeneralMath.VECTOR3_ZERO)
            {
                // Acts only on the page that started the turn and only while its addition page
                // exists.
                if (HOLDINGPAGE && page == DiaryPageSlotLEFT && AdditionPageLeftSide != null)
                {
                    Vector3 projekcia = MathematicFunctions.ProjectPointOnPlane(VectorUpOnGuidingLines, MidLineBot.position, data.pointerCurrentRaycast.worldPosition);

                    DEBUGPROJEKCIAIMPUTU = projekcia;
                    DEBUGWORLDRAYCASTPOINT = data.pointerCurrentRaycast.worldPosition;


                    // The dragged slot is pushed by Z_SLOT_OFFSET and the other slot is set back
                    // to zero, each time the pointer moves.
                    DiaryPageSlotLEFT.transform.localPosition = new Vector3(0, 0, Z_SLOT_OFFSET);
                    if (DiaryPageSlotRIGHT != null) { DiaryPageSlotRIGHT.transform.localPosition = Vector3.zero; }

                    if (BeginDragOnLeft)
                    {
                        // Weights are beginPagePhase, 0.5 - beginPagePhase and 0.5, which sum to
                        // 1. With beginPagePhase 0, the left-to-grab term drops out, grab-to-spine
                        // adds up to 0.5 and spine-to-right adds the other 0.5.
                        float d1 = MathematicFunctions.PahseBetweenPoints(DragPositionLEFT, BeginDragPosition, projekcia);
                        d1 *= beginPagePhase;

                        float d2 = MathematicFunctions.PahseBetweenPoints(BeginDragPosition, DragPositionMID,projekcia);
                        d2 *= (0.5f - beginPagePhase);

                        float d3 = MathematicFunctions.PahseBetweenPoints(DragPositionMID, DragPositionRIGHT, projekcia);
                        d3 /= 2;


                        float new_pagePhase = d1 + d2 + d3;
                        pageOldPhase = pagePhase;
                        pagePhase = new_pagePhase;

                        // Speed is the phase change divided by the frame time, clamped to
                        // ±PageInertialMaxSpeed; for example, 0.03 in a 0.02 s frame is 1.5,
                        // clamped to 1.
                        PageInertiaSpeed = Mathf.Clamp(((pagePhase - pageOldPhase) / Time.deltaTime), -PageInertialMaxSpeed, +PageInertialMaxSpeed);

                        // The turn clip is held at normalized time pagePhase instead of playing
                        // on; pages with a letter use the with-letter variant.
                        DiaryPageSlotLEFT.DiaryPageAnimator.Play(!DiaryPageSlotLEFT.HasAnyLetter ? TurnPageLeftToRight.name : TurnPageLeftToRightWithLetter.name, 0, pagePhase);

                        // After crossing the middle, the anchor becomes the left edge with base 0,
                        // so the whole left-edge to spine to right-edge span maps onto phase 0 to
                        // 1.
                        if (pagePhase > 0.5f)
                        {
                            BeginDragPosition = DragPositionLEFT;
                            beginPagePhase = 0f;
                        }
                    }
                    else
                    {
                        // Mirror case for a left page that sits on the right half: weights 1 - b,
                        // b - 0.5 and 0.5 still sum to 1, and the result is subtracted from 1.
                        // With b 0.8 the weights are 0.2, 0.3 and 0.5.
                        float d1 = MathematicFunctions.PahseBetweenPoints(DragPositionRIGHT, BeginDragPosition, projekcia);
                        d1 *= (1 - beginPagePhase);

                        float d2 = MathematicFunctions.PahseBetweenPoints(BeginDragPosition, DragPositionMID, projekcia);
                        d2 *= (beginPagePhase - 0.5f);

                        float d3 = MathematicFunctions.PahseBetweenPoints(DragPositionMID, DragPositionLEFT, projekcia);
                        d3 /= 2;


                        float new_pagePhase = 1 - (d1 + d2 + d3);
                        pageOldPhase = pagePhase;
                        pagePhase = new_pagePhase;


                        PageInertiaSpeed = Mathf.Clamp(((pagePhase - pageOldPhase) / Time.deltaTime), -PageInertialMaxSpeed, +PageInertialMaxSpeed);

                        DiaryPageSlotLEFT.DiaryPageAnimator.Play(!DiaryPageSlotLEFT.HasAnyLetter ? TurnPageLeftToRight.name : TurnPageLeftToRightWithLetter.name, 0, pagePhase);

                        // Crossing back below 0.5 re-anchors at the right edge with base 1, so the
                        // formula again spans the whole book.
                        if (pagePhase < 0.5f)
                        {
                            BeginDragPosition = DragPositionRIGHT;
                            beginPagePhase = 1.0f;
                        }
                    }


                }
                else if (HOLDINGPAGE && page == DiaryPageSlotRIGHT && AdditionPageRightSide != null)
                {
                    // Right page: phase 0 lies on the right and 1 is turned onto the left, with
                    // the same projection and re-basing as the left page.
                    Vector3 projekcia = MathematicFunctions.ProjectPointOnPlane(VectorUpOnGuidingLines, MidLineBot.position, data.pointerCurrentRaycast.worldPosition);

                    DEBUGPROJEKCIAIMPUTU = projekcia;
                    DEBUGWORLDRAYCASTPOINT = data.pointerCurrentRaycast.worldPosition;

                    DiaryPageSlotRIGHT.transform.localPosition = new Vector3(0, 0, Z_SLOT_OFFSET);
                    if (DiaryPageSlotLEFT != null) { DiaryPageSlotLEFT.transform.localPosition = Vector3.zero; }

                    if (BeginDragOnLeft)
                    {
                        // Right page currently on the left half: weights 1 - b, b - 0.5 and 0.5
                        // sum to 1, and the phase is 1 minus the sum, so moving toward the right
                        // lowers it.
                        float d1 = MathematicFunctions.PahseBetweenPoints(DragPositionLEFT, BeginDragPosition, projekcia);
                        d1 *=  (1 - beginPagePhase);

                        float d2 = MathematicFunctions.PahseBetweenPoints(BeginDragPosition, DragPositionMID, projekcia);
                        d2 *= (beginPagePhase - 0.5f);

                        float d3 = MathematicFunctions.PahseBetweenPoints(DragPositionMID, DragPositionRIGHT, projekcia);
                        d3 /= 2;


                        float new_pagePhase = 1 - (d1 + d2 + d3);
                        pageOldPhase = pagePhase;
                        pagePhase = new_pagePhase;

                        PageInertiaSpeed = Mathf.Clamp(((pagePhase - pageOldPhase) / Time.deltaTime), -PageInertialMaxSpeed, +PageInertialMaxSpeed);

                        DiaryPageSlotRIGHT.DiaryPageAnimator.Play(!DiaryPageSlotRIGHT.HasAnyLetter ? TurnPageRightToLeft.name : TurnPageRightToLeftWithLetter.name, 0, pagePhase);

                        // Passing back under 0.5 re-anchors at the left edge with base 1, covering
                        // the whole left-to-right span.
                        if (pagePhase < 0.5f)
                        {
                            BeginDragPosition = DragPositionLEFT;
                            beginPagePhase = 1.0f;
                        }
                    }
                    else
                    {
                        // Right page still on its own side: weights b, 0.5 - b and 0.5, so with b
                        // 0 the grab-to-spine and spine-to-left segments each give half.
                        float d1 = MathematicFunctions.PahseBetweenPoints(DragPositionRIGHT, BeginDragPosition, projekcia);
                        d1 *= beginPagePhase;

                        float d2 = MathematicFunctions.PahseBetweenPoints(BeginDragPosition, DragPositionMID, projekcia);
                        d2 *= (0.5f - beginPagePhase);

                        float d3 = MathematicFunctions.PahseBetweenPoints(DragPositionMID, DragPositionLEFT, projekcia);
                        d3 /= 2;


                        float new_pagePhase = d1 + d2 + d3;
                        pageOldPhase = pagePhase;
                        pagePhase = new_pagePhase;

                        PageInertiaSpeed = Mathf.Clamp(((pagePhase - pageOldPhase) / Time.deltaTime), -PageInertialMaxSpeed, +PageInertialMaxSpeed);

                        DiaryPageSlotRIGHT.DiaryPageAnimator.Play(!DiaryPageSlotRIGHT.HasAnyLetter ? TurnPageRightToLeft.name : TurnPageRightToLeftWithLetter.name, 0, pagePhase);

                        // Past the middle the anchor becomes the right edge with base 0.
                        if (pagePhase > 0.5f)
                        {
                            BeginDragPosition = DragPositionRIGHT;
                            beginPagePhase = 0.0f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arguments are ignored, so the closing coroutine can call this with nulls; it only acts
        /// while a drag is active.
        /// </summary>
        private void Page_EndDiaryPageDrag(DiaryPage page, PointerEventData data)
        {
            if (HOLDINGPAGE)
            {
                HOLDINGPAGE = false;
                Col_StopDragging();
            }
        }


        #region Update Funkcie
        /// <summary>
        /// Settles a released turn. At phase 0 the addition page is removed and nothing changes. At
        /// 1 the slots shift one place and the spread index moves. Between the two, the phase moves
        /// by the decaying inertia plus the fall curve each frame.
        /// </summary>
        private void Update()
        {

            if (AdditionPageLeftSide != null)
            {
                if (!HOLDINGPAGE)
                {
                    // A page dropped back to its start: the previous-spread page is no longer
                    // needed.
                    if (pagePhase <= 0)
                    {
                        Destroy(AdditionPageLeftSide.gameObject);
                        AdditionPageLeftSide = null;
                    }
                    else if (pagePhase >= 1)
                    {
                        // The left slot has landed on the right: the old right page goes, the
                        // turned page becomes the right slot and the previous-spread page becomes
                        // the new left slot.
                        Destroy(DiaryPageSlotRIGHT.gameObject);
                        DiaryPageSlotRIGHT = DiaryPageSlotLEFT;

                        DiaryPageSlotLEFT = AdditionPageLeftSide;

                        //Init novej -- lavej strany
                        RegisterEventsForDiaryPage(DiaryPageSlotLEFT);
                        // The spread index moves only here, once the turn is complete, so an
                        // abandoned turn never changes it.
                        DiaryManager.Instance(false).MoveCurrentDvojstranaIndexLeft();

                        AdditionPageLeftSide = null;

                    }
                    else
                    {
                        // Inertia is applied before it decays. For example, speed 0.6, falloff 2
                        // and a 0.02 s frame add 0.012 and leave 0.56.
                        float addPhase = PageInertiaSpeed * Time.deltaTime;

                        if (PageInertiaSpeed > 0)
                        {
                            PageInertiaSpeed = Mathf.Max(0, PageInertiaSpeed - PageInertiaFalloffSpeed * Time.deltaTime);
                        }
                        else if (PageInertiaSpeed < 0)
                        {
                            PageInertiaSpeed = Mathf.Min(0, PageInertiaSpeed + PageInertiaFalloffSpeed * Time.deltaTime);
                        }

                        // The curve push is added on top of inertia. With the default linear curve
                        // and multiplier 1, phase 0.5 in a 0.02 s frame adds 0.01, and Clamp01
                        // makes sure 0 or 1 is reached exactly.
                        float overBounseNormalMul = SpeedsWhenFalling.Evaluate(pagePhase) * SpeedsWhenFallingMultiplicator * Time.deltaTime;
                        pagePhase = Mathf.Clamp01(pagePhase + overBounseNormalMul + addPhase);

                        DiaryPageSlotLEFT.DiaryPageAnimator.Play(!DiaryPageSlotLEFT.HasAnyLetter ? TurnPageLeftToRight.name : TurnPageLeftToRightWithLetter.name, 0, pagePhase);
                    }
                }
            }
            else if (AdditionPageRightSide != null)
            {
                if (!HOLDINGPAGE)
                {
                    if (pagePhase <= 0)
                    {
                        // Right turn abandoned: the next-spread page is removed and the slots are
                        // unchanged.
                        Destroy(AdditionPageRightSide.gameObject);
                        AdditionPageRightSide = null;
                    }
                    else if (pagePhase >= 1)
                    {
                        // The right slot has landed on the left: the old left page goes, the
                        // turned page becomes the left slot and the next-spread page becomes the
                        // right slot.
                        Destroy(DiaryPageSlotLEFT.gameObject);

                        DiaryPageSlotLEFT = DiaryPageSlotRIGHT;

                        DiaryPageSlotRIGHT = AdditionPageRightSide;

                        //Init novej -- pravej strany
                        RegisterEventsForDiaryPage(DiaryPageSlotRIGHT);
                        // Spread index moves right only after the turn completes.
                        DiaryManager.Instance(false).MoveCurrentDvojstranaIndexRight();

                        AdditionPageRightSide = null;



                    }
                    else
                    {

                        // Same inertia and fall rule as the left side, driving the right slot's
                        // right-to-left clip.
                        float addPhase = PageInertiaSpeed * Time.deltaTime;

                        if (PageInertiaSpeed > 0)
                        {
                            PageInertiaSpeed = Mathf.Max(0, PageInertiaSpeed - PageInertiaFalloffSpeed * Time.deltaTime);
                        }
                        else if (PageInertiaSpeed < 0)
                        {
                            PageInertiaSpeed = Mathf.Min(0, PageInertiaSpeed + PageInertiaFalloffSpeed * Time.deltaTime);
                        }

                        float overBounseNormalMul = SpeedsWhenFalling.Evaluate(pagePhase) * SpeedsWhenFallingMultiplicator * Time.deltaTime;
                        pagePhase = Mathf.Clamp01(pagePhase + overBounseNormalMul + addPhase);

                        DiaryPageSlotRIGHT.DiaryPageAnimator.Play(!DiaryPageSlotRIGHT.HasAnyLetter ? TurnPageRightToLeft.name : TurnPageRightToLeftWithLetter.name, 0, pagePhase);
                    }
                }
            }



        }

        #endregion
        #endregion

        #region StageLetterTransformationArea
        /// <summary>
        ///  Pre Pouzitie Listovej Epizody musi byt nastavena EPIZODA STAGE CANVAS -- protipolozka LETTER CANVAS -- kedy z knihy pri dvojkliku sa zmenia STAGEY a otvori sa otvorenie listu v LetterCanvase
        ///  A kedz sa zatvori tak naopak napravo doloava
        /// </summary>
        private void Page_DiaryPageDoubleClick(DiaryPage page, PointerEventData data)
        {
            // Double-clicks are ignored while a letter is open, while a page is held, or while an
            // addition page exists. Otherwise the click opens a letter on the visible face or
            // zooms to that side.
            if (IsAnyLetterOpened() == false)
            {
                if (page == DiaryPageSlotLEFT && AdditionPageLeftSide == null && AdditionPageRightSide == null && !HOLDINGPAGE)
                {
                    if (DiaryPageSlotLEFT.HasBackLetter)
                    {
                        // The stage is switched to the letter view before the letter is opened.
                        StageManager.Instance(false).SetNewStage(LetterViewStageControl, false, false, false);

                        if (DiaryPageSlotLEFT.HasBackTwoLetters)
                        {
                            // Unity screen coordinates start at the bottom, so a click above half
                            // the screen height opens the second letter and a lower click opens
                            // the first.
                            Vector2 mouseposition = data.position;
                            if (mouseposition.y > (Screen.height / 2f))
                            {
                                DiaryPageSlotLEFT.OpenBackLetter2(letterViewObjectLeft);
                            }
                            else
                            {
                                DiaryPageSlotLEFT.OpenBackLetter1(letterViewObjectLeft);
                            }

                        }
                        else if (DiaryPageSlotLEFT.HasBackOneLetter)
                        {
                            // With a single letter the click position does not matter; whichever
                            // of the two letter places is active is opened.
                            if (DiaryPageSlotLEFT.HasBackLetter1Active)
                            {
                                DiaryPageSlotLEFT.OpenBackLetter1(letterViewObjectLeft);
                            }
                            else if (DiaryPageSlotLEFT.HasBackLetter2Active)
                            {
                                DiaryPageSlotLEFT.OpenBackLetter2(letterViewObjectLeft);
                            }

                        }
                    }
                    else
                    {
                        // A face without a letter zooms into the left page instead.
                        StageManager.Instance(false).SetNewStage(DiaryZoomLeftStageControl, false, false, false);
                    }


                }
                else if (page == DiaryPageSlotRIGHT && AdditionPageLeftSide == null && AdditionPageRightSide == null && !HOLDINGPAGE)
                {
                    // Right page mirrors the left, but uses the front face and the right letter
                    // view object.
                    if (DiaryPageSlotRIGHT.HasFrontLetter)
                    {
                        StageManager.Instance(false).SetNewStage(LetterViewStageControl, false, false, false);

                        if (DiaryPageSlotRIGHT.HasFrontTwoLetters)
                        {
                            if (data.position.y > (Screen.height / 2f))
                            {

                                DiaryPageSlotRIGHT.OpenFrontLetter2(letterViewObjectRight);
                            }
                            else
                            {
                                DiaryPageSlotRIGHT.OpenFrontLetter1(letterViewObjectRight);
                            }

                        }
                        else if (DiaryPageSlotRIGHT.HasFrontOneLetter)
                        {
                            if (DiaryPageSlotRIGHT.HasFrontLetter1Active)
                            {

                                DiaryPageSlotRIGHT.OpenFrontLetter1(letterViewObjectRight);

                            }
                            else if (DiaryPageSlotRIGHT.HasFrontLetter2Active)
                            {
                                DiaryPageSlotRIGHT.OpenFrontLetter2(letterViewObjectRight);
                            }

                        }
                    }
                    else
                    {
                        // No letter on the right front face: zooms into the right page.
                        StageManager.Instance(false).SetNewStage(DiaryZoomRightStageControl, false, false, false);

                    }


                }
            }


        }
        #endregion
    }
}
