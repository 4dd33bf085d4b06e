// What several tests share: a fresh engine for each test, with its own persistent data folder, and a chapter-like scene;
// for the puzzle tests, a puzzle on its own stage, its pieces set up as a scene sets them, and pointer input given as a player gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENTATRA.General.Debugging;
using FENTATRA.General.InputControl;
using FENTATRA.General.Language;
using FENTATRA.General.UI;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.Cameras;
using FENTATRA.House.Core.Graphs;
using FENTATRA.House.Core.Graphs.Hint;
using FENTATRA.House.Core.Graphs.Logic;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Persistence;
using FENTATRA.House.Core.UI;
using FENTATRA.House.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Kind = FENTATRA.House.Core.Persistence.PersistenceBlock.GamePersistentBlock;
using Rotation = FENTATRA.House.Core.InputControl.SnapNormalRotationActionObject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Engine
    {
        /// <summary>Ends what the last test left and gives this one an empty persistent data folder and the debug panel that the logging builds.</summary>
        public static string Fresh()
        {
            Host.Reset();
            string path = Path.Combine(Path.GetTempPath(), "house-tests", Guid.NewGuid().ToString("N"));
            Host.PersistentDataPath = path;
            Host.RegisterPrefab("UI/Logging/DebugPanel/Canvas", DebugPanel);
            Host.RegisterPrefab("UI/Logging/DebugPanel/Button", () => Add<Text>("Label", Add<Button>("Button", null).transform).transform.parent.gameObject);
            Host.RegisterPrefab("UI/Logging/DebugPanel/ButtonDel", () => new GameObject("ButtonDel", typeof(RectTransform), typeof(Button)));
            Host.RegisterPrefab("UI/Logging/DebugPanel/HorLayout", () => new GameObject("HorLayout", typeof(RectTransform)));
            return path;
        }

        /// <summary>The debug panel prefab, with the object names the logging looks up: the log text, its buttons and the frame counter in the main panel,
        /// the chapter snapshots' controls and their save list beside it.</summary>
        static GameObject DebugPanel()
        {
            Transform canvas = new GameObject("DebugCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            Transform main = AddUI<RectTransform>("Pnl_Main", canvas);
            AddUI<RectTransform>("Framerate Watcher", main);
            Transform logPanel = AddUI<RectTransform>("Pnl_LogginText", main);
            AddUI<ScrollRect>("LogginTextScrollRect", logPanel);
            AddUI<Text>("Txt_LoggingText", logPanel);
            foreach (string button in new[] { "Btn_FPSCounter", "Btn_ClearLogginText", "Btn_FilerLogginText", "Btn_HideLogginText" })
            {
                AddUI<Button>(button, main);
            }
            AddUI<InputField>("Inp_FilerLogginText", main);
            foreach (string button in new[] { "DEBUGUI", "Btn_Save", "RemoveALL", "Btn_Load" })
            {
                AddUI<Button>(button, canvas);
            }
            AddUI<InputField>("Inp_SaveName", canvas);
            AddUI<Slider>("Sld_ResDownScaling", canvas);
            AddUI<RectTransform>("ElementOptions", AddUI<RectTransform>("LoadList", canvas));
            return canvas.gameObject;
        }

        /// <summary>A ScriptableObject asset with this name, as the editor makes them.</summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>An animation or audio clip of the given length, as the importer fills it in.</summary>
        public static T Clip<T>(string name, float length) where T : UnityEngine.Object
        {
            T clip = Host.CreateAsset<T>(name);
            Host.SetField(clip, "lengthValue", length);
            return clip;
        }

        /// <summary>An object with component T under parent (a UI object under a UI parent), registered under id if given; it wakes with its scene.</summary>
        public static T Add<T>(string name, Transform parent, ObjectID id = null) where T : Component
        {
            GameObject go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent);
            T component = go.GetComponent<T>() ?? go.AddComponent<T>();
            if (id != null)
            {
                Host.SetField(component, "_compID", id);
            }
            return component;
        }

        /// <summary>A stage of a chapter built by Load, or of an item's or the diary's prefab: a camera point, its child, from whose position the camera looks.</summary>
        public static StageControl Stage(string name, Transform parent, bool inventory = false)
        {
            StageControl stage = Add<StageControl>(name, parent, ObjectId(name));
            IdentifiableComponent point = Add<IdentifiableComponent>(name + "Point", stage.transform, ObjectId(name + "Point"));
            stage.ControledStage = StageNode(name, point.CompID, 2f);
            stage.IsInventoryStage = inventory;
            return stage;
        }

        /// <summary>Instant transitions both ways between two stages that leave the camera where it is, as the stage graph editor makes them.</summary>
        public static void LinkBothWays(StageControl a, StageControl b)
        {
            foreach (var (from, to) in new[] { (a, b), (b, a) })
            {
                Transition(from, to, ScriptableObject.CreateInstance<EmptyTransformationModule>(), ScriptableObject.CreateInstance<EmptyTransitionModule>());
            }
        }

        /// <summary>A text of the UI that its localisation key fills.</summary>
        public static UISetterLanguage Text(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            go.transform.SetParent(parent, false);
            return go.AddComponent<UISetterLanguage>();
        }

        /// <summary>A UI panel driven by its Animator, as ControlAnimator expects.</summary>
        public static ControlAnimator Panel(string name, Transform parent, params UISetterLanguage[] texts)
        {
            return Panel(Add<RectTransform>(name, parent).gameObject, texts);
        }

        public static ControlAnimator Panel(GameObject go, params UISetterLanguage[] texts)
        {
            ControlAnimator panel = go.GetComponent<ControlAnimator>() ?? go.AddComponent<ControlAnimator>();
            panel.panelAnimator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            Host.SetField(panel, "uiTexts", new List<UISetterLanguage>(texts));
            return panel;
        }

        /// <summary>Adds to the handler a graph that runs the chain of nodes, one after another, on the signal.</summary>
        public static void On(GraphicalLogicHandler handler, string signal, params BaseLogicNode[] chain)
        {
            LogicGraph graph = Graph(Node<CustomSignalEventVerifier>(new { customSignal = signal }));
            BaseLogicNode last = graph.EventVerifiers[0];
            foreach (BaseLogicNode node in chain)
            {
                Join(last, node);
                last = node;
            }
            graph.LogicOrders.AddRange(chain);
            handler.LogicGraphs.Add(graph);
        }

        /// <summary>Where a thing is on the screen: UI is laid out in screen pixels, the rest is seen by the main camera.</summary>
        public static Vector3 ScreenOf(Component c)
        {
            return c.transform is RectTransform ? c.transform.position : Camera.main.WorldToScreenPoint(c.transform.position);
        }

        /// <summary>Presses the left button at a screen point and releases it at another, a frame for each step.</summary>
        public static void Drag(Vector3 from, Vector3 to)
        {
            Host.SetMouse(from, true);
            Host.RunFrame();
            Host.SetMouse(Vector3.Lerp(from, to, 0.5f), true);
            Host.RunFrame();
            Host.SetMouse(to, true);
            Host.RunFrame();
            Host.SetMouse(to, false);
            Host.RunFrame();
        }

        public static void Click(Vector3 at, bool right = false)
        {
            Host.SetMouse(at, !right, right);
            Host.RunFrame();
            Host.SetMouse(at, false);
            Host.RunFrame();
        }

        /// <summary>Loads the scene that build makes, woken after the build as the engine wakes a loaded scene, and runs its first frame.</summary>
        public static void LoadScene(string name, Action build)
        {
            Host.RegisterScene(name, build);
            SceneManager.LoadScene(name);
            Host.RunFrame();
        }

        /// <summary>Runs frames until the scene is the active one; false if it is not within 1000 frames.</summary>
        public static bool Reached(string scene)
        {
            return Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 1000);
        }

        /// <summary>Starts chapter 0 from the example's main menu as a player whose new profile Anna has played it, with the main menu's music;
        /// the loading scenes hold the scene managers, and scenes registers the chapter's scenes first.</summary>
        public static void StartFromMainMenu(Action scenes)
        {
            Example.Program.RegisterScenes();
            foreach (string loading in new[] { "Loading", "LoadingToMainMenu" })
            {
                Host.RegisterScene(loading, () => AddSceneManagers());
            }
            scenes();
            SceneManager.LoadScene("MainMenu");
            Host.RunFrame();
            new GameObject("Audio").AddComponent<AudioManager>();
            ProfileManager.Instance().AddNewPlayerProfile("Anna", true);
            ProfileManager.Instance().CurrentProfile.SetBitOnProfileDataFlag(FENTATRA.House.Core.Profile.ProfileContainer.ProfileDataFlagsEnum.CH0_PLAY, true);
            UIPanelsManager.Instance().UiOpenOnInit.GetComponent<MainMenuPanel>().loadToLoadingMenu();
            Assert.True(Reached("0"));
        }

        /// <summary>What a scene of a few objects holds for the managers they look up: the main camera and the Managers object with logging, Steam, profiles,
        /// an audio mixer with its effects group and game snapshot, timing, input, stages and the camera; returns the managers.</summary>
        public static GameObject AddCoreManagers()
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GameObject managers = new GameObject("Managers", typeof(Logging), typeof(BugReportManager), typeof(SteamManager), typeof(StorageManager), typeof(ProfileManager),
                typeof(AudioMixerManager), typeof(CoreTimingManager), typeof(GlobalInputManager), typeof(StageManager), typeof(CameraManager));
            AudioMixerManager mixer = managers.GetComponent<AudioMixerManager>();
            mixer.soundEffectsMixerGroup = Host.CreateAsset<AudioMixerGroup>("Effects");
            mixer.gameAudioSnapshot = Host.CreateAsset<AudioMixerSnapshot>("Game");
            return managers;
        }

        /// <summary>Adds the audio manager whose collection holds these sound items, each played on a copy of the AudioObject prefab.</summary>
        public static AudioManager AddAudio(GameObject managers, params AudioItem[] items)
        {
            Host.RegisterPrefab("Audio/AudioObject", () => new GameObject("AudioObject", typeof(AudioSource), typeof(AudioObject)));
            AudioManager audio = managers.AddComponent<AudioManager>();
            AudioItemCollection collection = ScriptableObject.CreateInstance<AudioItemCollection>();
            Array.Sort(items);
            Host.SetField(collection, "AudioItems", items);
            Host.SetField(audio, "_audioItemCollections", new[] { collection });
            audio.DefaultAudioObject = Resources.Load<GameObject>("Audio/AudioObject").GetComponent<AudioObject>();
            return audio;
        }

        /// <summary>A UI object with component T under parent, laid out in the parent's space.</summary>
        public static T AddUI<T>(string name, Transform parent) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>A localisation key asset for this key.</summary>
        public static LocalisationKey Key(string key)
        {
            LocalisationKey k = Asset<LocalisationKey>(key);
            k.LocalKey = key;
            return k;
        }

        /// <summary>An empty object at this position, for scene objects to follow or aim at.</summary>
        public static GameObject Point(Vector3 position, string name = "Point")
        {
            GameObject point = new GameObject(name);
            point.transform.position = position;
            return point;
        }

        public static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " but was " + actual);
        }

        /// <summary>Adds the receiver to one of an action object's serialized receiver lists, for these events, as the scene loader fills them.</summary>
        public static void Tell(object ao, string list, Component receiver, int events)
        {
            System.Reflection.FieldInfo field = null;
            for (Type t = ao.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField(list, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            }
            System.Collections.IList items = (System.Collections.IList)field.GetValue(ao);
            Type type = items.GetType().GetGenericArguments()[0];
            object item = Activator.CreateInstance(type, true);
            type.GetField("receiver").SetValue(item, receiver.gameObject);
            System.Reflection.FieldInfo flags = type.GetFields().First(f => f.FieldType.IsEnum);
            flags.SetValue(item, Enum.ToObject(flags.FieldType, events));
            items.Add(item);
        }

        /// <summary>Creates and activates a player profile, as the main menu does before a chapter starts.</summary>
        public static void Profile(string name)
        {
            new GameObject("Steam", typeof(SteamManager));
            new GameObject("Menu", typeof(FENTATRA.House.Debugging.Logging), typeof(StorageManager), typeof(ProfileManager));
            ProfileManager.Instance().AddNewPlayerProfile(name, true);
        }

        /// <summary>Loads a chapter scene as the game reaches it from the main menu with the profile made by Profile: what GameScene builds, but with the managers of play
        /// (pause, inventory, hints, diary, checkpoints, play time...), their panels on the canvas Ui, a value graph of the progress nodes saved with the last stage and the play time,
        /// and one stage "Hall", entered once the loading handler's graph hears that the saved blocks are loaded; build adds the objects a test's job needs inside the scene.</summary>
        public static Chapter Load(Action build = null, params ValueNode[] progress)
        {
            Chapter c = Scene = new Chapter();
            LoadScene("Chapter", () => BuildPlay(c, build, progress));
            Host.RunFrame();
            return c;
        }

        static void BuildPlay(Chapter c, Action build, ValueNode[] progress)
        {
            GameObject m = BuildBase(c, typeof(FENTATRA.House.Debugging.Logging), typeof(BugReportManager), typeof(StorageManager), typeof(ProfileManager), typeof(CoreTimingManager),
                typeof(LogicControllerManager), typeof(ComponentsManager), typeof(EventManager), typeof(GlobalInputManager), typeof(LocalisationManager), typeof(AudioMixerManager),
                typeof(AudioManager), typeof(CursorManager), typeof(StageManager), typeof(CameraManager), typeof(PowersManager), typeof(CheckPointManager), typeof(TimeAndCloudProgressManager),
                typeof(PersistenceManager), typeof(PauseManager), typeof(BBTManager), typeof(InventoryManager), typeof(ItemInHandManager), typeof(HintManager), typeof(DiaryManager));
            StageControl hall = c.Hall = Stage("Hall", c.Stages);
            c.Graph.StageNodes.Add(hall.ControledStage);
            Host.SetField(m.GetComponent<StageManager>(), "StartingStageControlID", hall.CompID);
            c.Ui = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
            ValueGraph graph = Asset<ValueGraph>("Progress");
            foreach (ValueNode node in progress)
            {
                node.ParentGraph = graph;
                graph.ValueNodes.Add(node);
            }
            c.Progress.persistenceList.Add(graph);
            PersistentTimeAndCloudProgressCounter counter = Asset<PersistentTimeAndCloudProgressCounter>("PlayTime");
            Fonts(m.GetComponent<LocalisationManager>());
            Host.SetField(m.GetComponent<CheckPointManager>(), "_valueProgressGraph", graph);
            Host.SetField(m.GetComponent<TimeAndCloudProgressManager>(), "persistentTimeAndCloudProgressCounter", counter);
            PersistenceManager persistence = m.GetComponent<PersistenceManager>();
            persistence.prefixBlock = PersistenceManager.ChapterPrefix.CH1;
            Host.SetField(persistence, "persistenceBlocks", new List<PersistenceBlock> { c.Progress, Block(Kind.TimeAndCloudProgress, counter), Block(Kind.LastVisitedStage, c.Graph) });
            Host.SetField(m.GetComponent<PauseManager>(), "controlAnimator", Panel("PausePanel", c.Ui));
            ControlAnimator bbt = Panel("BBTPanel", c.Ui, Text("BBTText", c.Ui));
            bbt.gameObject.SetActive(false);
            Host.SetField(m.GetComponent<BBTManager>(), "controlAnimator", bbt);

            InventoryManager inventory = m.GetComponent<InventoryManager>();
            Host.SetField(inventory, "inventoryCamera", new GameObject("InventoryCamera", typeof(Camera)).GetComponent<Camera>());
            inventory.positionShowInventory = new GameObject("ShowInventory").transform;
            inventory.controlAnimator = Panel("PickItemPanel", c.Ui, Text("Title", c.Ui), Text("Content", c.Ui));
            Host.SetField(inventory, "invObjectImage", Add<Image>("PickItemImage", c.Ui));
            Host.SetField(inventory, "LocalisationKeyForNewItem", Asset<LocalisationKey>("NewItem"));
            Host.SetField(inventory, "LocalisationKeyForCompletedItem", Asset<LocalisationKey>("CompletedItem"));
            inventory.BBTBadItemInsert = Asset<LocalisationKey>("BadItem");
            AddHints(m.GetComponent<HintManager>(), graph);

            ValueGraph diaryGraph = Asset<ValueGraph>("Diary");
            DiaryManager diary = m.GetComponent<DiaryManager>();
            Host.SetField(diary, "diaryMainValueGraph", diaryGraph);
            diary.diaryPage = new DiaryManager.PossibleDiaryPageTextures();
            diary.diaryPageWithTornPage = new DiaryManager.PossibleDiaryPageTextures();
            diary.diaryPageOneLetter = new DiaryManager.PossibleDiaryPageTextures();
            diary.diaryPageTwoLetters = new DiaryManager.PossibleDiaryPageTextures();
            diary.DiaryBlockMain = new DiaryManager.DiaryPersistenceBlock { persistanceBlock = Block(Kind.DiaryMain, diaryGraph), persistanceBlockPrefix = PersistenceManager.ChapterPrefix.CH1 };
            diary.DiaryBlockTmp = new DiaryManager.DiaryPersistenceBlock { persistanceBlock = Block(Kind.DiaryTemp, diaryGraph), persistanceBlockPrefix = PersistenceManager.ChapterPrefix.CH1 };

            build?.Invoke();

            GameObject loading = new GameObject("Loading", typeof(GraphicalLogicHandler));
            On(loading.GetComponent<GraphicalLogicHandler>(), "LOAD_GAME", Node<InitStage>());
            m.GetComponent<EventManager>().callDeactivateRegisterEvent = loading.AddComponent<CallDeactivateRegisterEvent>();
            LoadingGameManager loadingManager = loading.AddComponent<LoadingGameManager>();
            loadingManager.startLoad = loading.AddComponent<StartLoad>();
            loadingManager.endLoad = loading.AddComponent<EndLoad>();
        }

        /// <summary>One level of the hint bar: a button with its number, wheels, and an hourglass that shows the wait for it.</summary>
        static GameObject HintLevel()
        {
            GameObject root = new GameObject("HintLevel", typeof(RectTransform));
            Panel(root);
            Add<Image>("TopMediumWheel", root.transform).gameObject.AddComponent<RotatingSpriteGame>();
            Add<Image>("BottomMediumWheel", root.transform).gameObject.AddComponent<RotatingSpriteGame>();
            RotatingHourGlass glass = root.AddComponent<RotatingHourGlass>();
            glass.helpArrow = Add<Image>("HelpArrow", root.transform).rectTransform;
            glass.sandTop = Add<RectTransform>("SandTop", root.transform);
            glass.sandMiddle = Add<RectTransform>("SandMiddle", root.transform);
            glass.sandBottom = Add<RectTransform>("SandBottom", root.transform);
            Button button = Add<Button>("Button", root.transform);
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<HintButtonHolder>().text = Add<TextMeshProUGUI>("Number", button.transform);
            return root;
        }

        /// <summary>The hint bar: the hint button that waits out the first cooldown, its levels and the hint text.</summary>
        static void AddHints(HintManager hints, ValueGraph progress)
        {
            Transform ui = Scene.Ui, outOfRender = new GameObject("OutOfRender").transform;
            Host.RegisterPrefab("UI/HintLevel", HintLevel);
            ControlAnimator popup = Panel("HintText", ui, Text("HintTextContent", ui));
            popup.outOfRenderPanel = outOfRender;
            ControlAnimator button = Panel("HintButton", ui);
            button.outOfRenderPanel = outOfRender;
            Host.SetField(button, "setPanelsOutOfRenderOnInit", true);
            button.gameObject.AddComponent<UIHintHelper>();
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<Button>();
            var fields = new Dictionary<string, object>
            {
                ["controlAnimator"] = popup, ["_panelButton"] = Add<RectTransform>("HintButtons", ui).gameObject,
                ["_button"] = Resources.Load<GameObject>("UI/HintLevel"), ["_valueProgressGraph"] = progress,
                ["_progressHint"] = Asset<ProgressHints>("ChapterHints"), ["_panelHintButton"] = button, ["_panelMagicColor"] = Panel("MagicColor", ui)
            };
            foreach (var field in fields)
            {
                Host.SetField(hints, field.Key, field.Value);
            }
        }

        static PersistenceBlock Block(Kind kind, params PersistentScriptableObject[] objects)
        {
            return new PersistenceBlock { gameBlock = kind, persistenceList = new List<PersistentScriptableObject>(objects) };
        }

        /// <summary>The localisation's one font group, for all languages.</summary>
        public static void Fonts(LocalisationManager localisation)
        {
            Host.SetField(localisation, "fontAssets", new List<LocalisationManager.SeriallizableWrapperTMProFontAsset>
            {
                new LocalisationManager.SeriallizableWrapperTMProFontAsset { languageTitle = "EN CZ" }
            });
        }

        /// <summary>What every chapter scene holds: the game's layers, the main camera with the game's raycaster, an event system, the stage graph,
        /// the Managers object with these managers (the audio mixer with its groups) and the stage holder.</summary>
        static GameObject BuildBase(Chapter c, params Type[] managers)
        {
            // the game's layers, as its project settings name them
            string[] layers = { Layers.INPUT_AREA_LAYER, Layers.BLOCKING_LAYER, Layers.MOVE_BOUNDARY_LAYER, Layers.ACTION_OBJECT_LAYER, Layers.INVENTORY_PLACE_LAYER, Layers.INVENTORY_PICK_LAYER, Layers.STAGE_COLLIDER_LAYER, Layers.BBT_COLLIDER_LAYER, Layers.PHYSIC_COL_A, Layers.ZONE_LAYER, Layers.CUSTOM_MINIGAME_LAYER, Layers.OTHER_WORLD_CAM_OPT, Layers.CAMERA_PLANE_FITTER, Layers.IGNORE_IN_REFLECTIONPROBE };
            for (int i = 0; i < layers.Length; i++)
            {
                Host.SetLayerName(8 + i, layers[i]);
            }
            c.Camera = new GameObject("Main Camera", typeof(Camera), typeof(PhysicRayCaster), typeof(TheHouseEffect), typeof(TheHousePostEffect)).GetComponent<Camera>();
            c.Camera.tag = "MainCamera";
            new GameObject("EventSystem", typeof(EventSystem));
            c.Graph = ScriptableObject.CreateInstance<StageGraph>();
            c.Progress = new PersistenceBlock();
            GameObject m = c.Managers = new GameObject("Managers", managers);
            Host.SetField(m.GetComponent<StageManager>(), "ChapterStageGraph", c.Graph);
            AudioMixerManager mixer = m.GetComponent<AudioMixerManager>();
            mixer.masterMixer = Host.CreateAsset<AudioMixer>("Master");
            mixer.soundMasterMixerGroup = Host.CreateAsset<AudioMixerGroup>("Master");
            mixer.soundMusicMixerGroup = Host.CreateAsset<AudioMixerGroup>("Music");
            mixer.soundEffectsMixerGroup = Host.CreateAsset<AudioMixerGroup>("Effects");
            mixer.soundAmbrientMixerGroup = Host.CreateAsset<AudioMixerGroup>("Ambient");
            mixer.gameAudioSnapshot = Host.CreateAsset<AudioMixerSnapshot>("Game");
            mixer.gamePausedAudioSnapshot = Host.CreateAsset<AudioMixerSnapshot>("Paused");
            c.Stages = new GameObject("Stages").transform;
            c.Stages.gameObject.tag = Tags.STAGES_HOLDER_GAMEOBJECT_TAG;
            return m;
        }

        /// <summary>A stage's node in the stage graph, its camera module on the point with this ID, distance units away.</summary>
        static StageNode StageNode(string name, ObjectID point, float distance)
        {
            SimplePointCameraModule module = ScriptableObject.CreateInstance<SimplePointCameraModule>();
            module.SimplePointID = point;
            Host.SetField(module, "ARCamDistances", new List<SimplePointCameraModule.ARAndDist> { new SimplePointCameraModule.ARAndDist(SimplePointCameraModule.ARAndDist.AspectRatioType.AR_16x9, distance) });
            StageNode node = ScriptableObject.CreateInstance<StageNode>();
            node.StageName = name;
            node.StageCameraModule = module;
            node.StagePostProcessModule = ScriptableObject.CreateInstance<StagePostProcessModule>();
            return node;
        }

        /// <summary>Adds the stage graph's transition from one stage to another, with these camera modules.</summary>
        static StageTransition Transition(StageControl from, StageControl to, BaseTransformationModule transformation, BaseTransitionModule transition)
        {
            StageTransition t = ScriptableObject.CreateInstance<StageTransition>();
            t.StageOrigin = from.ControledStage;
            t.StageDestination = to.ControledStage;
            t.TransitionConditionModule = ScriptableObject.CreateInstance<BasicTransitionConditionModule>();
            t.Transformation = transformation;
            t.TransitionModule = transition;
            t.TransitionPostProcessModule = ScriptableObject.CreateInstance<BasicTransitionPostProcessModule>();
            from.ControledStage.StageTransitions.Add(t);
            return t;
        }

        /// <summary>What the chapter scene built by GameScene or Load holds.</summary>
        public sealed class Chapter
        {
            public GameObject Managers;
            public Camera Camera;
            public StageGraph Graph;
            public Transform Stages;
            /// <summary>The Progress persistence block: add value graphs to its persistenceList.</summary>
            public PersistenceBlock Progress;
            /// <summary>The canvas and the starting stage (built by Load only).</summary>
            public Transform Ui;
            public StageControl Hall;
        }

        /// <summary>The chapter scene last built by GameScene or Load.</summary>
        public static Chapter Scene;

        /// <summary>Loads a chapter scene: the managers (with a signed-in profile), the main camera with the game's raycaster, an event system, the stage holder and a stage graph; build adds more objects to the scene before it wakes.</summary>
        public static Chapter GameScene(Action<Chapter> build = null)
        {
            Chapter c = new Chapter();
            LoadScene("Chapter", () => BuildChapter(c, build));
            ProfileManager.Instance().AddNewPlayerProfile("Tester", true);
            return Scene = c;
        }

        static void BuildChapter(Chapter c, Action<Chapter> build)
        {
            GameObject m = BuildBase(c, typeof(Logging), typeof(BugReportManager), typeof(SteamManager), typeof(StorageManager), typeof(ProfileManager), typeof(LogicControllerManager), typeof(CoreTimingManager), typeof(ComponentsManager), typeof(EventManager), typeof(CustomCoroutinesManager), typeof(GlobalInputManager), typeof(StageManager), typeof(AudioMixerManager), typeof(AudioManager), typeof(CameraManager), typeof(PowersManager), typeof(QualitySettingsManager), typeof(PersistenceManager));
            var blocks = new List<PersistenceBlock> { c.Progress };
            foreach (var b in new[] { PersistenceBlock.GamePersistentBlock.LastVisitedStage, PersistenceBlock.GamePersistentBlock.AtLeastOnceVisitedStage, PersistenceBlock.GamePersistentBlock.PreviousVisitedStage })
            {
                blocks.Add(Block(b, c.Graph));
            }
            Host.SetField(m.GetComponent<PersistenceManager>(), "persistenceBlocks", blocks);
            build?.Invoke(c);
            m.GetComponent<EventManager>().callDeactivateRegisterEvent = new GameObject("DeactivateRegistered").AddComponent<CallDeactivateRegisterEvent>();
        }

        /// <summary>An ObjectID asset with this ID, as the editor makes them (the ID gets the suffix _0).</summary>
        public static ObjectID ObjectId(string id)
        {
            ObjectID o = Asset<ObjectID>(id);
            o.ID = id;
            return o;
        }

        /// <summary>Makes an object with component T whose serialized fields setup sets before it wakes, as a scene's loader does.</summary>
        public static T Spawn<T>(string name, Action<T> setup = null, Transform parent = null, Vector3 position = default) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Adds a stage to the scene: its StageNode in the stage graph, its StageControl (a logic handler running graphs) with ObjectID name, and a SimplePoint camera module looking at point from 3 units away.</summary>
        public static StageControl AddStage(string name, Vector3 point, params LogicGraph[] graphs)
        {
            IdentifiableComponent pivot = Identifiable(name + "Point", point, Scene.Stages);
            StageNode node = StageNode(name, pivot.CompID, 3f);
            ((SimplePointCameraModule)node.StageCameraModule).CameraType = SimplePointCameraModule.PointCameraModulType.ToTarget;
            node.StageControlID = ObjectId(name);
            Scene.Graph.StageNodes.Add(node);
            return Spawn<StageControl>(name, s =>
            {
                s.CompID = node.StageControlID;
                s.ControledStage = node;
                s.LogicGraphs.AddRange(graphs);
            }, Scene.Stages, point);
        }

        /// <summary>Adds the stage graph's transition from one stage to another, taking seconds (0: the switch is instant).</summary>
        public static StageTransition Link(StageControl from, StageControl to, float seconds = 0f)
        {
            StageTransition t = Transition(from, to, ScriptableObject.CreateInstance<BasicTransformationModule>(), ScriptableObject.CreateInstance<BasicTransitionModule>());
            Host.SetField(t.TransitionModule, "TransitionDuration", seconds);
            return t;
        }

        /// <summary>Moves to the stage through StageManager.SetNewStage (the first call places the player) and runs frames until the transition ends.</summary>
        public static void EnterStage(StageControl stage)
        {
            stage.PerformInit();
            StageManager.Instance().SetNewStage(stage, false, false, false);
            Host.RunFrame();
            Host.RunUntil(() => !StageManager.Instance().InTransition);
        }

        /// <summary>A logic node as the graph editor makes it, its serialized fields set from the properties of fields (e.g. new { customSignal = "go" }; a private enum by its name as a string).</summary>
        public static T Node<T>(object fields = null) where T : BaseLogicNode
        {
            T node = ScriptableObject.CreateInstance<T>();
            foreach (var p in fields?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
            {
                object value = p.GetValue(fields);
                var f = typeof(T).GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null && f.FieldType.IsEnum && value is string)
                {
                    value = Enum.Parse(f.FieldType, (string)value);
                }
                Host.SetField(node, p.Name, value);
            }
            return node;
        }

        /// <summary>Joins an output slot of one node to an input slot of the next.</summary>
        public static void Join(BaseLogicNode from, BaseLogicNode to, NodeSlotEnum output = NodeSlotEnum.S1, NodeSlotEnum input = NodeSlotEnum.S1)
        {
            List<LogicTransition> slot = output == NodeSlotEnum.S1 ? from.SlotOut1 : output == NodeSlotEnum.S2 ? from.SlotOut2 : output == NodeSlotEnum.S3 ? from.SlotOut3 : from.SlotOut4;
            slot.Add(new LogicTransition(to, input));
        }

        /// <summary>A logic graph holding these nodes: those that verify an event among its verifiers, the others among its orders.</summary>
        public static LogicGraph Graph(params BaseLogicNode[] nodes)
        {
            LogicGraph g = ScriptableObject.CreateInstance<LogicGraph>();
            g.EventVerifiers.AddRange(nodes.Where(n => n.TypeOfEvent != null));
            g.LogicOrders.AddRange(nodes.Where(n => n.TypeOfEvent == null));
            return g;
        }

        /// <summary>The ID list a node's inspector fills (ObjectIDListForLogicNode).</summary>
        public static ObjectIDListForLogicNode Ids(params ObjectID[] ids)
        {
            ObjectIDListForLogicNode list = new ObjectIDListForLogicNode();
            list.Count = ids.Length;
            for (int i = 0; i < ids.Length; i++)
            {
                list.List[i] = ids[i];
            }
            return list;
        }

        /// <summary>An object registered in the ComponentsManager under ObjectId(name), as nodes and modules find scene objects.</summary>
        public static IdentifiableComponent Identifiable(string name, Vector3 position = default, Transform parent = null)
        {
            return Spawn<IdentifiableComponent>(name, c => c.CompID = ObjectId(name), parent, position);
        }

        /// <summary>Sends a custom signal to a logic handler, as a scene object does.</summary>
        public static void Signal(GraphicalLogicHandler handler, string signal)
        {
            handler.OnReceiveSignal(null, signal);
        }

        /// <summary>Plays the engine's part of the panel animations: each frame, every live Animator whose bool "Open" is true reaches "Opened", the others "Closed".</summary>
        public static void SettleAnimators(int frames = 4)
        {
            for (int i = 0; i < frames; i++)
            {
                foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>())
                {
                    animator.Play(animator.GetBool("Open") ? "Opened" : "Closed");
                }
                Host.RunFrame();
            }
        }

        /// <summary>What a game scene holds besides its own content: the main camera, the event system, the scene's managers
        /// and a canvas; returns the canvas.</summary>
        public static Transform AddSceneManagers()
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject managers = new GameObject("SceneManagers", typeof(StorageManager), typeof(ProfileManager), typeof(LogicControllerManager),
                typeof(CoreTimingManager), typeof(GlobalInputManager), typeof(StageManager), typeof(CustomCoroutinesManager));
            AudioMixerManager mixer = managers.AddComponent<AudioMixerManager>();
            mixer.masterMixer = Host.CreateAsset<AudioMixer>("Master");
            mixer.gameAudioSnapshot = Host.CreateAsset<AudioMixerSnapshot>("Game");
            mixer.gamePausedAudioSnapshot = Host.CreateAsset<AudioMixerSnapshot>("Paused");
            managers.AddComponent<CameraManager>();
            managers.AddComponent<AudioManager>();
            Fonts(managers.AddComponent<LocalisationManager>());
            managers.AddComponent<GlobalSettingsManager>();
            return new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster)).transform;
        }

        /// <summary>A stage as a chapter wires a puzzle to it: on stageEnter its graph enters the puzzle whose IdentifiableComponent has the ID puzzleId and on stageLeave exits it (MiniGame nodes), and on the finish signal it sets the returned value node to true.</summary>
        public static StageControl PuzzleStage(string puzzleId, out ValueNode solved, string signal = "MGFinished")
        {
            var enter = Node<CustomSignalEventVerifier>(new { customSignal = "stageEnter" });
            var start = Node<MiniGame>(new { aoID = ObjectId(puzzleId) });
            var leave = Node<CustomSignalEventVerifier>(new { customSignal = "stageLeave" });
            var exit = Node<MiniGame>(new { aoID = ObjectId(puzzleId) });
            Host.SetField(exit, "operation", Enum.ToObject(typeof(MiniGame).GetField("operation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType, 1));
            var finish = Node<CustomSignalEventVerifier>(new { customSignal = signal });
            var nodes = new ValueNodeListForLogicNode();
            nodes.AddValueNode(solved = ScriptableObject.CreateInstance<ValueNode>());
            var set = Node<ValueNodeManualBoolSet>(new { valueToSet = true, valueNodeList = nodes });
            Join(enter, start);
            Join(leave, exit);
            Join(finish, set);
            return AddStage(puzzleId + " stage", Vector3.zero, Graph(enter, start, leave, exit, finish, set));
        }

        /// <summary>Sets a serialized field whose type is a class or a list of a class (often private, e.g. a puzzle's ring entries or an action object's receivers), as the inspector does: one new instance per item, its fields set from the item's properties (a number for an enum field gives that value; an object[] for a field of such a class or list gives its items in turn).</summary>
        public static void Fill(object target, string field, params object[] items)
        {
            System.Reflection.FieldInfo f = null;
            for (Type t = target.GetType(); f == null; t = t.BaseType)
            {
                f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            }
            f.SetValue(target, Entries(f.FieldType, items));
        }

        static object Entries(Type fieldType, object[] items)
        {
            bool isList = fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>);
            Type entryType = isList ? fieldType.GetGenericArguments()[0] : fieldType;
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entryType));
            foreach (object item in items)
            {
                object entry = Activator.CreateInstance(entryType, true);
                foreach (var p in item.GetType().GetProperties())
                {
                    var ef = entryType.GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    object value = p.GetValue(item);
                    ef.SetValue(entry, value is object[] nested ? Entries(ef.FieldType, nested) : ef.FieldType.IsEnum ? Enum.ToObject(ef.FieldType, value) : value);
                }
                list.Add(entry);
            }
            return isList ? list : list[0];
        }

        /// <summary>Makes a new item for a serialized field of target whose type is a class (private ones too), its fields set from the properties of fields, and sets it, or adds it if the field is a list; as the inspector does.</summary>
        public static object Add(object target, string field, object fields)
        {
            System.Reflection.FieldInfo f = null;
            for (Type t = target.GetType(); f == null; t = t.BaseType)
            {
                f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            }
            System.Collections.IList items = f.GetValue(target) as System.Collections.IList;
            Type type = items != null ? items.GetType().GetGenericArguments()[0] : f.FieldType;
            object item = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (var p in fields.GetType().GetProperties())
            {
                Host.SetField(item, p.Name, p.GetValue(fields));
            }
            if (items != null)
            {
                items.Add(item);
            }
            else
            {
                f.SetValue(target, item);
            }
            return item;
        }

        /// <summary>A stage's graph that enters the mini-game on the object with this ID when the stage is entered, as chapter scenes do.</summary>
        public static LogicGraph EnterMiniGameOnStageEnter(ObjectID miniGame)
        {
            var enter = Node<CustomSignalEventVerifier>(new { customSignal = "stageEnter" });
            var game = Node<MiniGame>(new { aoID = miniGame });
            Join(enter, game);
            return Graph(enter, game);
        }

        /// <summary>A stage's graph that sets heard to 1 when the handler receives the signal.</summary>
        public static LogicGraph SetOnSignal(string signal, out FENTATRA.House.Core.Graphs.Value.ValueNode heard)
        {
            heard = ScriptableObject.CreateInstance<FENTATRA.House.Core.Graphs.Value.ValueNode>();
            var verifier = Node<CustomSignalEventVerifier>(new { customSignal = signal });
            var nodes = new FENTATRA.House.Core.Graphs.ValueNodeListForLogicNode();
            nodes.AddValueNode(heard);
            var set = Node<ValueNodeManualValueSet>(new { value = 1f, valueNodeList = nodes });
            Join(verifier, set);
            return Graph(verifier, set);
        }
    }

    internal static class PuzzleRig
    {
        internal static ValueNode Solved;
        internal static StageControl Stage;
        internal static InputAreaGroup Area;

        /// <summary>The chapter scene, the puzzle's stage (see Engine.PuzzleStage) and an input plane facing the camera; build makes the puzzle T with IdentifiableComponent ID id.</summary>
        internal static T Puzzle<T>(string id, System.Action<T> build, string signal = "MGFinished") where T : MonoBehaviour
        {
            Engine.GameScene();
            Stage = Engine.PuzzleStage(id, out Solved, signal);
            InfiniteInputArea plane = Engine.Spawn<InfiniteInputArea>("input plane", a => Host.SetField(a, "movePositionToUserClick", true));
            plane.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
            Area = Engine.Spawn<InputAreaGroup>("input area", g => g.AllInputAreas.Add(plane));
            GameObject go = new GameObject(id);
            go.SetActive(false);
            go.AddComponent<IdentifiableComponent>().CompID = Engine.ObjectId(id);
            T puzzle = go.AddComponent<T>();
            Host.SetField(puzzle, "IReceiveSignalHandler", Stage.gameObject);
            build(puzzle);
            go.SetActive(true);
            Host.RunFrame();
            return puzzle;
        }

        /// <summary>A piece T at at on the action object layer, without gravity, with a box collider width wide (0.1 deep), moved on the input plane; setup sets the rest before it wakes.</summary>
        internal static T Piece<T>(string name, Vector3 at, System.Action<T> setup, float width = 0.2f) where T : BaseActionObject
        {
            return Engine.Spawn<T>(name, p =>
            {
                p.gameObject.layer = LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER);
                p.GetComponent<Rigidbody>().useGravity = false;
                p.gameObject.AddComponent<BoxCollider>().size = new Vector3(width, width, 0.1f);
                p.gameArea = Area;
                setup(p);
            }, null, at);
        }

        /// <summary>A ring turned by horizontal drags (1 degree per pixel) about the camera's axis, -360..360, snapping at snaps (45 degrees either side); it reports snaps, moves and presses to receiver.</summary>
        internal static Rotation Ring(string name, Component receiver, Vector3 at, params float[] snaps)
        {
            return Ring(name, receiver, at, snaps, new (float, string)[0]);
        }

        /// <summary>A ring as above that also reports the named angle windows (5 degrees either side) as trigger zones.</summary>
        internal static Rotation Ring(string name, Component receiver, Vector3 at, float[] snaps, params (float angle, string zone)[] triggers)
        {
            return Turning(name, receiver, at, -360f, 360f, 45f, snaps, 5f, 5, BaseActionObject.BasicEvents.IStartMovingHandler | BaseActionObject.BasicEvents.IEndMovingHandlerAction | BaseActionObject.BasicEvents.IInitializePotentialDragHandler, triggers);
        }

        /// <summary>A crank as Ring makes it, turning from start to end, snapping at snaps (range degrees either side) and reporting the named angle windows (10 degrees either side) to receiver as trigger zones.</summary>
        internal static Rotation Crank(string name, Component receiver, Vector3 at, float start, float end, float range, float[] snaps, params (float angle, string zone)[] zones)
        {
            return Turning(name, receiver, at, start, end, range, snaps, 10f, 1, 0, zones);
        }

        /// <summary>A ring turned by horizontal drags (1 degree per pixel) about the camera's axis from start to end, snapping at snaps (range degrees either side); it reports its snaps to receiver,
        /// the named angle windows (window degrees either side) as trigger zones for triggerEvents, and these events of its own, if any.</summary>
        internal static Rotation Turning(string name, Component receiver, Vector3 at, float start, float end, float range, float[] snaps, float window, int triggerEvents, BaseActionObject.BasicEvents events, (float angle, string zone)[] zones)
        {
            return Piece<Rotation>(name, at, r =>
            {
                r.rotationInfo = new Rotation.RotationInfo { startAngle = start, endAngle = end, rotationAxis = Rotation.RotatingVector.Forward };
                Host.SetField(r, "movementType", Rotation.RotationType.Horizontal);
                Host.SetField(r, "speed", (float)Screen.height);
                Host.SetField(r, "snapsInfo", snaps.Select(a => new Rotation.SnapInfo(range, a, range)).ToList());
                Host.SetField(r, "triggerInfo", zones.Select(z => new Rotation.TriggerInfo { RangeDown = window, triggerAngle = z.angle, RangeUp = window, triggerZone = z.zone }).ToList());
                Engine.Fill(r, "snapEventReceivers", new { receiver = receiver.gameObject, receiveEvents = 3 });
                Engine.Fill(r, "triggerEventReceiver", new { receiver = receiver.gameObject, triggerEvents });
                if (events != 0)
                {
                    r.eventReceivers.Add(new BaseActionObject.BasicEventReceivers(receiver.gameObject, events));
                }
            }, 0.4f);
        }

        /// <summary>A bead that slides along a line from start to end under the pointer; it reports moves to receiver.</summary>
        internal static SnapLinearBasicMovementActionObject Bead(string name, Component receiver, Vector3 start, Vector3 end, Vector3 at)
        {
            return Piece<SnapLinearBasicMovementActionObject>(name, at, b =>
            {
                b.startPoint = Mark(name + " start", start);
                b.endPoint = Mark(name + " end", end);
                b.eventReceivers.Add(new BaseActionObject.BasicEventReceivers(receiver.gameObject, BaseActionObject.BasicEvents.IStartMovingHandler | BaseActionObject.BasicEvents.IEndMovingHandlerAction));
            });
        }

        /// <summary>A slider along a line from start to end that snaps at the given phases (0.1 either side) and reports the named phase windows (0.1 either side) as trigger zones; it reports presses, moves, snaps and zones to receiver.</summary>
        internal static SnapLinearBasicMovementCustomDefinedActionObject Slider(string name, Component receiver, Vector3 start, Vector3 end, float[] snaps, params (float phase, string zone)[] triggers)
        {
            return Piece<SnapLinearBasicMovementCustomDefinedActionObject>(name, start, b =>
            {
                b.startPoint = Mark(name + " start", start);
                b.endPoint = Mark(name + " end", end);
                b.maxDistanceToStop = 0.05f;
                Host.SetField(b, "snapsInfo", snaps.Select(s => new SnapLinearBasicMovementCustomDefinedActionObject.SnapInfo { snapLeft = 0.1f, snapPoint = s, snapRight = 0.1f }).ToList());
                b.triggerInfo = triggers.Select(t => new SnapLinearBasicMovementCustomDefinedActionObject.TriggerInfo { triggerLeft = 0.1f, triggerPoint = t.phase, triggerRight = 0.1f, triggerZone = t.zone }).ToList();
                Engine.Fill(b, "snapEventReceivers", new { receiver = receiver.gameObject, receiveEvents = 3 });
                Engine.Fill(b, "triggerEventReceiver", new { receiver = receiver.gameObject, triggerEvents = 5 });
                b.eventReceivers.Add(new BaseActionObject.BasicEventReceivers(receiver.gameObject, BaseActionObject.BasicEvents.IStartMovingHandler | BaseActionObject.BasicEvents.IEndMovingHandlerAction | BaseActionObject.BasicEvents.IInitializePotentialDragHandler));
            });
        }

        /// <summary>A collider at at that sends signal to receiver when pressed (SendSignalOnClickDownToReceiveSignal).</summary>
        internal static Collider Button(string name, Component receiver, string signal, Vector3 at)
        {
            return Engine.Spawn<SendSignalOnClickDownToReceiveSignal>(name, b =>
            {
                b.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.1f);
                Host.SetField(b, "IReceiveSignalHandler", receiver.gameObject);
                Host.SetField(b, "eventName", signal);
            }, null, at).GetComponent<Collider>();
        }

        /// <summary>A trigger box at at that reports objects with a rigidbody entering and leaving it to receiver (SendSignalOnTriggerCollider).</summary>
        internal static SendSignalOnTriggerCollider TriggerBox(string name, Component receiver, string signal, Vector3 at, Vector3 size)
        {
            return Engine.Spawn<SendSignalOnTriggerCollider>(name, z =>
            {
                BoxCollider box = z.gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = size;
                Host.SetField(z, "IReceiveSignalHandler", receiver.gameObject);
                Host.SetField(z, "eventName", signal);
            }, null, at);
        }

        /// <summary>A snap zone that pulls a released bead to its centre.</summary>
        internal static Transform Zone(Vector3 at)
        {
            GameObject zone = Mark("snap zone", at).gameObject;
            zone.layer = LayerMask.NameToLayer(Layers.ZONE_LAYER);
            zone.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            return zone.AddComponent<SnapZone>().transform;
        }

        /// <summary>An empty object at the world point at, under parent if given.</summary>
        internal static Transform Mark(string name, Vector3 at, Transform parent = null)
        {
            Transform mark = Engine.Point(at, name).transform;
            mark.SetParent(parent, true);
            return mark;
        }

        /// <summary>A box collider of its own at at.</summary>
        internal static BoxCollider Box(string name, Vector3 at)
        {
            BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = at;
            return box;
        }

        /// <summary>Gives the puzzle an achievement manager and the holder of the achievement ID in its field, as the scene does.</summary>
        internal static void Achievement(MonoBehaviour puzzle, string field, string id)
        {
            puzzle.gameObject.AddComponent<AchievementManager>();
            AchievementIDHolder holder = ScriptableObject.CreateInstance<AchievementIDHolder>();
            holder.AchievementID = id;
            Host.SetField(puzzle, field, holder);
        }

        internal static bool Achieved(string id)
        {
            Steamworks.SteamUserStats.GetAchievement(id, out bool achieved);
            return achieved;
        }

        /// <summary>Presses the left button on the piece and runs a frame; returns the screen point pressed.</summary>
        internal static Vector3 Press(Component piece)
        {
            Vector3 at = Engine.Scene.Camera.WorldToScreenPoint(piece.transform.position);
            Press(at);
            return at;
        }

        internal static void Press(Vector3 at)
        {
            Host.SetMouse(at, true);
            Host.RunFrame();
        }

        /// <summary>Moves the held pointer through the screen points at(1) to at(steps), a frame each.</summary>
        internal static void Move(int steps, System.Func<int, Vector3> at)
        {
            for (int i = 1; i <= steps; i++)
            {
                Host.SetMouse(at(i), true);
                Host.RunFrame();
            }
        }

        /// <summary>Lets go of the left button at the screen point and lets the pieces settle for a second.</summary>
        internal static void Release(Vector3 at)
        {
            Host.SetMouse(at, false);
            Host.RunSeconds(1f);
        }

        /// <summary>Presses on the piece, moves the mouse by move in steps, releases and lets the piece settle, as a player does.</summary>
        internal static void Drag(Component piece, Vector2 move, int steps = 10)
        {
            Vector3 start = Press(piece);
            Move(steps, i => start + (Vector3)(move * i / steps));
            Release(start + (Vector3)move);
        }

        /// <summary>Clicks with the pointer on the object.</summary>
        internal static void Click(Component target)
        {
            Engine.Click(Engine.Scene.Camera.WorldToScreenPoint(target.transform.position));
        }

        /// <summary>Drags a bead by the pointer through the world points to the last, then releases it.</summary>
        internal static void Slide(Component bead, params Vector3[] through)
        {
            Vector3 at = Press(bead);
            foreach (Vector3 point in through)
            {
                Vector3 from = at, to = Engine.Scene.Camera.WorldToScreenPoint(point);
                Move(40, i => Vector3.Lerp(from, to, i / 40f));
                at = to;
            }
            Release(at);
        }
    }
}
