/*
 * Ramps the playback speed of an Animator, found through a scene object ID, from a start speed to
 * an end speed over a set duration. A curve shapes the ramp. NodeExecutionStart resolves the
 * Animator and captures both endpoint speeds. NodeExecutionUpdate advances elapsed time and writes
 * an interpolated speed each tick. NodeExecutionFinish writes one of the two endpoints and returns
 * S1. Start must run before the other two, because changingObject, totalStartSpeed and
 * totalEndSpeed are set only there.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Unity Animator - Speed", CategoryName = Categories.Unity_Animator, Height = 230f, Width = 230f, colorR = 228, colorG = 125, colorB = 171)]
	public class UnityAnimatorSetSpeed : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, Label = "Animator Object ID")]
		private ObjectID objectToChange;

		/// <summary>
		/// Length of the ramp, in the same units as the deltaTime given to NodeExecutionUpdate;
		/// zero skips the ramp, so only the finish step changes the speed.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Duration")]
		private float movementDuration;

		/// <summary>
		/// Maps the elapsed fraction (0 to 1) to a blend weight between the start and end speeds;
		/// the default straight line gives a linear ramp.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName = "Phase Curve")]
		private AnimationCurve phaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		/// <summary>
		/// When true, the ramp begins from the Animator's speed at start time and startSpeed is
		/// ignored.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, ID = 1, Label = "Start From Current Pos Speed")]
		private bool startFromCurrentPositionSpeed = true;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, DepedencyANDNeg = 1, FieldName = "Start Speed")]
		private float startSpeed;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "End Speed")]
		private float endSpeed = 1f;

		/// <summary>
		/// When false, the finish step restores the start speed instead of writing the end speed.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, Label = "At End Set Final Value")]
		private bool setEndSetFinalValue = true;

		//////////////////////SLOTS//////////////////////

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();
		public override bool SlotIn1 { get { return true; } }
		public override List<LogicTransition> SlotOut1 { get { return slotOut1; } set { slotOut1 = value; } }

		/// <summary>
		/// Reset at each execution start, so a reused instance ramps again from zero.
		/// </summary>
		private float elapsedTime = 0f;

		private Animator changingObject;
        private float totalStartSpeed;
        private float totalEndSpeed;
		public override float NodeDuration => movementDuration;

		public override string GetHelpString()
		{
			string retuntString;

			retuntString = "Description: Over time posuva linearne objekt na miesto urcenia." +
						   "\n" + "\n" + "Params:" + "\n" + "\n" +
						   "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: <Ako je danne v parametri duration>" + "\n" + "\n";

			return retuntString;
		}

		public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
		{
			base.NodeExecutionStart(timeStart, signalINFlags, logic);
			elapsedTime = 0f;

			// A null lookup skips all of the setup below, so no speed is captured or written here.
			IdentifiableComponent changer = MonoSingleton<ComponentsManager>.Instance().TryGetIDComponent(objectToChange);

			if (changer != null)
			{
				changingObject = changer.GetComponent<Animator>();
                if (changingObject == null)
                {
                    // No Animator on the object, so update and finish do nothing.
                }
                else if (startFromCurrentPositionSpeed)
                {
                    // Takes the speed the Animator has right now, so the ramp continues from it
                    // without a jump.
                    totalStartSpeed = changingObject.speed;
                }
                else
                {
                    // Writes the configured start speed at once, before the first update, so the
                    // ramp begins from that speed.
                    totalStartSpeed = startSpeed;
                    changingObject.speed = totalStartSpeed;
                }
                // Copied even when no Animator was found; the update and finish steps still check
                // changingObject before using it.
                totalEndSpeed = endSpeed;
			}
		}

		public override void NodeExecutionUpdate(float deltaTime)
		{
			base.NodeExecutionUpdate(deltaTime);

			// A zero duration would divide by zero below, so the ramp is skipped and only the
			// finish value applies.
			if (movementDuration != 0f && changingObject != null)
			{
				elapsedTime += deltaTime;

				// Clamped so that running past the duration holds the end of the curve; for
				// example, duration 2 and elapsed 0.5 give 0.25.
				float fraction = Mathf.Clamp01(elapsedTime / movementDuration);

				// Mathf.Lerp clamps its weight to 0..1, so curve values outside that range still
				// land between the two speeds. With start 0, end 1 and the default linear curve, a
				// fraction of 0.25 sets the speed to 0.25.
				changingObject.speed = Mathf.Lerp(totalStartSpeed, totalEndSpeed, phaseCurve.Evaluate(fraction));
			}
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
            // Writes an exact endpoint, so the final speed does not depend on how close the last
            // update came to the full duration.
            if (changingObject != null) {
                if (setEndSetFinalValue)
                {
                    changingObject.speed = totalEndSpeed;
                }
                else
                {
                    changingObject.speed = totalStartSpeed;
                }
			}
			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			// slotOut1 and phaseCurve are reference types, so the copy shares the same transition
			// list and curve object with this node.
			UnityAnimatorSetSpeed cp = base.MakeCopyOfLogicNode(typeof(UnityAnimatorSetSpeed)) as UnityAnimatorSetSpeed;
			cp.slotOut1 = slotOut1;
			cp.objectToChange = objectToChange;
			cp.movementDuration = movementDuration;
			cp.phaseCurve = phaseCurve;
			cp.startFromCurrentPositionSpeed = startFromCurrentPositionSpeed;
			cp.startSpeed = startSpeed;
			cp.endSpeed = endSpeed;
			cp.setEndSetFinalValue = setEndSetFinalValue;
			return cp; 
		}
	}
}
