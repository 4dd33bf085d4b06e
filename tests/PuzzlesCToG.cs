using System;
using System.Collections.Generic;
using System.Linq;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Graphs.Logic;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.MiniGames;
using FENTATRA.House.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Puzzles CorridorXRAYGateMiniGame to GateCircleMiniGame: each is built as its chapter scene holds it, entered through
    // its stage's graph (stageEnter runs the MiniGame node), played with pointer drags, and heard through its stage's graph.
    public partial class PuzzlesCToG
    {
        static StageControl stage;
        static readonly Dictionary<string, ValueNode> heard = new Dictionary<string, ValueNode>();

        // The chapter scene with the puzzle's stage, whose graphs enter the puzzle on stageEnter and note each signal
        // (MGFinished and the others named); setup sets the puzzle's fields and builds its pieces before it wakes.
        static T Puzzle<T>(Action<T> setup, params string[] signals) where T : BaseMiniGame
        {
            Engine.GameScene();
            ObjectID id = Engine.ObjectId(typeof(T).Name);
            var graphs = new List<LogicGraph> { Engine.EnterMiniGameOnStageEnter(id) };
            heard.Clear();
            foreach (string signal in signals.Prepend("MGFinished"))
            {
                graphs.Add(Engine.SetOnSignal(signal, out ValueNode node));
                heard[signal] = node;
            }
            stage = Engine.AddStage("Puzzle", Vector3.zero, graphs.ToArray());
            return Engine.Spawn<T>(typeof(T).Name, g =>
            {
                g.gameObject.AddComponent<IdentifiableComponent>().CompID = id;
                Host.SetField(g, "IReceiveSignalHandler", stage.gameObject);
                setup(g);
            });
        }

        static bool Heard(string signal = "MGFinished")
        {
            return heard[signal].Value == 1f;
        }

        static void Enter()
        {
            Engine.EnterStage(stage);
        }

        // An action object with a unit box collider, no gravity, an input plane through it facing the camera, and the
        // receiver told all its events, as the scene wires them.
        static T Piece<T>(string name, Vector3 at, Component receiver, Action<T> setup = null) where T : BaseActionObject
        {
            return Engine.Spawn<T>(name, ao =>
            {
                ao.gameObject.layer = LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER);
                ao.gameObject.AddComponent<BoxCollider>();
                ao.GetComponent<Rigidbody>().useGravity = false;
                GameObject area = new GameObject(name + " area");
                area.SetActive(false);
                area.transform.position = at;
                area.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
                ao.gameArea = area.AddComponent<InputAreaGroup>();
                ao.gameArea.AllInputAreas.Add(area.AddComponent<InfiniteInputArea>());
                area.SetActive(true);
                Tell(ao, receiver);
                setup?.Invoke(ao);
            }, null, at);
        }

        // Tells the receiver all the events of the action object.
        static void Tell(BaseActionObject ao, Component receiver)
        {
            Engine.Add(ao, "eventReceivers", new { receiver = receiver.gameObject, receiveEvents = (BaseActionObject.BasicEvents)1023 });
            if (ao is BaseTriggerSnapActionObject)
            {
                Engine.Add(ao, "snapEventReceivers", new { receiver = receiver.gameObject, receiveEvents = (BaseTriggerSnapActionObject.SnapEvents)3 });
            }
            if (ao is BaseCustomTriggerZoneActionObject)
            {
                Engine.Add(ao, "triggerEventReceiver", new { receiver = receiver.gameObject, triggerEvents = (BaseCustomTriggerZoneActionObject.TriggerEvents)7 });
            }
        }

        // A ring turning about the view axis between -360 and 360 degrees, snapping to every multiple of step; setup
        // sets more before it wakes.
        static SnapNormalRotationActionObject Ring(string name, Vector3 at, Component receiver, float step = 90f, Action<SnapNormalRotationActionObject> setup = null)
        {
            return Piece<SnapNormalRotationActionObject>(name, at, receiver, r =>
            {
                r.rotationInfo = new SnapNormalRotationActionObject.RotationInfo { startAngle = -360f, endAngle = 360f, rotationAxis = SnapNormalRotationActionObject.RotatingVector.Forward };
                for (float a = -360f; a <= 360f; a += step)
                {
                    Engine.Add(r, "snapsInfo", new { RangeDown = step / 2f, snapAngle = a, RangeUp = step / 2f });
                }
                setup?.Invoke(r);
            });
        }

        // A slider between two points that follows the pointer to 0.05 units, with evenly spaced stops, one for each zone
        // named (null: none): each stop snaps the slider from halfway to its neighbours and sends its trigger zone within a
        // tenth of the track.
        static SnapLinearBasicMovementCustomDefinedActionObject Slider(string name, Vector3 from, Vector3 to, Component receiver, params string[] zones)
        {
            return Piece<SnapLinearBasicMovementCustomDefinedActionObject>(name, from, receiver, s =>
            {
                s.startPoint = PuzzleRig.Mark(name + " start", from);
                s.endPoint = PuzzleRig.Mark(name + " end", to);
                s.maxDistanceToStop = 0.05f;
                float window = 0.5f / (zones.Length - 1);
                for (int i = 0; i < zones.Length; i++)
                {
                    float phase = i / (zones.Length - 1f);
                    Engine.Add(s, "snapsInfo", new { snapLeft = window, snapPoint = phase, snapRight = window });
                    if (zones[i] != null)
                    {
                        Engine.Add(s, "triggerInfo", new { triggerLeft = 0.1f, triggerPoint = phase, triggerRight = 0.1f, triggerZone = zones[i] });
                    }
                }
            });
        }

        // Presses the left button on path(0), moves the pointer along the path, holds it there (as long as the move if
        // hold is not given) and lets go.
        static void Drag(Func<float, Vector3> path, int frames = 30, int hold = -1)
        {
            Camera cam = Engine.Scene.Camera;
            PuzzleRig.Press(cam.WorldToScreenPoint(path(0f)));
            PuzzleRig.Move(frames, i => cam.WorldToScreenPoint(path(i / (float)frames)));
            Host.RunFrames(hold < 0 ? frames : hold);
            PuzzleRig.Release(Input.mousePosition);
        }

        // Grips the ring 0.4 units right of its centre and turns it by the angle (counterclockwise as the camera sees it).
        static void Turn(BaseActionObject ring, float degrees, int hold = -1)
        {
            Vector3 c = ring.transform.position;
            Drag(t => c + Quaternion.AngleAxis(degrees * t, Vector3.forward) * new Vector3(0.4f, 0f, 0f), Mathf.CeilToInt(Mathf.Abs(degrees) / 3f), hold);
        }

        // Grips the piece at its centre and drags it to the point.
        static void Slide(BaseActionObject piece, Vector3 to)
        {
            Vector3 from = piece.transform.position;
            Drag(t => Vector3.Lerp(from, to, t), 40);
        }

        // The corridor's puzzle, seen first from the hall, a stage in front of it that also hears MGFinished.
        static CorridorXRAYGateMiniGame Corridor(out SnapLinearBasicMovementCustomDefinedActionObject main, out SnapLinearBasicMovementCustomDefinedActionObject side, out ValueNode hallHeard)
        {
            SnapLinearBasicMovementCustomDefinedActionObject m = null, d = null;
            CorridorXRAYGateMiniGame game = Puzzle<CorridorXRAYGateMiniGame>(g =>
            {
                Host.SetField(g, "mainSlider", m = Slider("Main", new Vector3(-1.2f, 0.8f, 0f), new Vector3(1.2f, 0.8f, 0f), g, null, "Open"));
                d = Slider("Side", new Vector3(-1.2f, -0.8f, 0f), new Vector3(1.2f, -0.8f, 0f), g, null, null);
                Host.SetField(g, "sliders", new List<SnapLinearBasicMovementCustomDefinedActionObject> { d });
                Host.SetField(g, "collisionColliders", new List<Collider> { Engine.Spawn<BoxCollider>("Bars", null, null, new Vector3(0f, 0f, 5f)) });
            });
            StageControl hall = Engine.AddStage("Hall", new Vector3(0f, 0f, 1f), Engine.SetOnSignal("MGFinished", out hallHeard));
            Engine.Link(hall, stage);
            Engine.EnterStage(hall);
            main = m;
            side = d;
            return game;
        }

        [Fact]
        public void CorridorXRAYGateFinishesWhenItsSliderReachesTheZoneWhileItIsPlayed()
        {
            Engine.Fresh();
            CorridorXRAYGateMiniGame game = Corridor(out var main, out var side, out ValueNode hallHeard);
            Slide(main, new Vector3(1.2f, 0.8f, 0f));
            Assert.Equal(1f, main.GetPhaseofAOFromStartToEnd());
            Assert.Equal(0f, hallHeard.Value);
            Slide(main, new Vector3(-1.2f, 0.8f, 0f));
            Enter();
            Slide(side, new Vector3(1.2f, -0.8f, 0f));
            Assert.False(Heard());
            Slide(main, new Vector3(1.2f, 0.8f, 0f));
            Assert.True(Heard());
            Assert.False(game.InMiniGame);
            Assert.False(side.GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("Bars").GetComponent<Collider>().enabled);
        }

        [Fact]
        public void CorridorXRAYGateRebuildsTheSnapsOnEntryForTrackEndsMovedMeanwhile()
        {
            Engine.Fresh();
            Corridor(out var main, out var side, out _);
            Slide(side, new Vector3(1.2f, -0.8f, 0f));
            side.endPoint.position = new Vector3(0.8f, -0.8f, 0f);
            Enter();
            Slide(side, new Vector3(-1.2f, -0.8f, 0f));
            Slide(side, new Vector3(0.8f, -0.8f, 0f));
            Assert.Equal(0.8f, side.transform.position.x, 3);
        }

        // The cage's ring and two cubes on their places far behind it, each with two targets; the cubes rest where they are
        // put (kinematic), as the stand-in's physics has no contacts to hold them in the tilted cage.
        static CubePhysicMiniGameBirdCage Cage(out SnapNormalRotationActionObject ring, out Transform a, out Transform b)
        {
            SnapNormalRotationActionObject r = null;
            Transform[] cubes = new Transform[2];
            CubePhysicMiniGameBirdCage game = Puzzle<CubePhysicMiniGameBirdCage>(g =>
            {
                Host.SetField(g, "mainRotationObject", r = Ring("Cage", Vector3.zero, g));
                Host.SetField(g, "finishDistance", 0.5f);
                for (int i = 0; i < 2; i++)
                {
                    cubes[i] = Engine.Spawn<BoxCollider>("Cube" + i, null, null, new Vector3(i * 4f, 5f, 10f)).transform;
                    cubes[i].gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    Engine.Add(g, "cubes", new { collider = cubes[i].GetComponent<Collider>(), finishPosition = Engine.Spawn<Transform>("First" + i, null, null, new Vector3(i * 4f, 0f, 10f)), finishPosition2 = Engine.Spawn<Transform>("Second" + i, null, null, new Vector3(i * 4f, 2f, 10f)) });
                }
            });
            ring = r;
            a = cubes[0];
            b = cubes[1];
            return game;
        }

        [Fact]
        public void CubePhysicBirdCageFinishesWhenAllCubesSitOnTheSameSetOfTargets()
        {
            Engine.Fresh();
            Cage(out var ring, out Transform a, out Transform b);
            Enter();
            Assert.True(a.GetComponent<Rigidbody>().useGravity);
            a.position = new Vector3(0f, 0f, 10f);
            b.position = new Vector3(4f, 2f, 10f);
            Turn(ring, 90f);
            Assert.False(Heard());
            b.position = new Vector3(4f, 0.3f, 10f);
            Turn(ring, 90f);
            Assert.True(Heard());
        }

        [Fact]
        public void CubePhysicBirdCageTakesTheSecondSetAndTheFinishDistanceItself()
        {
            Engine.Fresh();
            Cage(out var ring, out Transform a, out Transform b);
            Enter();
            a.position = new Vector3(0f, 2.5f, 10f);
            b.position = new Vector3(4f, 2f, 10f);
            Turn(ring, -90f);
            Assert.True(Heard());
        }

        // The gate's wheel turns from 0 to 180 degrees; an observer of the wheel moves the root that carries the gate
        // while the wheel is dragged, from x 0 to x 1, so the gate reaches its end, 0.005 off, at 180 degrees.
        static EntranceGateMinigame Gate(out SnapNormalRotationActionObject wheel, out Rigidbody gate)
        {
            SnapNormalRotationActionObject w = null;
            Rigidbody r = null;
            EntranceGateMinigame game = Puzzle<EntranceGateMinigame>(g =>
            {
                g.RootOfAllMGParts = new GameObject("Parts").transform;
                g.RootMGPart = new GameObject("Part").transform;
                g.RootMGPart.SetParent(g.RootOfAllMGParts, false);
                g.RootMovedByMainObserver = new GameObject("Moved").transform;
                r = Engine.Spawn<BoxCollider>("Gate", null, g.RootMGPart, new Vector3(-1f, -1.2f, 2f)).gameObject.AddComponent<Rigidbody>();
                r.useGravity = false;
                r.isKinematic = true;
                g.MainRigidBody = r;
                g.Rigidbodies.Add(r);
                g.EndPosition = Engine.Spawn<Transform>("End", null, g.RootOfAllMGParts, new Vector3(0.005f, -1.2f, 2f));
                var mover = Engine.Spawn<ChangePositionServeObserver>("Mover", m =>
                {
                    m.objectToMove = g.RootMovedByMainObserver;
                    m.startPosition = Engine.Spawn<Transform>("From");
                    m.endPosition = Engine.Spawn<Transform>("To", null, null, Vector3.right);
                });
                var observer = Engine.Spawn<RotationsAOObserver>("Observer", o => o.serveObservers.Add(new BaseObserver.BaseServeObserverContainer { observer = mover }));
                g.MainWheel = w = Ring("Wheel", new Vector3(0f, 0.6f, 0f), g, 90f, k =>
                {
                    k.rotationInfo.startAngle = 0f;
                    k.rotationInfo.endAngle = 180f;
                    Tell(k, observer);
                });
            }, "MgLock");
            wheel = w;
            gate = r;
            return game;
        }

        [Fact]
        public void EntranceGateLocksAndFinishesWhenTheWheelBringsTheGateToItsEnd()
        {
            Engine.Fresh();
            EntranceGateMinigame game = Gate(out var wheel, out Rigidbody gate);
            Enter();
            Turn(wheel, 90f);
            Assert.Equal(-0.5f, gate.position.x, 3);
            Assert.False(Heard("MgLock"));
            Assert.False(Heard());
            Turn(wheel, 90f);
            Assert.True(Heard("MgLock"));
            Assert.True(Heard());
            Assert.Equal(game.EndPosition.localPosition, gate.transform.localPosition);
            Assert.Equal(game.RootOfAllMGParts, gate.transform.parent.parent);
            Assert.True(gate.isKinematic);
            Assert.False(wheel.GetComponent<Collider>().enabled);
        }

        // The crossbow below the camera shooting along +z at a wine jug (or jugs, a unit apart, in line), with one jug
        // more on the shelf, ten arrows in its magazine, a lever that shoots while it is held in its Shoot zone and one
        // that loads the crossbow in its Load zone (the stage's graph then sets the loaded value, as LOADED_CROSSBOW's graph does).
        static List<Transform> arrows;

        static CrossBowMiniGame CrossBow(ValueNode magazine, ValueNode barrel, out SnapNormalRotationActionObject lever, out SnapNormalRotationActionObject loader, int jugsInLine = 1)
        {
            SnapNormalRotationActionObject l = null, k = null;
            CrossBowMiniGame game = Puzzle<CrossBowMiniGame>(g =>
            {
                Host.SetField(g, "mainLever", l = Ring("Lever", new Vector3(-1.2f, 0.8f, 0f), g, 360f, r => Engine.Add(r, "triggerInfo", new { RangeDown = 10f, triggerAngle = 90f, RangeUp = 10f, triggerZone = "Shoot" })));
                Host.SetField(g, "leverToLoad", k = Ring("Loader", new Vector3(1.2f, 0.8f, 0f), g, 360f, r => Engine.Add(r, "triggerInfo", new { RangeDown = 10f, triggerAngle = 90f, RangeUp = 10f, triggerZone = "Load" })));
                Host.SetField(g, "crossBowLoaded", heard["LOADED_CROSSBOW"]);
                Host.SetField(g, "magazinePlaced", magazine);
                Transform yaw = Engine.Spawn<Transform>("Yaw", null, null, new Vector3(0f, -1f, 0f));
                Transform pitch = Engine.Spawn<Transform>("Pitch", null, yaw, yaw.position);
                Host.SetField(g, "crossBowHorizontalAxis", yaw);
                Host.SetField(g, "crossBowVerticalAxis", pitch);
                Host.SetField(g, "parentArrow", Engine.Spawn<Transform>("Bolt", null, pitch, yaw.position));
                Host.SetField(g, "offsetCircle", 0f);
                Host.SetField(g, "tmpPoint", Engine.Spawn<Transform>("Aim"));
                Host.SetField(g, "zoomPoint", Engine.Spawn<Transform>("Zoom", null, null, new Vector3(0f, -1f, 5f)));
                Host.SetField(g, "crosbowAnimator", Engine.Spawn<Animator>("Crossbow"));
                Host.SetField(g, "crossbowCounter", Engine.Spawn<Transform>("Counter"));
                Host.SetField(g, "crossbowMagazineHelper", Engine.Spawn<Transform>("Magazine"));
                Host.SetField(g, "prefabArrow", new GameObject("Arrow"));
                Host.SetField(g, "arrows", arrows = Enumerable.Range(0, 10).Select(i => Engine.Spawn<Transform>("Arrow" + i)).ToList());
                Host.SetField(g, "enviromentHitColliders", new List<Collider> { Engine.Spawn<BoxCollider>("Wall", null, null, new Vector3(0f, 0f, 20f)) });
                for (int i = 0; i < jugsInLine; i++)
                {
                    BoxCollider jug = Engine.Spawn<BoxCollider>("Jug" + i, null, null, new Vector3(0f, -1f, 3f + i));
                    jug.gameObject.layer = LayerMask.NameToLayer(Layers.CUSTOM_MINIGAME_LAYER);
                    Engine.Add(g, "wineJugs", new { hitCollider = jug, animWig = Engine.Spawn<Animator>("Wine"), activateTransform = Engine.Spawn<Transform>("Spilled" + i), barelValueNode = barrel });
                }
                Host.SetField(g, "wineJugsPresent", Enumerable.Range(0, jugsInLine + 1).Select(i => Engine.Spawn<Transform>("JugOnShelf" + i)).ToList());
            }, "LOADED_CROSSBOW", "BBT_NOT_LOADED", "BBT_NOT_ARROWS", "LAST_SHOT");
            lever = l;
            loader = k;
            return game;
        }

        [Fact]
        public void CrossBowLoadedAndFedShootsTenArrowsWhileItsLeverIsHeld()
        {
            Engine.Fresh();
            ValueNode magazine = ScriptableObject.CreateInstance<ValueNode>(), barrel = ScriptableObject.CreateInstance<ValueNode>();
            CrossBow(magazine, barrel, out var lever, out var loader);
            Enter();
            Turn(loader, 90f);
            Assert.True(Heard("LOADED_CROSSBOW"));
            magazine.Value = 1f;
            Turn(lever, 90f, 200);
            Assert.True(Heard("LAST_SHOT"));
            Assert.Equal(1f, barrel.Value);
            Assert.Null(GameObject.Find("JugOnShelf0"));
            Assert.NotNull(GameObject.Find("JugOnShelf1"));
            Assert.All(arrows, a => Assert.False(a.gameObject.activeSelf));
            Assert.Equal(0f, lever.SignedTotalDeltaAngle);
        }

        [Fact]
        public void CrossBowBreaksTwoJugsInLineAndCountsEachOnce()
        {
            Engine.Fresh();
            ValueNode magazine = ScriptableObject.CreateInstance<ValueNode>();
            CrossBow(magazine, ScriptableObject.CreateInstance<ValueNode>(), out var lever, out var loader, 2);
            Enter();
            Turn(loader, 90f);
            magazine.Value = 1f;
            Turn(lever, 90f, 200);
            Assert.True(Heard("LAST_SHOT"));
            Assert.Null(GameObject.Find("Jug0"));
            Assert.Null(GameObject.Find("Jug1"));
            Assert.Null(GameObject.Find("JugOnShelf1"));
            Assert.NotNull(GameObject.Find("JugOnShelf2"));
        }

        [Fact]
        public void CrossBowRefusesTheLeverUnloadedOrUnfedAndStopsWhenTheLeverIsLetGo()
        {
            Engine.Fresh();
            ValueNode magazine = ScriptableObject.CreateInstance<ValueNode>();
            CrossBow(magazine, ScriptableObject.CreateInstance<ValueNode>(), out var lever, out var loader);
            Enter();
            Turn(lever, 90f);
            Assert.True(Heard("BBT_NOT_LOADED"));
            Assert.Equal(0f, lever.SignedTotalDeltaAngle);
            Turn(loader, 90f);
            Turn(lever, 90f);
            Assert.True(Heard("BBT_NOT_ARROWS"));
            magazine.Value = 1f;
            Turn(lever, 90f, 20);
            Host.RunSeconds(1f);
            Assert.False(arrows[0].gameObject.activeSelf);
            Assert.True(arrows[9].gameObject.activeSelf);
            Assert.False(Heard("LAST_SHOT"));
        }
    }
}
