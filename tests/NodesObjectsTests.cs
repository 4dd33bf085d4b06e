/*
 * Tests for logic nodes that move, turn and light scene objects, and for note nodes. Each test
 * builds graphs with the partial class's On and Say helpers and Engine, places them in a room, and
 * spawns the target objects by id. It then fires a signal and advances time with Host.RunSeconds,
 * checking transforms, light values and the announcements collected in ear.Heard at set moments.
 */
using System;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using FENTATRA.House.Core;
using FENTATRA.House.Core.CustomBehaviour;
using FENTATRA.House.Core.Graphs.Logic;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Logic nodes of the categories Game_Object and Descriptive.</summary>
    public partial class NodesTests
    {
        /// <summary>
        /// The spawned object's CompID is Engine.ObjectId(name), which is the id that nodes receive
        /// in fields such as objectToMove, so this is how a node finds its target.
        /// </summary>
        static Transform Thing(string name, Vector3 position = default)
        {
            return Engine.Spawn<IdentifiableComponent>(name, c => c.CompID = Engine.ObjectId(name), null, position).transform;
        }

        /// <summary>A graph whose verifier starts all the nodes at once and says the signal when the last of them ends.</summary>
        static LogicGraph Together(string signal, float last, params BaseLogicNode[] nodes)
        {
            // The start node fans out to every given node in parallel.
            var on = On(signal);
            foreach (BaseLogicNode node in nodes)
            {
                Engine.Join(on, node);
            }
            // A GameObjectSimpleRotation with no target object, used only to wait `last` seconds
            // before the announcement. Its timing does not depend on the other nodes, so in the
            // first test "open done" is heard after about 1 second even though the fan node runs
            // for 2.
            var wait = Engine.Node<GameObjectSimpleRotation>(new { nodeDuration = last });
            Engine.Join(on, wait);
            Engine.Join(wait, Say(signal + " done"));
            return Engine.Graph(on);
        }

        static void Near(Quaternion expected, Transform t, float degrees = 0.5f)
        {
            // Compares orientations by the angle between them rather than by Euler components, so
            // equal rotations with different Euler forms still match.
            Assert.True(Quaternion.Angle(expected, t.rotation) <= degrees, "expected " + expected.eulerAngles + " but was " + t.eulerAngles);
        }

        [Fact]
        public void ObjectNodesTurnObjectsByAnglesSpeedsAndValuesOverTheirDurations()
        {
            // Objects are spawned after the graph is built but before the signal, so the test
            // depends on nodes finding their targets only once they run.
            Engine.Fresh();
            ValueNode opening = ScriptableObject.CreateInstance<ValueNode>();
            opening.Value = 60f;
            StageControl room = Room(Together("open", 1f,
                Engine.Node<GameObjectLinearRotationByVectorVer3>(new { objectToRotate = Engine.ObjectId("Lid"), rotationEnd = new Vector3(-90f, 0f, 0f), worldRotation = true, nodeDuration = 1f }),
                Engine.Node<GameObjectSimpleRotation>(new { objectToMove = Engine.ObjectId("Wheel"), anglePerSecond = 90f, nodeDuration = 1f }),
                Engine.Node<GameObjectRotationByValueGraph>(new { objectID = Engine.ObjectId("Dial"), rotateOnAxisY = true, valueNodeY = opening, rotateOnAxisZ = true, nodeDuration = 0.5f }),
                Engine.Node<GameObjectSimpleRotation>(new { objectToMove = Engine.ObjectId("Lost"), nodeDuration = 0.5f }),
                Engine.Node<GameObjectSimpleRotation2>(new { objectID = Engine.ObjectId("Fan"), anglePerSecond = new Vector3(0f, 0f, 90f), nodeDuration = 2f })));
            Transform lid = Thing("Lid"), wheel = Thing("Wheel"), dial = Thing("Dial"), fan = Thing("Fan");

            Engine.Signal(room, "open");
            Host.RunSeconds(0.5f);
            // Halfway through one-second motions: the lid is at -90 * 0.5 = -45, the wheel at 90
            // deg/s * 0.5 s = 45, and the dial has already reached the value node's 60 because its
            // node lasts only 0.5 s. Its Z axis is enabled without a value node and stays at 0.
            Near(Quaternion.Euler(-45f, 0f, 0f), lid, 2f);
            Near(Quaternion.Euler(0f, 45f, 0f), wheel, 2f);
            Near(Quaternion.Euler(0f, 60f, 0f), dial, 2f);
            // The fan's much tighter tolerance pins its value at this moment precisely. The "Lost"
            // node targets an id with no spawned object, and the test still expects all the other
            // nodes to run.
            Near(Quaternion.Euler(0f, 0f, 5.85f), fan, 0.2f);
            // Total 1.05 s, just past the one-second nodes, so the lid and wheel hold their end
            // values and the wait node has announced.
            Host.RunSeconds(0.55f);
            Near(Quaternion.Euler(-90f, 0f, 0f), lid, 2f);
            Near(Quaternion.Euler(0f, 90f, 0f), wheel, 2f);
            Assert.Equal(new[] { "open done" }, ear.Heard);
            Host.RunSeconds(1f);
            // At 2.05 s the two-second fan node has finished near 91 degrees, and the lid has not
            // moved since it ended.
            Near(Quaternion.Euler(0f, 0f, 91f), fan, 2f);
            Near(Quaternion.Euler(-90f, 0f, 0f), lid, 2f);
        }

        [Fact]
        public void AnObjectFollowsACurveCycleByCycleWhileTheNodeRunsAndALightBlendsToTheNodesValues()
        {
            Engine.Fresh();
            // Each Together graph has last = 0, so its announcement fires at once and does not
            // affect the motion being checked.
            StageControl room = Room(
                Together("ride", 0f, Engine.Node<CurveObjectMovement>(new { objectToMove = Engine.ObjectId("Cart"), curve = Engine.ObjectId("Rail"), durationPerCycle = 2f, nodeDuration = 3f })),
                Together("dim", 0f, Engine.Node<LightHDVAnimateParams>(new { lightHDVObjectID = Engine.ObjectId("Lamp"), includeIntensity = true, lightIntensity = 3f, includeColor = true, lightColor = Color.red, lightRadius = 1f, nodeDuration = 1f })));
            Transform cart = Thing("Cart");
            Transform rail = Thing("Rail");
            BGCurve curve = rail.gameObject.AddComponent<BGCurve>();
            rail.gameObject.AddComponent<BGCcMath>();
            // A straight two-point rail from x = 0 to x = 8. With 2 s per cycle the cart advances
            // 4 units per second.
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(0f, 0f, 0f)));
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(8f, 0f, 0f)));
            LightHDV lamp = Thing("Lamp").gameObject.AddComponent<LightHDV>();

            Engine.Signal(room, "ride");
            Engine.Signal(room, "dim");
            Host.RunSeconds(0.5f);
            // At 0.5 s the cart is at 0.5 / 2 * 8 = 2. The lamp is halfway through its one-second
            // blend, so intensity 2 and green 0.5 are midpoints between its starting values and
            // the node's 3 and red.
            Assert.Equal(2f, cart.position.x, 1);
            Assert.Equal(2f, lamp.LightIntensity, 1);
            Assert.Equal(0.5f, lamp.LightColor.g, 2);
            Host.RunSeconds(1f);
            // At 1.5 s the cart is at 6, and the lamp's blend is over. The radius stays 5 although
            // the node carries 1, because only intensity and colour are included.
            Assert.Equal(6f, cart.position.x, 1);
            Assert.Equal(3f, lamp.LightIntensity);
            Assert.Equal(5f, lamp.LightRadius);
            Host.RunSeconds(1f);
            // At 2.5 s the second cycle has restarted from the rail's start: 0.5 s into it gives x
            // = 2 again.
            Assert.Equal(2f, cart.position.x, 1);
            Host.RunSeconds(1f);
            // At 3.5 s the three-second node has ended, so the cart must not move over the next
            // half second.
            float stopped = cart.position.x;
            Host.RunSeconds(0.5f);
            Assert.Equal(stopped, cart.position.x);
        }

        [Fact]
        public void RotationNodesTurnTheWayAndInTheSpaceTheyAreGivenAndEndOnTheCurveWhenNotSetToTheFinalValue()
        {
            Engine.Fresh();
            ValueNode turn = ScriptableObject.CreateInstance<ValueNode>();
            turn.Value = 80f;
            StageControl room = Room(Together("turn", 1f,
                Engine.Node<GameObjectSimpleRotation>(new { objectToMove = Engine.ObjectId("World"), anglePerSecond = 90f, invertDirection = true, space = Space.World, nodeDuration = 1f }),
                Engine.Node<GameObjectSimpleRotation>(new { objectToMove = Engine.ObjectId("Self"), anglePerSecond = 90f, nodeDuration = 1f }),
                Engine.Node<GameObjectLinearRotationByVectorVer3>(new { objectToRotate = Engine.ObjectId("Lever"), rotationEnd = new Vector3(0f, 0f, -30f), nodeDuration = 0.5f }),
                Engine.Node<GameObjectRotationByValueGraph>(new { objectID = Engine.ObjectId("Dial"), rotateOnAxisX = true, valueNodeX = turn, rotationCurveX = AnimationCurve.Linear(0f, 0f, 1f, 0.5f), atEndSetFinalValues = false, nodeDuration = 0.5f }),
                Engine.Node<GameObjectLinearRotationByVectorVer2>(new { objectToRotate = Engine.ObjectId("Flap"), rotationPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 0.5f), atEndSetFinalValues = false, nodeDuration = 0.5f })));
            // World and Self start tilted 90 degrees about X so that world-space and local-space
            // turns give different results.
            Quaternion tilt = Quaternion.Euler(90f, 0f, 0f);
            Transform world = Thing("World"), self = Thing("Self"), lever = Thing("Lever"), dial = Thing("Dial"), flap = Thing("Flap");
            world.rotation = self.rotation = tilt;
            flap.rotation = Quaternion.Euler(0f, 0f, -10f);

            Engine.Signal(room, "turn");
            Host.RunSeconds(1.1f);
            Assert.Equal(new[] { "turn done" }, ear.Heard);
            // A world-space turn multiplies on the left and a local one on the right. The inverted
            // world turn gives -90 about world Y after 1 s at 90 deg/s, and the local one gives
            // +90 about the object's own Y.
            Near(Quaternion.Euler(0f, -90f, 0f) * tilt, world, 3f);
            Near(tilt * Quaternion.Euler(0f, 90f, 0f), self, 3f);
            Near(Quaternion.Euler(0f, 0f, -30f), lever, 1f);
            // With atEndSetFinalValues false, the nodes end where their curves end, not at the
            // full value. The dial's curve reaches 0.5, giving 0.5 * 80 = 40. The flap goes half
            // of the way from -10 toward zero, ending at -5. The lever has no curve given and
            // reaches its -30 end.
            Near(Quaternion.Euler(40f, 0f, 0f), dial, 1f);
            Near(Quaternion.Euler(0f, 0f, -5f), flap, 1f);
        }

        [Fact]
        public void NotesAmongAGraphsNodesDoNothingAndAPathLedIntoANoteEndsThere()
        {
            Engine.Fresh();
            var on = On("go");
            // The start node leads into the small and large notes as well as to Say, while the
            // medium note is added to the graph with no join at all.
            var small = Engine.Node<SmallNote>(new { smallNote = "opens the lid" });
            var large = Engine.Node<LargeNote>(new { largeNote = "the lid must be shut first", nodeDuration = 0.5f });
            Engine.Join(on, small);
            Engine.Join(on, large);
            Engine.Join(on, Say("went"));
            LogicGraph graph = Engine.Graph(on, small, Engine.Node<MediumNote>(new { mediumNote = "see the chest" }), large);
            // The graph with note nodes must pass the consistency check before it is placed in a
            // room.
            graph.ConsistencyCheck();
            StageControl room = Room(graph);

            Engine.Signal(room, "go");
            Host.RunSeconds(1f);
            // Only the path through Say is heard. Paths into notes stop there, and after 1 s no
            // logic node is left running in the room.
            Assert.Equal(new[] { "went" }, ear.Heard);
            Assert.Equal(3, graph.LogicOrders.Count);
            Assert.Empty(room.LogicNodeList);
        }
    }
}
