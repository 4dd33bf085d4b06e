/*
 * Graph logic node that applies one configured operation (play, stop or pause) to the
 * ParticleSystem component of each object in a configured ID list, then always continues through
 * output slot S1. The graph runs it by calling NodeExecutionFinish. IDs are resolved through the
 * ComponentsManager singleton, and an object that is missing or has no ParticleSystem is skipped
 * without error. MakeCopyOfLogicNode builds the clone through the base class, then carries over
 * the operation, the ID list and the outgoing transitions.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Managers;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "ParticleSystem Manipulation", CategoryName = Categories.System, Height = 135, Width = 250, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
    public class ParticleSystemManipulation : BaseLogicNode
    {
        /// <summary>
        /// Operations offered in the editor's enum field. NodeExecutionFinish maps each one to the
        /// ParticleSystem method of the same name.
        /// </summary>
        private enum ParticleSystemManipulationOperationEnum
        {
            Play,
            Stop,
            Pause
        }



        /// <summary>
        /// The chosen operation is serialized with the node. A node left untouched uses Play, the
        /// first enum value.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.Enum, Label = "Operation")]
        private ParticleSystemManipulationOperationEnum operation;


        #region Node I/O implementation

        /// <summary>
        /// Transitions leaving output slot S1, the only output this node returns.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<LogicTransition> slotOut1 = new System.Collections.Generic.List<LogicTransition>();

        /// <summary>
        /// IDs of the target objects. An empty list makes the node do nothing except continue to
        /// S1.
        /// </summary>
        [SerializeField]
        [GUILogicField(GUIType = GUIType.ListObjectIDs, FieldName = "Objects list")]
        private ObjectIDListForLogicNode listOfIDObjects = new ObjectIDListForLogicNode();

        public override bool SlotIn1 { get { return true; } }

        public override System.Collections.Generic.List<LogicTransition> SlotOut1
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

        public override string GetHelpString()
        {
            return "Description: Vykona operaciu na PS.\n\nParams: Operacia + Objekty.\n\nIn: Iba I1\n\nOut: Vzdy O1\n\nDuration: 0\n\n";
        }

        /// <summary>
        /// The base step runs first and its returned slot is discarded, because this node picks S1
        /// itself. Targets are handled in list order: with IDs A, B and C where B does not resolve,
        /// A and C are changed and B is skipped.
        /// </summary>
        public override NodeSlotEnum NodeExecutionFinish()
        {
            base.NodeExecutionFinish();

            for (int i = 0; i < listOfIDObjects.List.Count; i++)
            {
                // The lookup returns null when no registered component carries the ID, and the
                // null check below covers that case.
                IdentifiableComponent identifiableComponent = ComponentsManager.Instance(false).TryGetIDComponent(listOfIDObjects.List[i]);
                if (identifiableComponent != null)
                {
                    ParticleSystem particleSystem = identifiableComponent.GetComponent<ParticleSystem>();
                    if (particleSystem != null)
                    {
                        switch (operation)
                        {
                            case ParticleSystemManipulationOperationEnum.Play:
                                particleSystem.Play();
                                break;
                            case ParticleSystemManipulationOperationEnum.Stop:
                                particleSystem.Stop();
                                break;
                            case ParticleSystemManipulationOperationEnum.Pause:
                                particleSystem.Pause();
                                break;
                        }
                    }
                }
            }

            return NodeSlotEnum.S1;
        }

        /// <summary>
        /// The base class creates the copy for this concrete type. The transition list is assigned
        /// by reference, so the copy and the original share one List instance.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            ParticleSystemManipulation particleSystemManipulation = base.MakeCopyOfLogicNode(typeof(ParticleSystemManipulation)) as ParticleSystemManipulation;

            particleSystemManipulation.slotOut1 = this.slotOut1;

            particleSystemManipulation.operation = this.operation;

            particleSystemManipulation.listOfIDObjects = this.listOfIDObjects;

            return particleSystemManipulation;
        }

        #endregion
    }
}
