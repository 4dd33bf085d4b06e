/*
 * Manages an in-game diary. It keeps an ordered list of page descriptors filled by
 * AddDiaryPageContent and tracks which two-page spread is current. It spawns the diary prefab as
 * its own stage and removes it again. Opening the diary remembers the current stage, switches to
 * the diary stage, pauses ambient audio and disables the house post effect; closing restores them
 * in roughly reverse order. Diary state is kept in persistence blocks, picking the temporary or
 * the main block by whether this chapter's profile flag is set, and is saved whenever a checkpoint
 * progress node changes in the watched value graph.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.General.InputControl;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Profile;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Powers;
using FENTATRA.House.Core.Persistence;
using FENTATRA.House.Helpers;

namespace FENTATRA.House.Core.Managers
{
    /// <summary>
	/// Manazer na diare na vytvaranie denniku diary
	/// </summary>
    public class DiaryManager : MonoSingleton<DiaryManager>
    {
        #region Public Events
        /// <summary>
        /// Unlike the three events below, this is a plain delegate field, so code outside the class
        /// can also assign or invoke it directly; NewDiaryEntry raises it after moving to the new
        /// content.
        /// </summary>
        public System.Action NewDiaryEntryEvent;
        public event System.Action DiaryStartShow;
        public event System.Action DiaryStopShow;
        public event System.Action DiaryCanUseStateChanged;
        #endregion
        /// <summary>
        /// Signal name passed to LoadingGameManager on every NewDiaryEntry call, whatever the
        /// arguments are.
        /// </summary>
        private static readonly string NEW_DIARY_ENTRY_EVENT = "NEW_DIARY_ENTRY";
        public static readonly string NewDiaryEntryAudioItem = "diary_entry_S";
        public static readonly string DiaryOpenAudioItem = "diary_open_S";
        public static readonly string DiaryCloseAudioItem = "diary_close_S";

        /// <summary>
        /// Cubemap that Init assigns as the custom baked texture of the diary reflection probe.
        /// </summary>
        [SerializeField]
        private UnityEngine.Cubemap CubemapInDiary;

        /// <summary>
        /// True exactly while a diary instance exists, that is, between a successful
        /// InstantiateDiary and DestroyDiary.
        /// </summary>
        public bool DiaryShowing
        {
            get { return DiaryInstance != null; }
        }
        /// <summary>
        /// Changed only through ChangeCanUseDiary; reverseDiaryAction does nothing while this is
        /// false.
        /// </summary>
        public bool CanUseDiary
        {
            get { return canUseDiary; }
        }

        public PossibleDiaryPageTextures diaryPage;
        public PossibleDiaryPageTextures diaryPageWithTornPage;
        public PossibleDiaryPageTextures diaryPageOneLetter;
        public PossibleDiaryPageTextures diaryPageTwoLetters;
        /// <summary>
        /// Groups the albedo, data and normal textures of one page look; each of the four fields
        /// above holds one such set.
        /// </summary>
        [System.Serializable]
        public class PossibleDiaryPageTextures
        {
            public Texture albedo;
            public Texture data;
            public Texture normal;
        }

        #region Presistence
        /// <summary>
        /// Pairs a persistence block with the prefix whose integer value, turned into a string, is
        /// the key used to load and save it: a prefix whose enum value is 3 gives the key "3".
        /// </summary>
        [System.Serializable]
        public class DiaryPersistenceBlock
        {
            public PersistenceBlock persistanceBlock;
            public PersistenceManager.ChapterPrefix persistanceBlockPrefix;
        }

        /// <summary>
        /// Loaded and saved only while ChapterFlag is not set on the current profile.
        /// </summary>
        [Header("Main diary block - once chapter finished this will not change")]
        public DiaryPersistenceBlock DiaryBlockMain;
        /// <summary>
        /// Loaded, saved and reset in place of DiaryBlockMain once ChapterFlag is set.
        /// </summary>
        [Header("Used after chapter was once finished")]
        public DiaryPersistenceBlock DiaryBlockTmp;

        /// <summary>
        /// Each entry is loaded in list order by DiaryLoad; DiarySave never writes these.
        /// </summary>
        [Header("Diary Blocks from previous chapters")]
        public List<DiaryPersistenceBlock> PreviousChaptersDiaryBlocks = new List<DiaryPersistenceBlock>();

        /// <summary>
        /// Subscribed in Start and unsubscribed in OnDestroy, so it must be assigned before Start
        /// runs; a change to a checkpoint progress node triggers DiarySave.
        /// </summary>
        [Space]
        [Header("Na tento sa budem hookovat a aks a zmeni tak sa bude savovat")]
        [SerializeField]
        private ValueGraph diaryMainValueGraph;

        /// <summary>
        /// Profile flag that ChapterFinished tests to choose between DiaryBlockTmp and
        /// DiaryBlockMain.
        /// </summary>
        [Space]
        [Header("Flag ktory mi identifikuje o ktoru chapter sa jedna !")]
        [SerializeField]
        private ProfileContainer.ProfileDataFlagsEnum ChapterFlag;
        #endregion

        #region DiarySignal
        /// <summary>
        /// Optional objects whose IReceiveSignalHandler component is resolved in Init; a missing
        /// object or component leaves the handler null and the matching signal is skipped.
        /// </summary>
        [Header("diary_show")]
        public GameObject receiveSignalHandler_diaryShow;
        private IReceiveSignalHandler iReceiveSignalHandler_diaryShow = null;
        private const string signal_diaryShow = "diary_show";

        [Header("diary_hide")]
        public GameObject receiveSignalHandler_diaryHide;
        private IReceiveSignalHandler iReceiveSignalHandler_diaryHide = null;
        private const string signal_diaryHide = "diary_hide";

        [Header("diary_pageturn")]
        public GameObject receiveSignalHandler_pageTurn;
        private IReceiveSignalHandler iReceiveSignalHandler_pageTurn = null;
        private const string signal_pageTurn = "diary_pageturn";
        #endregion

        #region init_methods
        private bool canUseDiary = false;
        private GameObject DiaryPrefab;
        private GameObject DiaryInstance;
        /// <summary>
        /// The spawned diary adds this to the show position in world space, while the reflection
        /// probe uses it as a local offset under the same parent.
        /// </summary>
        [SerializeField]
        private Vector3 positionShowDiaryOffset = new Vector3(0f, -2f, 0f);
        private DiaryBook DiaryBookReference;
        /// <summary>
        /// Ordered page list; two consecutive entries make up one spread, and the GetPageGroup
        /// values along it decide which spread is chosen as current.
        /// </summary>
        private List<DiaryPageDescriptor> DiaryPages = new List<DiaryPageDescriptor>();
        private Transform positionShowDiary;
        /// <summary>
        /// Stage that was active when the diary opened; DestroyDiary returns to it and only tears
        /// the diary down while it is set.
        /// </summary>
        private StageControl previousMainGameStageControl;
        private StageControl AkIdemZItemuDoDiaryUlozimSiitemStageControl;
        public override void Init()
        {
            base.Init();
            // Runs only in play mode. InventoryManager must already be available, because its
            // inventory show position is reused as the diary anchor.
            if (Application.isPlaying)
            {
                positionShowDiary = InventoryManager.Instance () .positionShowInventory;

                // Loaded once here and instantiated again on every open.
                DiaryPrefab = Resources.Load<GameObject>(GeneralPaths.DiaryPrefabInResources);

                if (receiveSignalHandler_diaryShow != null)
                {
                    iReceiveSignalHandler_diaryShow = receiveSignalHandler_diaryShow.GetComponent<IReceiveSignalHandler>();
                }

                if (receiveSignalHandler_diaryHide != null)
                {
                    iReceiveSignalHandler_diaryHide = receiveSignalHandler_diaryHide.GetComponent<IReceiveSignalHandler>();
                }

                if (receiveSignalHandler_pageTurn != null)
                {
                    iReceiveSignalHandler_pageTurn = receiveSignalHandler_pageTurn.GetComponent<IReceiveSignalHandler>();
                }

                // Non-HDR, box-projected probe of unit size using the diary cubemap, parented to
                // the show position so it sits where the diary appears.
                GameObject reflectionComponentGameObj = new GameObject("DiaryReflProbe", typeof(ReflectionProbe));
                ReflectionProbe reflect_prob = reflectionComponentGameObj.GetComponent<ReflectionProbe>();
                reflect_prob.hdr = false;
                reflect_prob.mode = UnityEngine.Rendering.ReflectionProbeMode.Custom;
                reflect_prob.boxProjection = true;
                reflect_prob.customBakedTexture = CubemapInDiary;
                reflect_prob.size = GeneralMath.VECTOR3_ONE;
                reflectionComponentGameObj.transform.SetParent(positionShowDiary);
                reflectionComponentGameObj.transform.localPosition = GeneralMath.VECTOR3_ZERO + positionShowDiaryOffset;
            }
        }
        #endregion

        #region start_methods
        public override void Start()
        {
            base.Start();
            //ValueNodeChanged
            diaryMainValueGraph.ValueNodeChanged += DiaryMainValueGraph_ValueNodeChanged;
            // Picks the spread of the last content group; with no pages at all the index keeps its
            // default of 0.
            SetCurrentDvojtrankaOnLastContent();
        }
        #endregion
        #region stop_methods
        public override void OnDestroy()
        {
            base.OnDestroy();
            diaryMainValueGraph.ValueNodeChanged -= DiaryMainValueGraph_ValueNodeChanged;
        }
        #endregion
        #region external_interface_methods
        /// <summary>
		/// Sem sa budem volat + zavolam custum events v pripade noveho zaznamu v Diari pomocou action NewDiaryEntryEvent
		/// </summary>
        public void NewDiaryEntry(DiaryPageContentDescriptor dpcd, DiaryLetterContentDescriptor dlcd)
        {
            // Only two argument combinations act. Page content alone jumps to the spread
            // containing it, and no content at all jumps to the last content; both play the entry
            // sound and raise NewDiaryEntryEvent. A call with letter content only sends the
            // signal.
            LoadingGameManager.Instance().SendSignalToGLH(NEW_DIARY_ENTRY_EVENT);
            if (dpcd != null && dlcd == null)
            {
                AudioManager.Instance().PlayAudioSound(NewDiaryEntryAudioItem);
                SetCurrentDvojstrankaOnContent(dpcd, dlcd);
                if (NewDiaryEntryEvent != null) NewDiaryEntryEvent();
            }
            else if (dpcd == null && dlcd != null)
            {
            }
            else if (dpcd == null && dlcd == null)
            {
                AudioManager.Instance().PlayAudioSound(NewDiaryEntryAudioItem);
                SetCurrentDvojtrankaOnLastContent();
                if (NewDiaryEntryEvent != null) NewDiaryEntryEvent();
            }
            else if (dpcd != null && dlcd != null)
            {
            }
        }

        public void ChangeCanUseDiary(bool canUse)
        {
            // Both branches store the same value. The event fires only on an actual change, so
            // passing true twice in a row raises it once.
            bool lastValue = canUseDiary;
            if (canUse == true)
            {
                canUseDiary = canUse;
            }
            else
            {
                canUseDiary = canUse;
            }

            if (lastValue != canUse) // can use has changed
            {
                if (DiaryCanUseStateChanged != null) DiaryCanUseStateChanged();
            }
        }
        #endregion
        #region save_load_methods
        private bool ChapterFinished()
        {
            // True when the current profile has ChapterFlag set; every load, save and reset below
            // branches on it.
            return ProfileManager.Instance().CurrentProfile.IsSetProfileDataFlag(ChapterFlag);
        }

        public void DiaryLoad()
        {
            // Previous-chapter blocks are loaded first, then exactly one of the two
            // current-chapter blocks.
            foreach (DiaryPersistenceBlock dPB in PreviousChaptersDiaryBlocks)
            {
                dPB.persistanceBlock.LoadBlock(((int)dPB.persistanceBlockPrefix).ToString());
            }
            if (ChapterFinished())
            {
                DiaryBlockTmp.persistanceBlock.LoadBlock(((int)DiaryBlockTmp.persistanceBlockPrefix).ToString());
            }
            else
            {
                DiaryBlockMain.persistanceBlock.LoadBlock(((int)DiaryBlockMain.persistanceBlockPrefix).ToString());
            }
        }
        public void DiarySave()
        {
            if (ChapterFinished())
            {
                DiaryBlockTmp.persistanceBlock.SaveBlock(((int)DiaryBlockTmp.persistanceBlockPrefix).ToString());
            }
            else
            {
                DiaryBlockMain.persistanceBlock.SaveBlock(((int)DiaryBlockMain.persistanceBlockPrefix).ToString());
            }
        }
        #endregion

        #region value_graph_events
        private void DiaryMainValueGraph_ValueNodeChanged(ValueNode valNode)
        {
            // Ignored outside play mode; only progress nodes marked as checkpoints cause a save,
            // and other value changes are not persisted here.
            if (!Application.isPlaying) return;
            if (valNode is ProgressValueNode)
            {
                ProgressValueNode pVal = valNode as ProgressValueNode;
                if (pVal.IsCheckPoint)
                {
                    DiarySave();
                }
            }
        }
        #endregion
        #region diary_zavierky_methods
        /// <summary>
        /// Index of the current two-page spread; spread n starts at page 2n of DiaryPages.
        /// </summary>
        public int CurrentDvojstrana
        { get { return currentDvojstrana; } }
        private int currentDvojstrana;
        public bool IsValidDvojstranka(int indexDvojstranky)
        {
            // A spread is valid while its first page exists: with 5 pages, spreads 0, 1 and 2 pass
            // (pages 0, 2, 4), and spread 3 fails because 6 is not below 5.
            return indexDvojstranky >= 0 && indexDvojstranky * 2 < DiaryPages.Count;
        }
        /// <summary>
        /// Stops at spread 0 without signalling; the page-turn signal goes out only when the index
        /// actually changes.
        /// </summary>
        public void MoveCurrentDvojstranaIndexLeft()
        {
            if (IsValidDvojstranka(currentDvojstrana - 1))
            {
                currentDvojstrana--;
                SendSignalPageTurn();
            }
        }


        /// <summary>
        /// Stops at the last spread that still has a first page.
        /// </summary>
        public void MoveCurrentDvojstranaIndexRight()
        {
            if (IsValidDvojstranka(currentDvojstrana + 1))
            {
                currentDvojstrana++;
                SendSignalPageTurn();
            }
        }
        private void SetCurrentDvojtrankaOnLastContent()
        {
            // Records the index where each change of page group with content is met, so after the
            // loop it holds the first content page of the last such group. Example: groups
            // 0,0,1,1,1 with content on pages 0, 2 and 3 give index 2 and spread 1. With no
            // content the index stays -1, and -1 / 2 truncates to 0, so spread 0 is chosen
            // whenever any page exists.
            int count = DiaryPages.Count;
            int currentPageGroup = -1;
            int currentPageGroup_lastContentIndex = -1;
            int i, pageGroup;
            for (i = 0; i < count; i++)
            {
                pageGroup = DiaryPages[i].GetPageGroup();
                if (currentPageGroup != pageGroup && DiaryPages[i].HasAnyContent())
                {
                    currentPageGroup = pageGroup;
                    currentPageGroup_lastContentIndex = i;
                }
            }
            int dvojstrana = (currentPageGroup_lastContentIndex / 2);
            if (IsValidDvojstranka(dvojstrana))
            {
                currentDvojstrana = dvojstrana;
            }
        }
        private void SetCurrentDvojstrankaOnContent(DiaryPageContentDescriptor dpcd, DiaryLetterContentDescriptor dlcd)
        {
            // Finds the first page that holds either descriptor and moves to the spread of the
            // first page of that page's group. Example: groups 0,0,1,1 with the match on page 3
            // give index 2 and spread 1. Nothing changes when no page matches.
            if (dpcd != null || dlcd != null)
            {
                int count = DiaryPages.Count;
                int currentPageGroup = -1;
                int currentPageGroup_contentIndex = -1;
                int i, pageGroup;
                bool found = false;
                for (i = 0; i < count; i++)
                {
                    pageGroup = DiaryPages[i].GetPageGroup();
                    if (currentPageGroup != pageGroup)
                    {
                        currentPageGroup = pageGroup;
                        currentPageGroup_contentIndex = i;
                    }
                    if (DiaryPages[i].HasContent(dpcd) || DiaryPages[i].HasContent(dlcd))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    int dvojstrana = (currentPageGroup_contentIndex / 2);
                    if (IsValidDvojstranka(dvojstrana))
                    {
                        currentDvojstrana = dvojstrana;
                    }
                }
            }
        }

        public void GetDescriptorsForDvojstranka(int dvojstrankaIndex, out DiaryPageDescriptor pageLeft_FrontDesc, out DiaryPageDescriptor pageLeft_BackDesc, out DiaryPageDescriptor pageRight_FrontDesc, out DiaryPageDescriptor pageRight_BackDesc)
        {
            // Each spread shows the left pair at pages 2n-1 and 2n and the right pair at 2n+1 and
            // 2n+2. For spread 0 that is -1, 0, 1, 2, so the left front is null; for spread 2 it
            // is 3, 4, 5, 6. Pages out of range come back as null.
            pageLeft_FrontDesc = GetPageDescriptor(dvojstrankaIndex * 2 - 1);
            pageLeft_BackDesc = GetPageDescriptor(dvojstrankaIndex * 2);
            pageRight_FrontDesc = GetPageDescriptor(dvojstrankaIndex * 2 + 1);
            pageRight_BackDesc = GetPageDescriptor(dvojstrankaIndex * 2 + 2);
        }
        private DiaryPageDescriptor GetPageDescriptor(int index)
        {
            DiaryPageDescriptor res = null;
            if (index >= 0 && index < DiaryPages.Count)
            {
                res = DiaryPages[index];
            }
            return res;
        }
        private int FindDiaryPageIndex(DiaryPageDescriptor page)
        {
            // Linear search comparing with ==; returns the first matching index, or -1 when none
            // matches.
            int res = -1;
            for (int i = 0; i < DiaryPages.Count; i++)
            {
                if (page == DiaryPages[i])
                {
                    res = i;
                    break;
                }
            }
            return res;
        }

        private DiaryPageDescriptor CreateAndAddNewDiaryPageDescriptor()
        {
            DiaryPageDescriptor diaryPageDescriptor = new DiaryPageDescriptor();
            DiaryPages.Add(diaryPageDescriptor);
            return diaryPageDescriptor;
        }
        public void AddDiaryPageContent(DiaryPageContentDescriptor pageContent)
        {
            // Null content is ignored. New content goes onto the last page; when that page's
            // AddPageContent returns false, a fresh page is appended and receives it instead.
            if (pageContent != null)
            {
                if (DiaryPages.Count <= 0)
                {
                    DiaryPageDescriptor diaryPageDescriptor = CreateAndAddNewDiaryPageDescriptor();
                    diaryPageDescriptor.AddPageContent(pageContent);
                }
                else
                {
                    DiaryPageDescriptor diaryPageDescriptor = DiaryPages[DiaryPages.Count - 1];
                    bool allOk = diaryPageDescriptor.AddPageContent(pageContent);
                    if (!allOk)
                    {
                        diaryPageDescriptor = CreateAndAddNewDiaryPageDescriptor();
                        diaryPageDescriptor.AddPageContent(pageContent);
                    }
                }
            }
        }
        public void AddDiaryPageContent(DiaryLetterContentDescriptor diaryLetterContent)
        {
            // Same append rule for letter content, which shares the same page list as page
            // content.
            if (diaryLetterContent != null)
            {
                if (DiaryPages.Count <= 0)
                {
                    DiaryPageDescriptor diaryPageDescriptor = CreateAndAddNewDiaryPageDescriptor();
                    diaryPageDescriptor.AddPageContent(diaryLetterContent);
                }
                else
                {
                    DiaryPageDescriptor diaryPageDescriptor = DiaryPages[DiaryPages.Count - 1];
                    bool allOk = diaryPageDescriptor.AddPageContent(diaryLetterContent);
                    if (!allOk)
                    {
                        diaryPageDescriptor = CreateAndAddNewDiaryPageDescriptor();
                        diaryPageDescriptor.AddPageContent(diaryLetterContent);
                    }
                }
            }
        }

        #endregion diary_zavierky

        #region server_methods
        public void InstantiateDiary()
        {
            // Opens only when no stage transition, shown item, raycaster control or drag is in
            // progress, the diary is not already open, and the logic controller allows diary use.
            if (!StageManager.Instance().InTransition && !DiaryShowing
                && !InventoryManager.Instance().IsShowingItem
                && !PhysicRaycasterSingleton<PhysicRayCaster>.Instance().isAOUnderControl ()
                && !InventoryManager.Instance().draggingObject
                && LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary))
            {
                // An active power is reversed before the diary stage takes over.
                if (PowersManager.Instance(true) != null)
                {
                    if (PowersManager.Instance().PowerActive)
                    {
                        PowersManager.Instance().reverseCurrentActivePower();
                    }
                }
                //vytvorenie instancie diary
                DiaryInstance = (GameObject)Instantiate(DiaryPrefab, positionShowDiary.position + positionShowDiaryOffset, Quaternion.identity);

                StageControl diaryStage_StageControl = DiaryInstance.GetComponent<StageControl>();
                //init diary type
                diaryStage_StageControl.PerformInit();

                // Captured before SetNewStage so it still refers to the game stage; taken
                // afterwards it would return the diary's own stage, and closing could not go back.
                previousMainGameStageControl = StageManager.Instance().GetCurrentStageControl();
                //vypinanie kamery
                InventoryManager.Instance().handleCameras(true);

                StageManager.Instance().SetNewStage(diaryStage_StageControl, false, false, false);

                // Cached for PrepareToDestroysDiary, which hands closing over to this component.
                DiaryBookReference = DiaryInstance.GetComponent<DiaryBook>();
                DiaryBookReference.InitDiaryBook();

                if (iReceiveSignalHandler_diaryShow != null)
                {
                    iReceiveSignalHandler_diaryShow.OnReceiveSignal(this, signal_diaryShow, true);
                }

                if (DiaryStartShow != null) DiaryStartShow();

                //Effecty
                CameraManager.Instance().HousePostEffect.enabled = false;

                //Audio
                AudioManager.Instance().Pause3DAmbientSounds();
                // The camera movement sound is stopped rather than paused, so closing does not
                // resume it.
                CameraManager.Instance().CameraMovementAudioSource.Stop();
                AudioManager.Instance().PlayAudioSound(DiaryOpenAudioItem);
            }
        }

        public void DestroyDiary()
        {
            // Acts only while the diary is open and diary use is allowed. It undoes
            // InstantiateDiary step by step: focal point, instance, hide signal, stop event,
            // previous stage, post effect, cameras and ambient audio.
            if (DiaryShowing)
            {
                if (LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary))
                {
                    if (previousMainGameStageControl != null || AkIdemZItemuDoDiaryUlozimSiitemStageControl != null)
                    {
                        //vypnutie focoknej plosci
                        if (previousMainGameStageControl != null)
                        {
                            CameraManager.Instance().DeAttachFocalPoint();

                            //unsetting and destroying diary
                            Destroy(DiaryInstance.gameObject);
                            DiaryInstance = null;
                            DiaryBookReference = null;

                            //zavolanie registera
                            if (iReceiveSignalHandler_diaryHide != null)
                            {
                                iReceiveSignalHandler_diaryHide.OnReceiveSignal(this, signal_diaryHide, true);
                            }

                            if (DiaryStopShow != null) DiaryStopShow();

                            // The previous stage is restored before the stored references are
                            // cleared, because it is read from that field.
                            StageManager.Instance().SetNewStage(previousMainGameStageControl, false, false, false);

                            previousMainGameStageControl = null;
                            AkIdemZItemuDoDiaryUlozimSiitemStageControl = null;

                            //Effecty
                            CameraManager.Instance().HousePostEffect.enabled = true;

                            //zapinanie kamery
                            InventoryManager.Instance().handleCameras(false);

                            //Audio
                            AudioManager.Instance().UnPause3DAmbientSounds();
                        }
                    }
                }
            }
        }

        private void SendSignalPageTurn()
        {
            if (iReceiveSignalHandler_pageTurn != null)
            {
                iReceiveSignalHandler_pageTurn.OnReceiveSignal(this, signal_pageTurn, true);
            }
        }
        #endregion done_server_methods
        #region save_api_methods
        private void UnityEditorFix()
        {
            // Sets maskSkipped back to false on every mask rectangle of every page that has page
            // content; both reset methods below run this before reinitializing a block.
            foreach (DiaryPageDescriptor page in DiaryPages)
            {
                if (page.pageContent != null)
                {
                    foreach (DiaryPageContentDescriptor.MaskRectangle maskRecD in page.pageContent.maskList)
                    {
                        maskRecD.maskSkipped = false;
                    }
                }
            }
        }
        public void initOnlyDiaryTempBlock()
        {
            // Reinitializes the temporary block, then DiarySave writes whichever block
            // ChapterFinished selects, which is the temporary one only when the chapter flag is
            // set.
            UnityEditorFix();

            DiaryBlockTmp.persistanceBlock.InitBlock();
            DiarySave();
        }

        public void restartChapter()
        {
            // Resets and saves the block that the current chapter uses, chosen by the same flag
            // test as loading.
            UnityEditorFix();

            if (ChapterFinished())
            {
                DiaryBlockTmp.persistanceBlock.InitBlock();
            }
            else
            {
                DiaryBlockMain.persistanceBlock.InitBlock();
            }
            DiarySave();
        }

        public void PrepareToDestroysDiary()
        {
            // Hands closing over to DiaryBook instead of destroying the diary here; does nothing
            // while the diary is closed or diary use is blocked.
            if (DiaryShowing && LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.UseDiary))
            {
                DiaryBookReference.PrepareToDestroyDiary();
            }
        }
        public void reverseDiaryAction()
        {
            // Toggle that closes through PrepareToDestroysDiary when open and otherwise tries to
            // open; it is ignored entirely while CanUseDiary is false.
            if (CanUseDiary)
            {
                if (DiaryShowing)
                {
                    PrepareToDestroysDiary();
                }
                else
                {
                    InstantiateDiary();
                }
            }
        }
        #endregion save_api_methods
    }

    /// <summary>
    /// Raises deactivateRegisterIDComponent once from Awake, which reaches only the handlers
    /// attached at that moment.
    /// </summary>
    public class CallDeactivateRegisterEvent : MonoBehaviour
    {

        public delegate void VoidHandler();
        public event VoidHandler deactivateRegisterIDComponent;

        public void Awake()
        {
            if (deactivateRegisterIDComponent != null) deactivateRegisterIDComponent();
        }
    }

    /// <summary>
    /// Singleton that only holds a reference to a CallDeactivateRegisterEvent component.
    /// </summary>
    public class EventManager : MonoSingleton<EventManager>
    {
        public CallDeactivateRegisterEvent callDeactivateRegisterEvent;
    }
}
