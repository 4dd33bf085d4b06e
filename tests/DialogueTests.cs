/*
 * Tests dialogues, hold-to-skip and the chronicle through the game's managers and stage logic.
 * BuildDialogue makes a speaker with an AudioSource and LipSync, a two-part dialogue with 2-second
 * voices, the dialogue manager with 0.5-second opening and closing clips, the skip panel and fill,
 * and hall logic for Talk, TalkDone, TalkSkippable and SkipTalk. BuildChronicle makes a Kronika
 * with nine scenes, arrows and a registered page prefab. Each test calls Engine.Fresh(), then
 * StartChapter with one builder, and advances game time through Host while checking subtitles,
 * voices and value nodes. The static fields carry what a builder made into the test.
 */
using System.Collections.Generic;
using FENTATRA.General.Language;
using FENTATRA.House.Core;
using FENTATRA.House.Core.CustomBehaviour;
using FENTATRA.House.Core.Graphs;
using FENTATRA.House.Core.Graphs.Logic;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Tools;
using RogoDigital.Lipsync;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Tests.Engine;
using DialogueOp = FENTATRA.House.Core.Graphs.Logic.Dialogue.DialogueOperationEnum;

namespace Tests
{
    public class DialogueTests
    {
        static DialogueDescriptor Talk;
        static AudioSource Voice;
        /// <summary>
        /// Set by both builders, to Talked in BuildDialogue and to ChronicleSeen in BuildChronicle,
        /// so it holds whichever node the last builder made.
        /// </summary>
        static ValueNode Talked;
        static Image SkipFill, Left, Right;
        /// <summary>
        /// Kept so the chronicle test can swap the first scene's voice after the scenes are built.
        /// </summary>
        static List<Kronika.KronikaDescriptor> Chronicle;

        /// <summary>A speaker with a voice, a two-line dialogue, the subtitles panel and the hold-to-skip fill.</summary>
        static void BuildDialogue()
        {
            IdentifiableComponent speaker = Add<IdentifiableComponent>("Speaker", Scene.Stages, ObjectId("Speaker"));
            Voice = speaker.gameObject.AddComponent<AudioSource>();
            speaker.gameObject.AddComponent<LipSync>();
            Talk = Asset<DialogueDescriptor>("Talk");
            Talk.DialogueFinishedSignal = "TalkDone";
            // Each of the two parts gets its own LipSyncData with a 2-second clip named after its
            // line, and both speak through the Speaker's CompID.
            foreach (string line in new[] { "Hello", "Bye" })
            {
                LipSyncData voice = Asset<LipSyncData>(line);
                voice.clip = Clip<AudioClip>(line + "Voice", 2f);
                Talk.DialogueParts.Add(new DialogueDescriptor.DialoguePart { PartLocalKey = Key(line), lipSyncID = speaker.CompID, LipSyncData = voice });
            }
            DialogueManager dialogues = Add<DialogueManager>("Dialogues", null);
            Host.SetField(dialogues, "controlAnimator", Panel("Subtitles", Scene.Ui, Text("SubtitleText", Scene.Ui)));
            Host.SetField(dialogues, "DialogueOpeningAnimationClip", Clip<AnimationClip>("DialogueOpening", 0.5f));
            Host.SetField(dialogues, "DialogueClosingAnimationClip", Clip<AnimationClip>("DialogueClosing", 0.5f));
            // The skip panel's animator goes onto a SkippingManager on the managers object, and
            // the fill image with UISkippingDialogue shows the hold's progress.
            Host.SetField(Scene.Managers.AddComponent<SkippingManager>(), "controlAnimator", Panel("Skip", Scene.Ui));
            SkipFill = Add<Image>("SkipFill", Scene.Ui);
            SkipFill.gameObject.AddComponent<UISkippingDialogue>();

            Talked = Asset<ValueNode>("Talked");
            ValueNodeListForLogicNode talked = new ValueNodeListForLogicNode();
            talked.List.Add(Talked);
            StageControl hall = Scene.Hall;
            // Talk starts the dialogue; TalkDone, its finish signal, sets Talked to 1;
            // TalkSkippable turns skipping on with SkipTalk as its signal, then starts; SkipTalk
            // cancels and turns skipping off. The tests expect Talked to stay 0 after a cancel.
            On(hall, "Talk", Node<Dialogue>(new { dialogueOperation = DialogueOp.StartDialogue, dialogueDescriptor = Talk }));
            On(hall, "TalkDone", Node<ValueNodeManualValueSet>(new { value = 1f, valueNodeList = talked }));
            On(hall, "TalkSkippable", Node<SkippingEnable>(new { enable = true, signalEvent = "SkipTalk" }),
                Node<Dialogue>(new { dialogueOperation = DialogueOp.StartDialogue, dialogueDescriptor = Talk }));
            On(hall, "SkipTalk", Node<Dialogue>(new { dialogueOperation = DialogueOp.CancelDialogue }), Node<SkippingEnable>(new { enable = false }));
        }

