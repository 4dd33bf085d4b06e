/*
 * This graph logic node applies one set of Rigidbody settings to every object in a list of
 * ObjectIDs, then continues on output slot S1. Each ID is resolved through ComponentsManager when
 * the node finishes, and the same rules are applied to each resolved Rigidbody. Kinematic state is
 * always written. Angular drag, mass, drag, gravity and constraints are written only when their
 * paired toggle is set. MakeCopyOfLogicNode carries the list and all settings over to the new
 * node.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "RigidBodyMultiple", CategoryName = Categories.Physics, Height = 140, Width = 200, colorR = 255, colorG = 100, colorB = 100)]
    public class RigidBodyyMultiple : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(FieldName = "Objects list", GUIType = GUIType.ListObjectIDs)]
        private ObjectIDListForLogicNode listOfIDObjects = new ObjectIDListForLogicNode();
        [SerializeField]
        [GUILogicField(FieldName = "Kinematic", GUIType = GUIType.Boolean)]
        private bool isKinematic;

        [SerializeField]
        [GUILogicField(FieldName = "AngularDrag", GUIType = GUIType.Boolean, ID = 1)]
        private bool setAngularDrag = false;

        [SerializeField]
        [GUILogicField(FieldName = "AngularDrag", GUIType = GUIType.Float, DepedencyAND = 1)]
        private float angularDrag;

        [SerializeField]
        [GUILogicField(FieldName = "Mass", GUIType = GUIType.Boolean, ID = 2)]
        private bool setMass = false;

        [SerializeField]
        [GUILogicField(FieldName = "Mass", GUIType = GUIType.Float, DepedencyAND = 2)]
        private float mass;

        [SerializeField]
        [GUILogicField(FieldName = "UseDrag", GUIType = GUIType.Boolean, ID = 3)]
        private bool setDrag = false;

        [SerializeField]
        [GUILogicField(FieldName = "Drag", GUIType = GUIType.Float, DepedencyAND = 3)]
        private float drag;

        [SerializeField]
        [GUILogicField(FieldName = "UseGravity", GUIType = GUIType.Boolean, ID = 4)]
        private bool useGravity = false;

        [SerializeField]
        [GUILogicField(FieldName = "Gravity", GUIType = GUIType.Boolean, DepedencyAND = 4)]
        private bool gravity;

        [SerializeField]
        [GUILogicField(FieldName = "UseFreezeConstraints", GUIType = GUIType.Boolean, ID = 5)]
        private bool useFreezeConstraints = false;

        [SerializeField]
        [GUILogicField(FieldName = "Freeze", GUIType = GUIType.EnumMask, DepedencyAND = 5)]
        private RigidbodyConstraints freezeConstraints = 0;

        [SerializeField]
        List<LogicTransition> slotOut1 = new List<LogicTransition>();
        public override bool SlotIn1 => true;
        public override List<LogicTransition> SlotOut1
        {
            get
            {
                return this.slotOut1;
            }
            set
            {
                this.slotOut1 = value;
            }
        }

        [System.Flags]
        private enum Axis
        {
            X = 0,
            Y = 1,
            Z = 2,
        }

        public override string GetHelpString()
        {
            string returnString = string.Empty;

            return returnString;
        }

        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            // Each ID is handled on its own. An ID that resolves to nothing, or to an object
            // without a Rigidbody, is skipped and the loop moves on. For example, with IDs A, B
            // and C where B has no Rigidbody, A and C are changed and B is left as it was. An
            // empty list makes the node a plain pass-through to S1.
            for (int i = 0; i < listOfIDObjects.List.Count; i++)
            {
                IdentifiableComponent currentObject = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(listOfIDObjects.List[i]);

                if (currentObject != null)
                {
                    Rigidbody current = currentObject.GetComponent<Rigidbody>();

                    if (current != null)
                    {
                        // Written without a toggle, so every listed Rigidbody ends up with the
                        // same isKinematic value, whatever each had before.
                        current.isKinematic = this.isKinematic;

                        if (setAngularDrag)
                        {
                            current.angularDrag = this.angularDrag;
                        }

                        if (setMass)
                        {
                            current.mass = this.mass;
                        }

                        if (setDrag)
                        {
                            current.drag = this.drag;
                        }

                        if (useGravity)
                        {
                            current.useGravity = this.gravity;
                        }

                        if (useFreezeConstraints)
                        {
                            current.constraints = this.freezeConstraints;
                        }
                    }
                }
            }
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            RigidBodyyMultiple copy = base.MakeCopyOfLogicNode(typeof(RigidBodyyMultiple)) as RigidBodyyMultiple;

            // List<T> is a reference type, so the copy and the original share one transition list.
            copy.slotOut1 = this.slotOut1;
            copy.listOfIDObjects = this.listOfIDObjects;

            copy.isKinematic = this.isKinematic;
            copy.setAngularDrag = this.setAngularDrag;
            copy.angularDrag = this.angularDrag;
            copy.setMass = this.setMass;
            copy.mass = this.mass;
            copy.setDrag = this.setDrag;
            copy.drag = this.drag;
            copy.useGravity = this.useGravity;
            copy.gravity = this.gravity;
            copy.useFreezeConstraints = this.useFreezeConstraints;
            copy.freezeConstraints = this.freezeConstraints;

            return copy;

        }
    }
}
