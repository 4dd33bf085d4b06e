using System.IO;
using System.Linq;
using System.Text;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Engine;

namespace Tests
{
    public class SaveTests
    {
        static ProgressValueNode DoorOpen, ChestOpen;

        /// <summary>The chapter with a second stage, Study, and its progress: the door, a checkpoint, and the chest that depends on it.</summary>
        static void LoadChapter()
        {
            DoorOpen = Asset<ProgressValueNode>("DoorOpen");
            DoorOpen.NodeName = "DoorOpen";
            DoorOpen.IsCheckPoint = true;
            ChestOpen = Asset<ProgressValueNode>("ChestOpen");
            ChestOpen.NodeName = "ChestOpen";
            DoorOpen.DependencyList.Add(ChestOpen);
            Load(() => LinkBothWays(Scene.Hall, Stage("Study", Scene.Stages)), DoorOpen, ChestOpen);
        }

        static string DataFile(string block)
        {
            return ProfileManager.Instance().getCurrentProfilePath(Path.Combine("Data", "1_" + block));
        }

        static string CurrentStage { get { return StageManager.Instance().GetCurrentStageControl().name; } }

        [Fact]
        public void ProgressIsSavedAtACheckpointAndOnQuitAndANewLoadRestoresItUnlessTheFileWasAltered()
        {
            Engine.Fresh();
            Profile("Anna");
            LoadChapter();
            ChestOpen.Value = 1;
            DoorOpen.Value = 1;
            Assert.True(File.Exists(DataFile("Progress")));
            StageManager.Instance().SetNewStage(GameObject.Find("Study").GetComponent<StageControl>(), false, false, false);
            Assert.Equal("Study", CurrentStage);

            LoadChapter();
            Assert.Equal(1f, DoorOpen.Value);
            Assert.Equal(1f, ChestOpen.Value);
            Assert.Equal("Hall", CurrentStage);
            StageManager.Instance().SetNewStage(GameObject.Find("Study").GetComponent<StageControl>(), false, false, false);
            Host.RunSeconds(2f);
            Application.Quit();
            float played = TimeAndCloudProgressManager.TotalTimePlayed();

            LoadChapter();
            Assert.Equal("Study", CurrentStage);
            Assert.Equal(1f, DoorOpen.Value);
            Assert.Equal(1f, ChestOpen.Value);
            Assert.Contains("ChestOpen\n1", File.ReadAllText(DataFile("Progress"), Encoding.Unicode));
            Assert.Equal(played, TimeAndCloudProgressManager.TotalTimePlayed());
            Assert.True(played >= 2f);

            string file = DataFile("Progress");
            File.WriteAllText(file, File.ReadAllText(file, Encoding.Unicode).Replace("DoorOpen\n1", "DoorOpen\n5"), Encoding.Unicode);
            Assert.Contains("DoorOpen\n5", File.ReadAllText(file, Encoding.Unicode));
            LoadChapter();
            Assert.Equal(0f, DoorOpen.Value);
            Assert.Equal(0f, ChestOpen.Value);
            Assert.Equal("Study", CurrentStage);
        }
    
        [Fact]
        public void AnUnsetCheckpointDiscardsTheProgressThatDependsOnIt()
        {
            Engine.Fresh();
            Profile("Anna");
            LoadChapter();
            DoorOpen.Value = 1;
            DoorOpen.Value = 0;
            ChestOpen.Value = 1;
            Application.Quit();
            LoadChapter();
            Assert.Equal(0f, ChestOpen.Value);

            ChestOpen.Value = 1;
            DoorOpen.Value = 1;
            LoadChapter();
            Assert.Equal(1f, ChestOpen.Value);
            Assert.Equal(1f, DoorOpen.Value);
        }
    
        /// <summary>The debug panel that the logging builds from its prefab: named controls, found by name, and the rows of the save list.</summary>
        static void RegisterDebugPanel()
        {
            Host.RegisterPrefab("UI/Logging/DebugPanel/Canvas", () =>
            {
                GameObject canvas = new GameObject("DebugCanvas", typeof(RectTransform), typeof(Canvas));
                foreach (string name in new[] { "Btn_ClearLogginText", "Btn_FilerLogginText", "Btn_HideLogginText", "DEBUGUI", "Btn_FPSCounter", "Btn_Save", "RemoveALL", "Btn_Load" })
                {
                    Add<Button>(name, canvas.transform);
                }
                foreach (string name in new[] { "Pnl_LogginText", "Pnl_Main", "Framerate Watcher" })
                {
                    Add<RectTransform>(name, canvas.transform);
                }
                Add<Text>("Txt_LoggingText", canvas.transform);
                Add<ScrollRect>("LogginTextScrollRect", canvas.transform);
                Add<InputField>("Inp_FilerLogginText", canvas.transform);
                Add<InputField>("Inp_SaveName", canvas.transform);
                Add<Slider>("Sld_ResDownScaling", canvas.transform);
                Add<RectTransform>("ElementOptions", Add<RectTransform>("LoadList", canvas.transform));
                return canvas;
            });
            Host.RegisterPrefab("UI/Logging/DebugPanel/Button", () => Add<Text>("Label", Add<Button>("Button", null).transform).transform.parent.gameObject);
            Host.RegisterPrefab("UI/Logging/DebugPanel/ButtonDel", () => new GameObject("ButtonDel", typeof(RectTransform), typeof(Button)));
            Host.RegisterPrefab("UI/Logging/DebugPanel/HorLayout", () => new GameObject("HorLayout", typeof(RectTransform)));
        }

        static void Press(string button)
        {
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void DebugPanelKeepsNamedSnapshotsOfTheChapterBlocksAndRemovesThem()
        {
            Engine.Fresh();
            Profile("Anna");
            RegisterDebugPanel();
            LoadChapter();
            DoorOpen.Value = 1;
            StageManager.Instance().SetNewStage(GameObject.Find("Study").GetComponent<StageControl>(), false, false, false);
            PersistenceManager.Instance().saveAllNeccesaryForSwitch();
            FENTATRA.House.Debugging.Logging logging = Object.FindObjectOfType<FENTATRA.House.Debugging.Logging>();
            logging.createUI();
            Press("Btn_Save");
            GameObject.Find("Inp_SaveName").GetComponent<InputField>().text = "Before the door";
            Press("Btn_Save");
            string saves = Path.Combine(ProfileManager.Instance().getCurrentProfilePath("saves"), "Chapter");
            Assert.Equal(new[] { "Beforethedoor_LastVisitedStage", "Beforethedoor_Progress" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(File.ReadAllText(DataFile("Progress")), File.ReadAllText(Path.Combine(saves, "Beforethedoor_Progress")));

            Press("Btn_Load");
            Transform rows = GameObject.Find("ElementOptions").transform;
            Assert.Equal(1, rows.childCount);
            Assert.Equal("Beforethedoor", rows.GetChild(0).GetComponentInChildren<Text>().text);
            rows.GetChild(0).GetChild(1).GetComponent<Button>().onClick.Invoke();
            Assert.Empty(Directory.GetFiles(saves));
        }
    }
}