        static void StartChapter(System.Action build)
        {
            Profile("Anna");
            Load(build);
        }

        static void Tap()
        {
            // Every tap lands on screen point (900, 500), the same point the hold checks press.
            Click(new Vector3(900, 500, 0));
        }

        [Fact]
        public void DialoguePlaysItsVoiceWithSubtitlesAndIsSkippedByAHoldWhereSkippingIsEnabled()
        {
            Engine.Fresh();
            StartChapter(BuildDialogue);
            DialogueManager dialogues = DialogueManager.Instance();
            TMP_Text subtitles = dialogues.ControlAnimator.UITexts[0].Text;
            StageManager.Instance().SendSignalToCurrentStage("Talk");
            // 0.6 seconds clears the 0.5-second opening clip, so the first part is on screen and
            // its voice is playing.
            Host.RunSeconds(0.6f);
            Assert.Equal("Hello", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);
            Assert.True(Voice.isPlaying);
            Assert.Equal("HelloVoice", Voice.clip.name);
            // At 1.6 seconds the subtitle is still being revealed: its first letter is fully
            // opaque while the last has alpha 0.
            Host.RunSeconds(1f);
            Color32[] letters = subtitles.textInfo.meshInfo[0].colors32;
            Assert.Equal(255, letters[0].a);
            Assert.Equal(0, letters[letters.Length - 1].a);
            // While the dialogue runs, moving between stages is locked.
            Assert.False(LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages));

            // The first tap fast-forwards the part: the text turns fully opaque and the voice
            // stops, but the part stays; only the second tap moves on to Bye.
            Tap();
            Assert.Equal(1f, subtitles.color.a);
            Assert.False(Voice.isPlaying);
            Host.RunFrames(2);
            Assert.Equal("Hello", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);
            Tap();
            Host.RunFrames(2);
            Assert.Equal("Bye", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);
            // 2.2 seconds outlasts the 2-second second voice; the tap then ends the dialogue,
            // TalkDone sets Talked to 1 and stage moves are allowed again.
            Host.RunSeconds(2.2f);
            Tap();
            Host.RunFrames(2);
            Assert.False(dialogues.DialogueInProgress);
            Assert.Equal(1f, Talked.Value);
            Assert.True(LogicControllerManager.Instance().CheckControl(LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages));

            // Reset so the skipped run can show that a skip does not send TalkDone.
            Talked.Value = 0;
            StageManager.Instance().SendSignalToCurrentStage("TalkSkippable");
            Host.RunSeconds(0.6f);
            Host.SetMouse(new Vector3(900, 500, 0), true);
            // After 1.8 seconds of holding, the fill stands at 0.5 to one decimal place; at that
            // rate 1.8 more seconds complete the skip.
            Host.RunSeconds(1.8f);
            Assert.True(SkipFill.gameObject.activeSelf);
            Assert.Equal(0.5f, SkipFill.fillAmount, 1);
            Host.RunSeconds(1.8f);
            Host.SetMouse(new Vector3(900, 500, 0), false);
            Host.RunFrames(2);
            // After the release the fill is hidden, the dialogue is over and Talked is still 0,
            // since SkipTalk cancels the dialogue.
            Assert.False(SkipFill.gameObject.activeSelf);
            Assert.False(dialogues.DialogueInProgress);
            Assert.Equal(0f, Talked.Value);
        }

        [Fact]
        public void ADialogueEndsWithoutALipSyncOnItsSpeakerAndACancelledReplayDoesNotFinish()
        {
            Engine.Fresh();
            StartChapter(BuildDialogue);
            DialogueManager dialogues = DialogueManager.Instance();
            // With the LipSync gone the speaker has only its AudioSource, and the dialogue must
            // still run through both parts.
            Object.DestroyImmediate(Voice.GetComponent<LipSync>());
            StageManager.Instance().SendSignalToCurrentStage("Talk");
            // 2.7 seconds covers the 0.5-second opening and the 2-second first voice, so one tap
            // moves on to Bye.
            Host.RunSeconds(2.7f);
            Tap();
            Host.RunSeconds(2.2f);
            Tap();
            Host.RunFrames(2);
            Assert.False(dialogues.DialogueInProgress);
            Assert.Equal(1f, Talked.Value);

            Talked.Value = 0;
            StageManager.Instance().SendSignalToCurrentStage("Talk");
            Host.RunSeconds(1f);
            // Cancelling through SkipTalk one second into the replay ends the dialogue without
            // TalkDone, so Talked stays 0.
            StageManager.Instance().SendSignalToCurrentStage("SkipTalk");
            Host.RunFrames(2);
            Assert.False(dialogues.DialogueInProgress);
            Assert.Equal(0f, Talked.Value);
        }
    
