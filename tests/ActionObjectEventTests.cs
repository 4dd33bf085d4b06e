/*
 * Tests the event side of the action objects: a slider dragged through trigger and snap zones,
 * signal senders driven by clicks and drags, zone and sensor signals, observers that turn a
 * slider's or knob's phase into moves, turns, collider switches, a material float and other
 * objects' phases, and when an action object is on, held or let go. Each test calls
 * Engine.Fresh(), builds its scene in the callback given to Play, then drives the mouse through
 * the shared input helpers. It then checks positions or the strings gathered in Told.Events, where
 * order matters. The helpers here add a reflection setter for enum fields, a slider on a fixed
 * six-unit track and a click routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.InputControl;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Zones, observers, signals and activation around the action objects; the scene helpers are in ActionObjectTests.cs.
    public partial class ActionObjectTests
    {
        // A door that opens on a double click, as scenes subclass the double-click handler.
        public class DoubleClickDoor : SendSignalOnDoubleClickToReceiveSignal
        {
        }

        // Sets a serialized field of a private enum type by its value.
        static void SetEnum(object target, string field, int value)
        {
            // Starts at the runtime type and climbs the base types, because NonPublic with
            // DeclaredOnly finds a private field only on the class that declares it.
            Type type = target.GetType();
            System.Reflection.FieldInfo f = null;
            // The loop ends only when a field is found; a name that no class in the chain declares
            // climbs past System.Object, where type turns null and the next GetField call throws a
            // NullReferenceException.
            for (; f == null; type = type.BaseType)
            {
                f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            }
            // Enum.ToObject boxes the number as the field's own enum type, so the caller can give
            // the value as a plain integer.
            f.SetValue(target, Enum.ToObject(f.FieldType, value));
        }

        // A slider on the track from (-3, 0) to (3, 0).
        static SnapLinearBasicMovementActionObject Slider(Told stage, float x)
        {
            // The slider stands on y = 0 at the given x; the track is six units long, so x = -2.5
            // starts it half a unit in from the start point and x = -3 puts it right on it.
            SnapLinearBasicMovementActionObject slider = ActionObject<SnapLinearBasicMovementActionObject>("Slider", new Vector3(x, 0f, 0f), stage);
            slider.startPoint = Point("Start", new Vector3(-3f, 0f, 0f));
            slider.endPoint = Point("End", new Vector3(3f, 0f, 0f));
            return slider;
        }

        /// <summary>
        /// Each press and each release gets a frame of its own, and the 20-frame wait comes only
        /// after the loop, so with times = 2 the two clicks follow each other with no pause, as the
        /// door's double click needs.
        /// </summary>
        static void Click(Vector3 at, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Host.SetMouse(cam.WorldToScreenPoint(at), true);
                Host.RunFrame();
                Host.SetMouse(cam.WorldToScreenPoint(at), false);
                Host.RunFrame();
            }
            Host.RunFrames(20);
        }

        [Fact]
        public void ZonesTellTheObjectsThatPassThemAndPullTheOnesLetGoInside()
        {
            Engine.Fresh();
            SnapLinearBasicMovementActionObject slider = null;
            Told told = Play(stage =>
            {
                // The slider starts at x = -2.5 and is dragged past the end of its track, crossing
                // Gate at 0, the unlisted Elsewhere at 1 and the snap zone Notch at 2.
                slider = Slider(stage, -2.5f);
                Engine.Tell(slider, "zoneEventReceivers", stage, 7);
                // A second collider, behind the slider's own, that passes the gate after it.
                Box("Tail", new Vector3(-3.1f, 0f, 0f), new Vector3(0.2f, 1f, 1f)).transform.SetParent(slider.transform);
                BaseZone gate = Box("Gate", Vector3.zero, new Vector3(0.4f, 1f, 1f), "Zone").gameObject.AddComponent<TriggerZone>();
                // Elsewhere lies on the path but is not added to receiveZones, and the test
                // expects no event to name it.
                Box("Elsewhere", new Vector3(1f, 0f, 0f), new Vector3(0.4f, 1f, 1f), "Zone").gameObject.AddComponent<TriggerZone>();
                BaseZone notch = Box("Notch", new Vector3(2f, 0f, 0f), Vector3.one, "Zone").gameObject.AddComponent<SnapZone>();
                slider.receiveZones.AddRange(new[] { gate, notch });
            });

            // Pressed on the slider's own position, the pointer goes to the track end and just
            // past it before the release.
            Press(new Vector3(-2.5f, 0f, 0f));
            MoveTo(new Vector3(3f, 0f, 0f));
            Sweep(new Vector3(3.1f, 0f, 0f));
            Release();

            // Though let go at the track's end, the slider ends at the Notch centre, x = 2, so the
            // snap zone it was released inside has pulled it back.
            Near(new Vector3(2f, 0f, 0f), slider.transform.position);
            // The slider's handler hears the gate entry before the zone reports the slider, the
            // same for the exit, and only then come Notch's entry and the end of snapping.
            InOrder(told, "IEnterZoneHandlerActionObject Gate", "IEnterTriggerZone Gate Slider", "IExitZoneHandlerActionObject Gate",
                "IExitTriggerZone Gate Slider", "IEnterZoneHandlerActionObject Notch", "IEndSnappingHandlerActionObject Slider");
            Assert.DoesNotContain(told.Events, e => e.Contains("Elsewhere"));
            // The Tail collider crosses the gate after the slider, yet the gate exit reaches the
            // slider's handler just once.
            Assert.Single(told.Events, "IExitZoneHandlerActionObject Gate");
            // Snapping leaves the component enabled.
            Assert.True(slider.enabled);
        }

        [Fact]
        public void SignalsGoToTheStageOnClickPressReleaseAndDoubleClickButNotOnADrag()
        {
            Engine.Fresh();
            Told told = Play(stage =>
            {
                // Builds a sender that targets a stage: sendToCurrentStage = false together with
                // graphicalLogicHandler points the signal at this test's stage, not at whichever
                // stage is current.
                T Sender<T>(string name, Vector3 at, string signal) where T : AbstractSendSignal
                {
                    T sender = Box(name, at, Vector3.one).gameObject.AddComponent<T>();
                    sender.sendToCurrentStage = false;
                    sender.graphicalLogicHandler = stage;
                    sender.eventName = signal;
                    return sender;
                }
                Sender<SendSignalOnClick>("Bell", new Vector3(-2f, 0f, 0f), "ring");
                Sender<SendSignalOnClickDown>("Button", Vector3.zero, "press");
                Sender<SendSignalOnClickUp>("Lever", new Vector3(2f, 0f, 0f), "lift");
                SendSignalOnClickDownToReceiveSignal knocker = Box("Knocker", new Vector3(-2f, 2f, 0f), Vector3.one).gameObject.AddComponent<SendSignalOnClickDownToReceiveSignal>();
                // The receiver variants take their target GameObject and event name through
                // Host.SetField by field name; the target here is the stage's GameObject.
                Host.SetField(knocker, "IReceiveSignalHandler", stage.gameObject);
                Host.SetField(knocker, "eventName", "knock");
                DoubleClickDoor door = Box("Door", new Vector3(0f, 2f, 0f), Vector3.one).gameObject.AddComponent<DoubleClickDoor>();
                Host.SetField(door, "IReceiveSignalHandler", stage.gameObject);
                Host.SetField(door, "eventName", "open");
            });

            // A drag that starts on the Bell is not a click, and one click on the Door is not a
            // double click, so the list must still be empty.
            Drag(new Vector3(-2f, 0f, 0f), new Vector3(-2f, 1f, 0f));
            Click(new Vector3(0f, 2f, 0f));
            Assert.Empty(told.Events);

            // Each sender is clicked once in turn, then the Door twice in a row.
            Click(new Vector3(-2f, 0f, 0f));
            Click(Vector3.zero);
            Click(new Vector3(2f, 0f, 0f));
            Click(new Vector3(-2f, 2f, 0f));
            Click(new Vector3(0f, 2f, 0f), 2);

            // Exactly one signal per sender, in click order: the down and up senders each fire
            // once for a full click, and the Door's earlier single click added nothing.
            Assert.Equal(new[] { "ring", "press", "lift", "knock", "open" }, told.Events);
        }

        [Fact]
        public void ZoneSignalsTellTheStageWhatCameInAndWentOutAndSensorsIgnoreUnlistedColliders()
        {
            Engine.Fresh();
            SnapLinearBasicMovementActionObject slider = null;
            Told told = Play(stage =>
            {
                slider = Slider(stage, -2.5f);
                // Key and Tag are small children above and below the slider, parented with world
                // positions kept, so they ride along at y = 1 and y = -1.
                BoxCollider key = Box("Key", new Vector3(-2.5f, 1f, 0f), new Vector3(0.2f, 0.2f, 0.2f));
                key.transform.SetParent(slider.transform, true);
                // Key's sender gets no event name and reports to the stage through
                // graphicalLogicHandler.
                SendSignalOnTriggerZoneEnter keySignal = key.gameObject.AddComponent<SendSignalOnTriggerZoneEnter>();
                keySignal.sendToCurrentStage = false;
                keySignal.graphicalLogicHandler = stage;
                BoxCollider tag = Box("Tag", new Vector3(-2.5f, -1f, 0f), new Vector3(0.2f, 0.2f, 0.2f));
                tag.transform.SetParent(slider.transform, true);
                SendSignalOnTriggerZoneEnterToReceiveSignal tagSignal = tag.gameObject.AddComponent<SendSignalOnTriggerZoneEnterToReceiveSignal>();
                Host.SetField(tagSignal, "IReceiveSignalHandler", stage.gameObject);
                Host.SetField(tagSignal, "eventName", "tagged");
                // The gate is four units tall, enough to cover Key at y = 1 and Tag at y = -1 as
                // they cross x = 0.
                Box("Gate", Vector3.zero, new Vector3(0.4f, 4f, 1f), "Zone").gameObject.AddComponent<TriggerZone>();
                // The sensor at x = 1.5 is just as tall, so Key, Tag and the slider all pass
                // through it, but only the slider's own collider goes into reactOnColliders.
                BoxCollider sensor = Box("Sensor", new Vector3(1.5f, 0f, 0f), new Vector3(0.4f, 4f, 1f));
                sensor.isTrigger = true;
                SendSignalOnTriggerCollider sensorSignal = sensor.gameObject.AddComponent<SendSignalOnTriggerCollider>();
                Host.SetField(sensorSignal, "IReceiveSignalHandler", stage.gameObject);
                sensorSignal.reactOnColliders.Add(slider.GetComponent<Collider>());
            });

            Drag(new Vector3(-2.5f, 0f, 0f), new Vector3(3f, 0f, 0f));

            // Keeps the plain signal names and any event naming TriggerZone, dropping the other
            // strings that begin with I, so the handler events from the slider's drag stay out of
            // the comparison.
            string[] signals = told.Events.Where(e => !e.StartsWith("I") || e.Contains("TriggerZone")).ToArray();
            // Key's gate entry and exit, each followed by Tag's matching signal, then the sensor's
            // entry and exit once each: Key and Tag crossing the sensor add nothing.
            Assert.Equal(new[] { "IEnterTriggerZone Gate Key", "EnterZone tagged", "IExitTriggerZone Gate Key", "LeaveZone tagged", "EnterZone Sensor", "LeaveZone Sensor" }, signals);
        }

        [Fact]
        public void ObserversFollowTheSliderDoorsMoveWheelsTurnAndGratesSwitch()
        {
            Engine.Fresh();
            Transform door = null, wheel = null, counter = null, stuck = null;
            SnapLinearBasicMovementCustomDefinedActionObject drawer = null;
            BoxCollider grate = null;
            Material glow = Host.CreateAsset<Material>("Glow");
            Play(stage =>
            {
                SnapLinearBasicMovementActionObject slider = Slider(stage, -3f);
                slider.maxDistanceToStop = 0.05f;
                // The gauge gets the slider's start and end points and listens only to the moving
                // and end-moving events; every observer added through Serve follows what it
                // serves.
                DistancePointsAOObserver gauge = new GameObject("Gauge").AddComponent<DistancePointsAOObserver>();
                gauge.startPositionAO = slider.startPoint;
                gauge.endPositionAO = slider.endPoint;
                slider.eventReceivers.Add(new BaseActionObject.BasicEventReceivers(gauge.gameObject, BaseActionObject.BasicEvents.IMovingHandlerAction | BaseActionObject.BasicEvents.IEndMovingHandlerAction));
                // Adds an observer to the gauge; delta = true asks for the change of phase instead
                // of the phase itself, which the counter below uses.
                void Serve(BaseServeObserver observer, bool delta = false)
                {
                    gauge.serveObservers.Add(new BaseObserver.BaseServeObserverContainer { observer = observer, sendDeltaPhase = delta });
                }

                door = Point("Door", new Vector3(0f, 5f, 0f));
                ChangePositionServeObserver mover = door.gameObject.AddComponent<ChangePositionServeObserver>();
                mover.objectToMove = door;
                mover.startPosition = Point("Shut", new Vector3(0f, 5f, 0f));
                mover.endPosition = Point("Wide", new Vector3(4f, 5f, 0f));
                Serve(mover);

                // Stuck shares the door's points but has enabledObserver = false, and the last
                // check expects it never to have moved.
                stuck = Point("Stuck", new Vector3(0f, 7f, 0f));
                ChangePositionServeObserver off = stuck.gameObject.AddComponent<ChangePositionServeObserver>();
                off.objectToMove = stuck;
                off.startPosition = mover.startPosition;
                off.endPosition = mover.endPosition;
                off.enabledObserver = false;
                Serve(off);

                wheel = Point("Wheel", new Vector3(0f, -5f, 0f));
                ChangeRotationServeObserver turner = wheel.gameObject.AddComponent<ChangeRotationServeObserver>();
                Host.SetField(turner, "objectToRotate", wheel);
                // Rest keeps the identity rotation and Quarter is turned 90 degrees about z, so
                // the wheel's angle is phase × 90.
                Host.SetField(turner, "startRotation", Point("Rest", Vector3.zero));
                Transform quarter = Point("Quarter", Vector3.zero);
                quarter.rotation = Quaternion.Euler(0f, 0f, 90f);
                Host.SetField(turner, "endRotation", quarter);
                Serve(turner);

                grate = Box("Grate", new Vector3(0f, -7f, 0f), Vector3.one);
                ChangeColliderStateServeObserver switcher = grate.gameObject.AddComponent<ChangeColliderStateServeObserver>();
                Host.SetField(switcher, "collidersToEnable", new List<Collider> { grate });
                // The curve is 0 up to phase 0.25 and rises to 1 at phase 1: it gives 1/3 at phase
                // 0.5, where the test expects the grate on, and 0 at phase 0, where it expects it
                // off.
                Host.SetField(switcher, "modificationCurve", AnimationCurve.Linear(0.25f, 0f, 1f, 1f));
                Serve(switcher);

                MeshRenderer lamp = new GameObject("Lamp").AddComponent<MeshRenderer>();
                lamp.sharedMaterial = glow;
                ChangeFloatRenderServeObserver dimmer = lamp.gameObject.AddComponent<ChangeFloatRenderServeObserver>();
                Host.SetField(dimmer, "RendererToSet", lamp);
                // With maxValue 2 the lamp's material float reads 1 at phase 0.5.
                Host.SetField(dimmer, "maxValue", 2f);
                Serve(dimmer);

                drawer = ActionObject<SnapLinearBasicMovementCustomDefinedActionObject>("Drawer", new Vector3(-3f, -3f, 0f));
                drawer.startPoint = Point("DrawerIn", new Vector3(-3f, -3f, 0f));
                drawer.endPoint = Point("DrawerOut", new Vector3(3f, -3f, 0f));
                ChangePhaseServerAOObserver puller = drawer.gameObject.AddComponent<ChangePhaseServerAOObserver>();
                Host.SetField(puller, "objectsToSet", new List<BaseActionObject> { drawer });
                // The drawer's phase is half the slider's: phase 0.5 gives 0.25, which on the
                // drawer's six-unit track from x = -3 puts it at -1.5.
                Host.SetField(puller, "modificationCurve", AnimationCurve.Linear(0f, 0f, 1f, 0.5f));
                Serve(puller);

                counter = Point("Counter", new Vector3(0f, 9f, 0f));
                ChangeDeltaPositionServerObserver stepper = counter.gameObject.AddComponent<ChangeDeltaPositionServerObserver>();
                Host.SetField(stepper, "objectToTranslate", counter);
                Serve(stepper, true);
            });

            // The drag ends at x = 0.05, a phase of (0.05 + 3) / 6 ≈ 0.51, so the door lands near
            // 4 × 0.51 ≈ 2.03 and the drawer near -1.48, both inside the tolerances below.
            Drag(new Vector3(-3f, 0f, 0f), new Vector3(0.05f, 0f, 0f));
            Near(new Vector3(2f, 5f, 0f), door.position, 0.06f);
            // 45 degrees is half of the quarter turn.
            Near(new Vector3(0f, 0f, 45f), wheel.eulerAngles, 3f);
            Assert.True(grate.enabled);
            // Precision 1 compares to one decimal place.
            Assert.Equal(1f, glow.GetFloat("_Boost"), 1);
            Near(new Vector3(-1.5f, -3f, 0f), drawer.transform.position, 0.03f);
            // The counter takes only phase changes; it is checked again after the back drag and
            // must still be at x = 0.25.
            Near(new Vector3(0.25f, 9f, 0f), counter.position, 0.03f);

            // The second drag goes below the track start, so the slider stops at x = -3, phase 0,
            // and every phase-driven observer returns to its start.
            Drag(new Vector3(0f, 0f, 0f), new Vector3(-3.5f, 0f, 0f));
            Near(new Vector3(0f, 5f, 0f), door.position, 0.06f);
            Near(Vector3.zero, wheel.eulerAngles, 3f);
            Assert.False(grate.enabled);
            Near(new Vector3(-3f, -3f, 0f), drawer.transform.position, 0.03f);
            Near(new Vector3(0.25f, 9f, 0f), counter.position, 0.03f);
            // Exact equality: the disabled observer never touched Stuck.
            Assert.Equal(new Vector3(0f, 7f, 0f), stuck.position);
        }

        [Fact]
        public void KnobObserversTurnANeedleByPhaseAndSignalOnceTheTurnedAmountPassesTheTrigger()
        {
            Engine.Fresh();
            SnapNormalRotationActionObject knob = null, twin = null;
            Transform needle = null, gear = null;
            Told told = Play(stage =>
            {
                knob = Knob(stage);
                twin = ActionObject<SnapNormalRotationActionObject>("Twin", new Vector3(6f, 0f, 0f));
                twin.rotationInfo = knob.rotationInfo;
                RotationsAOObserver dial = new GameObject("Dial").AddComponent<RotationsAOObserver>();
                knob.eventReceivers.Add(new BaseActionObject.BasicEventReceivers(dial.gameObject, BaseActionObject.BasicEvents.IMovingHandlerAction
                    | BaseActionObject.BasicEvents.IEndMovingHandlerAction | BaseActionObject.BasicEvents.IInitializePotentialDragHandler));

                needle = Point("Needle", new Vector3(0f, 5f, 0f));
                ChangeAnglesServeObserver angles = needle.gameObject.AddComponent<ChangeAnglesServeObserver>();
                Host.SetField(angles, "endingAngles", new Vector3(0f, 0f, 180f));
                Host.SetField(angles, "objectsToSet", new List<Transform> { needle });
                dial.serveObservers.Add(new BaseObserver.BaseServeObserverContainer { observer = angles });
                ChangeRotationByPhaseServeAOObserver follower = twin.gameObject.AddComponent<ChangeRotationByPhaseServeAOObserver>();
                Host.SetField(follower, "objectsToSet", new List<SnapNormalRotationActionObject> { twin });
                dial.serveObservers.Add(new BaseObserver.BaseServeObserverContainer { observer = follower });

                gear = Point("Gear", new Vector3(0f, -5f, 0f));
                ChangeDeltaRotationServeObserver winder = gear.gameObject.AddComponent<ChangeDeltaRotationServeObserver>();
                Host.SetField(winder, "objectToRotate", gear);
                SetEnum(winder, "axisOfRotation", 2);
                Host.SetField(winder, "speed", 100f);
                Host.SetField(winder, "triggerValue", 60f);
                Host.SetField(winder, "logicHandler", stage);
                Host.SetField(winder, "signalValue", "wound");
                dial.serveObservers.Add(new BaseObserver.BaseServeObserverContainer { observer = winder, sendDeltaPhase = true });
            });

            Press(new Vector3(1f, 0f, 0f));
            MoveTo(new Vector3(0.8f, 0.6f, 0f));
            // A press at (1, 0) moved to (0.8, 0.6) is a turn of atan2(0.6, 0.8) ≈ 36.9 degrees
            // about the origin, inside the range asserted next.
            float turned = knob.SignedTotalDeltaAngle;
            Assert.InRange(turned, 30f, 40f);
            // The needle reaches 180 degrees over the full 90-degree turn asserted at the end, so
            // it shows twice the knob's angle, about 73.7 for 36.9.
            Near(new Vector3(0f, 0f, turned * 2f), needle.localEulerAngles, 0.5f);
            // The twin shares the knob's rotationInfo and takes its phase from the dial, so its
            // total angle matches to two decimal places.
            Assert.Equal(turned, twin.SignedTotalDeltaAngle, 2);
            Near(new Vector3(0f, 0f, turned), twin.transform.eulerAngles, 0.5f);
            // The winder turns by delta phase times speed: 36.9 / 90 × 100 ≈ 41 degrees, below its
            // trigger of 60, so no signal yet.
            Near(new Vector3(0f, 0f, turned / 90f * 100f), gear.eulerAngles, 0.5f);
            Assert.DoesNotContain("wound", told.Events);

            // Moving to (0, 1) completes the 90-degree turn; the winder's amount reaches 100, past
            // 60, and "wound" is sent.
            MoveTo(new Vector3(0f, 1f, 0f));
            Release();

            Assert.Equal(90f, knob.SignedTotalDeltaAngle);
            Near(new Vector3(0f, 0f, 180f), needle.localEulerAngles, 0.5f);
            Assert.Contains("wound", told.Events);
        }

        [Fact]
        public void ActionObjectSwitchesItselfOffAtRestAndOnlyAPressOnItselfWakesIt()
        {
            Engine.Fresh();
            SnapLinearBasicMovementActionObject slider = null;
            Play(stage =>
            {
                slider = Slider(stage, -2f);
                // disableObjectOnAwake switches the slider off before any input, as the first
                // assert checks.
                Host.SetField(slider, "disableObjectOnAwake", true);
                // A small child box set off from the slider's centre, where the first drag begins.
                Box("Knob", new Vector3(-2f, 0.4f, -0.6f), new Vector3(0.3f, 0.3f, 0.3f)).transform.SetParent(slider.transform, true);
            });
            Assert.False(slider.enabled);

            // A drag from the child box neither wakes nor moves the slider.
            Drag(new Vector3(-2f, 0.4f, -0.6f), new Vector3(1f, 0.4f, -0.6f));
            Assert.False(slider.enabled);
            Near(new Vector3(-2f, 0f, 0f), slider.transform.position);

            // A press on the slider's own collider enables it at once.
            Press(new Vector3(-2f, -0.2f, 0f));
            Assert.True(slider.enabled);
            MoveTo(new Vector3(1f, -0.2f, 0f));
            Release();

            Near(new Vector3(0.5f, 0f, 0f), slider.transform.position, 0.08f);
            // With nobody holding it, the slider must switch itself off again within 200 frames.
            Assert.True(Host.RunUntil(() => !slider.enabled, 200));
        }

        [Fact]
        public void APressOnAChildColliderThatTheObjectRefusesLeavesItFreeForTheNextPress()
        {
            Engine.Fresh();
            SnapLinearBasicMovementActionObject slider = null;
            Play(stage =>
            {
                slider = Slider(stage, -2f);
                Box("Knob", new Vector3(-2f, 0.4f, -0.6f), new Vector3(0.3f, 0.3f, 0.3f)).transform.SetParent(slider.transform, true);
            });
            // Without disableObjectOnAwake, the drag from the child box still leaves the slider
            // where it was.
            Drag(new Vector3(-2f, 0.4f, -0.6f), new Vector3(1f, 0.4f, -0.6f));
            Near(new Vector3(-2f, 0f, 0f), slider.transform.position);

            // The refused press does not keep the slider busy: the next press on its own collider
            // takes control.
            Press(new Vector3(-2f, -0.2f, 0f));
            MoveTo(new Vector3(1f, -0.2f, 0f));
            Assert.True(slider.ControlByUser);
            Release();
        }

        [Fact]
        public void RaycasterHandsNoObjectToThePointerWhileInputIsLockedAndLetsGoOfAllForAStageZoom()
        {
            Engine.Fresh();
            SnapLinearBasicMovementActionObject slider = null;
            Play(stage =>
            {
                slider = Slider(stage, -2f);
                // A 20 × 20 board at z = 0.6 serves as the input area of the slider's
                // InputAreaGroup.
                BoxCollider board = Box("Board", new Vector3(0f, 0f, 0.6f), new Vector3(20f, 20f, 0.1f));
                SimpleInputArea area = board.gameObject.AddComponent<SimpleInputArea>();
                area.InputAreaColliders.Add(board);
                slider.gameArea = board.gameObject.AddComponent<InputAreaGroup>();
                slider.gameArea.AllInputAreas.Add(area);
            });
            // With the Input flag locked, the drag below must leave the slider at x = -2.
            MonoSingleton<LogicControllerManager>.Instance().lockControl(LogicControllerManager.GameControlingFlagsEnum.Input);

            Drag(new Vector3(-2f, 0f, 0f), new Vector3(1f, 0f, 0f));
            Near(new Vector3(-2f, 0f, 0f), slider.transform.position);

            // Unlocking before the next press gives input back, and the raycaster then reports an
            // action object under control.
            MonoSingleton<LogicControllerManager>.Instance().unlockControl(LogicControllerManager.GameControlingFlagsEnum.Input);
            Press(new Vector3(-2f, 0f, 0f));
            MoveTo(new Vector3(0f, 0f, 0f));
            Assert.True(slider.ControlByUser);
            Assert.True(PhysicRaycasterSingleton<PhysicRayCaster>.Instance().isAOUnderControl());

            // The stage-zoom release drops control at once, so the rest of the drag and the
            // release leave the slider where it was let go, and nothing is under control
            // afterwards.
            PhysicRaycasterSingleton<PhysicRayCaster>.Instance().ReleaseAllAOsForInStageZoom();
            Assert.False(slider.ControlByUser);
            Vector3 let = slider.transform.position;
            MoveTo(new Vector3(2f, 0f, 0f));
            Release();
            Near(let, slider.transform.position);
            Assert.False(PhysicRaycasterSingleton<PhysicRayCaster>.Instance().isAOUnderControl());
        }
    }
}
