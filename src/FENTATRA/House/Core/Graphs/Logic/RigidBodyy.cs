/*
 * When this graph logic node finishes, it looks up one scene object by its ObjectID and rewrites
 * settings on that object's Rigidbody, then continues on output slot S1. Kinematic state is
 * written on every run. Angular drag, mass, drag, gravity and freeze constraints are each written
 * only when their paired boolean toggle is set, so any property left unset keeps the value the
 * Rigidbody already had. MakeCopyOfLogicNode duplicates the node together with all of these
 * settings.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "RigidBody", CategoryName = Categories.Physics, Height = 140, Width = 200, colorR = 255, colorG = 100, colorB = 100)]
    public class RigidBodyy : BaseLogicNode
    {
        [SerializeField]
        [GUILogicField(FieldName = "ObjectID", GUIType = GUIType.ObjectID)]
        private ObjectID moveToThisObject = null;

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
        /// <summary>
        /// These are the outgoing transitions followed when NodeExecutionFinish returns S1, which
        /// is the only slot this node returns.
        /// </summary>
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

            IdentifiableComponent currentObject = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(moveToThisObject);

            if (currentObject != null)
            {
                Rigidbody current = currentObject.GetComponent<Rigidbody>();

                if (current != null)
                {
                    // Unlike the other properties, this one has no toggle. Every run overwrites
                    // isKinematic, including setting it back to false when the field is unchecked.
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
                        // The constraints are written only after every other property, but each
                        // write is independent, so changing this order has no effect on the
                        // result.
                        current.constraints = this.freezeConstraints;
                    }
                }
            }
            return NodeSlotEnum.S1;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            RigidBodyy copy = base.MakeCopyOfLogicNode(typeof(RigidBodyy)) as RigidBodyy;

            // List<T> is a reference type, so the copy shares this same transition list with the
            // original instead of getting its own.
            copy.slotOut1 = this.slotOut1;
            copy.moveToThisObject = this.moveToThisObject;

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