        /// <summary>The chronicle: nine scenes of video, voice and text, its arrows and the UI it moves under the canvas at start.</summary>
        static void BuildChronicle()
        {
            // The page prefab later fetched by Resources.Load under the same path: a RectTransform
            // with a HouseVideoPlayer and the KronikaText text under a VerticalLayoutGroup.
            Host.RegisterPrefab("UI/Kronika169", () =>
            {
                GameObject page = new GameObject("KronikaPage", typeof(RectTransform), typeof(HouseVideoPlayer));
                Text("KronikaText", Add<VerticalLayoutGroup>("Layout", page.transform).transform);
                return page;
            });
            Kronika kronika = Add<Kronika>("Kronika", null);
            Scene.Managers.AddComponent<UIPanelsManager>();
            GameObject ui = Add<RectTransform>("KronikaUI", null).gameObject;
            Add<RectTransform>("Content", ui.transform);
            // KronikaReparent is set to move KronikaUI under KronikaHolder; the chronicle test
            // finds it there before starting the chronicle.
            KronikaReparent reparent = kronika.gameObject.AddComponent<KronikaReparent>();
            Host.SetField(reparent, "SetThis", ui);
            Host.SetField(reparent, "UnderThis", Add<RectTransform>("KronikaHolder", Scene.Ui).gameObject);
            var scenes = Chronicle = new List<Kronika.KronikaDescriptor>();
            for (int i = 0; i < 9; i++)
            {
                KronikaDescriptorWithAudio voice = Asset<KronikaDescriptorWithAudio>("Voice" + i);
                // The first two voices last 1 second and the other seven 0.1 second, so the later
                // scenes hold little voice time within the chronicle test's frame limit.
                voice.audio = Clip<AudioClip>("Voice" + i, i < 2 ? 1f : 0.1f);
                scenes.Add(new Kronika.KronikaDescriptor
                {
                    kronikDescriptorAudi = new Kronika.KronikaDescriptorPart { currentKronDescriptor = voice },
                    videoClip = Host.CreateAsset<VideoClip>("Video" + i), sceneText = Key("Year" + i), mainMusic = "chronicle_M"
                });
            }
            Image right = Right = Add<Image>("RightArrow", Scene.Ui);
            Left = Add<Image>("LeftArrow", Scene.Ui);
            // The right arrow sits at screen point (1700, 540) and sends RightClick to the Kronika
            // object on a click down.
            right.transform.position = new Vector3(1700, 540, 0);
            FENTATRA.House.Core.InputControl.SendSignalOnClickDownToReceiveSignal click = right.gameObject.AddComponent<FENTATRA.House.Core.InputControl.SendSignalOnClickDownToReceiveSignal>();
            Host.SetField(click, "IReceiveSignalHandler", kronika.gameObject);
            Host.SetField(click, "eventName", "RightClick");
            // Settings of the Kronika written by field name: the scenes, the AudioSource used as
            // dabbingScene, the UI root, the arrows, the page prefab and 0.1-second fades.
            var fields = new Dictionary<string, object>
            {
                ["kronikaScenes"] = scenes, ["dabbingScene"] = kronika.gameObject.AddComponent<AudioSource>(), ["mainKronikaUI"] = ui,
                ["leftArrowRayCast"] = Left.transform, ["rightArrowRayCast"] = right.transform,
                ["leftArrowCA"] = Panel("LeftArrowPanel", Scene.Ui), ["rightArrowCA"] = Panel("RightArrowPanel", Scene.Ui),
                ["prefab169"] = Resources.Load<GameObject>("UI/Kronika169"), ["fadeInDuration"] = 0.1f, ["fadeOutDuration"] = 0.1f
            };
            foreach (var field in fields)
            {
                Host.SetField(kronika, field.Key, field.Value);
            }
            Talked = Asset<ValueNode>("ChronicleSeen");
            ValueNodeListForLogicNode seen = new ValueNodeListForLogicNode();
            seen.List.Add(Talked);
            // The chronicle test expects ChronicleSeen to turn 1 only after the chronicle has run
            // to its last scene.
            On(Scene.Hall, "SkipKronika", Node<ValueNodeManualValueSet>(new { value = 1f, valueNodeList = seen }));
        }

        [Fact]
        public void ChronicleShowsItsEntriesOneAfterAnotherAndTheArrowSkipsToTheNext()
        {
            Engine.Fresh();
            StartChapter(BuildChronicle);
            Kronika kronika = Object.FindObjectOfType<Kronika>();
            UISetterLanguage text = GameObject.Find("KronikaText").GetComponent<UISetterLanguage>();
            HouseVideoPlayer video = GameObject.Find("KronikaPage(Clone)").GetComponent<HouseVideoPlayer>();
            AudioSource voice = kronika.GetComponent<AudioSource>();
            Assert.Equal("KronikaHolder", GameObject.Find("KronikaUI").transform.parent.name);
            kronika.startKronika();
            // 0.7 seconds in, the first scene shows its text, video and playing voice.
            Host.RunSeconds(0.7f);
            Assert.Equal("Year0", text.LocalKey.LocalKey);
            Assert.Equal("Video0", video.GetComponent<VideoPlayer>().clip.name);
            Assert.Equal("Voice0", voice.clip.name);
            Assert.True(voice.isPlaying);

            // The voice's language changed in the pause menu: the new voice goes on where the old one was paused.
            Animator pauseAnimator = GameObject.Find("PausePanel").GetComponent<Animator>();
            pauseAnimator.Play("Closed");
            Host.RunSeconds(0.2f);
            PauseManager.Instance().Pause();
            KronikaDescriptorWithAudio czech = Asset<KronikaDescriptorWithAudio>("Voice0CZ");
            czech.audio = Clip<AudioClip>("Voice0CZ", 1f);
            Chronicle[0].kronikDescriptorAudi.currentKronDescriptor = czech;
            pauseAnimator.Play("Opened");
            Host.RunFrames(2);
            // The first scene's voice descriptor is swapped between the two Pause calls.
            PauseManager.Instance().Pause();
            pauseAnimator.Play("Closed");
            Host.RunFrames(3);
            Assert.Equal("Voice0CZ", voice.clip.name);
            Assert.True(voice.isPlaying);
            // This project's AudioSource resets time to 0 whenever its clip changes, so a time
            // above 0.2 means the chronicle set the position again after switching to the new
            // voice.
            Assert.True(voice.time > 0.2f, "resumed at " + voice.time);

            Host.RunSeconds(0.1f);
            // A tap on the first scene shows the right arrow only.
            Tap();
            Assert.True(Right.gameObject.activeSelf);
            Assert.False(Left.gameObject.activeSelf);
            Click(ScreenOf(Right));
            Host.RunSeconds(0.2f);
            Assert.Equal("Year1", text.LocalKey.LocalKey);
            Assert.Equal(0f, Talked.Value);
            // Within 1000 frames the chronicle reaches its ninth scene, Year8, and ChronicleSeen
            // turns 1.
            Assert.True(Host.RunUntil(() => Talked.Value == 1f, 1000));
            Assert.Equal("Year8", text.LocalKey.LocalKey);
        }
    
        [Fact]
        public void ADialogueRunsAloneAndIgnoresCancelFastForwardAndSkipWhereTheyAreNotAllowed()
        {
            Engine.Fresh();
            StartChapter(BuildDialogue);
            DialogueManager dialogues = DialogueManager.Instance();
            // Other has no parts and is started while Talk runs; the Hello check shows it does not
            // replace Talk.
            DialogueDescriptor other = Asset<DialogueDescriptor>("Other");
            dialogues.SetCanUseCancelDialogue(false);
            dialogues.SetCanUseFForContDialogue(false);
            dialogues.StartDialogue(Talk);
            dialogues.StartDialogue(other);
            Host.RunSeconds(0.6f);
            Assert.Equal("Hello", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);
            // With cancel and fast-forward turned off, neither the cancel nor the tap has any
            // effect: the voice keeps playing.
            dialogues.CancelDialogue();
            Tap();
            Assert.True(Voice.isPlaying);
            // Talk was started directly, without SkippingEnable, so a 3.5-second hold shows no
            // fill and does not end it; the part also stays on Hello though its 2-second voice is
            // over.
            Host.SetMouse(new Vector3(900, 500, 0), true);
            Host.RunSeconds(3.5f);
            Host.SetMouse(new Vector3(900, 500, 0), false);
            Host.RunFrames(2);
            Assert.True(dialogues.DialogueInProgress);
            Assert.False(SkipFill.gameObject.activeSelf);
            Assert.Equal("Hello", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);

            // With fast-forward allowed again, ContinueDialogue moves on to the second part.
            dialogues.SetCanUseFForContDialogue(true);
            dialogues.ContinueDialogue();
            Host.RunFrames(2);
            Assert.Equal("Bye", dialogues.ControlAnimator.UITexts[0].LocalKey.LocalKey);
        }
    }
}
