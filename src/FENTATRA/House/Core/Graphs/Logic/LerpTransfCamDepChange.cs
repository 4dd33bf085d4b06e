/*
 * A logic graph node that, when it finishes, sends new X and Y interpolation curves, their two
 * boolean companions and a duration to the LerpTransfCamDep component on the object with the given
 * ObjectID. Its inputs are edited through GUILogicField attributes in the graph editor, and
 * MakeCopyOfLogicNode carries them into duplicates. The node has no start or update work, and it
 * always continues through output slot S1, whether or not the object was found.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.CustomBehaviour;
using FENTATRA.House.Core.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNode(Name = "LerpTransfCamDepChange", CategoryName = Categories.System, Height = 150f, Width = 250f, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
	public class LerpTransfCamDepChange : BaseLogicNode
	{
		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, FieldName = "ObjectID")]
		private ObjectID objectID;

		/// <summary>
		/// This flag is passed right after newLinInterpolationX as the X pair, and
		/// newSubLinInterpolationY follows the same pattern for Y.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "SubLinInterpolationX", FieldWidth = 130u)]
		private bool newSubLinInterpolationX;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "SubLinInterpolationY", FieldWidth = 130u)]
		private bool newSubLinInterpolationY;

		/// <summary>
		/// Defaults to 1 and is forwarded unchanged as the last argument, so any range handling is
		/// left to the component.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Duration", FieldWidth = 130u)]
		private float duration = 1f;

		/// <summary>
		/// Both curves default to the identity line from (0,0) to (1,1) and are passed as
		/// references to these objects, not as copies.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName = "LinInterpolationX", FieldWidth = 130u)]
		private AnimationCurve newLinInterpolationX = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName = "LinInterpolationY", FieldWidth = 130u)]
		private AnimationCurve newLinInterpolationY = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();

		public override bool SlotIn1
		{
			get
			{
				return true;
			}
		}

		public override List<LogicTransition> SlotOut1
		{
			get
			{
				return slotOut1;
			}
			set
			{
				slotOut1 = value;
			}
		}

		public override string GetHelpString()
		{
			return "Noda setuje nove data do komponenty LerpTransfCamDep";
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			IdentifiableComponent identifiableComponent = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(objectID);
			// A missing object means no call is made, and the node still returns S1.
			if (identifiableComponent != null)
			{
				// The argument order is X curve, X flag, Y curve, Y flag, duration. Swapping the
				// pairs would send the X settings to Y.
				identifiableComponent.GetComponent<LerpTransfCamDep>().SetNewInterpolationCurves(newLinInterpolationX, newSubLinInterpolationX, newLinInterpolationY, newSubLinInterpolationY, duration);
			}
			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
		{
			// The copy shares the curve objects and the slotOut1 list with this node, because they
			// are assigned by reference.
			LerpTransfCamDepChange lerpTransfCamDepChange = (base.MakeCopyOfLogicNode(typeof(LerpTransfCamDepChange)) as LerpTransfCamDepChange);
			lerpTransfCamDepChange.objectID = objectID;
			lerpTransfCamDepChange.duration = duration;
			lerpTransfCamDepChange.newLinInterpolationX = newLinInterpolationX;
			lerpTransfCamDepChange.newSubLinInterpolationX = newSubLinInterpolationX;
			lerpTransfCamDepChange.newLinInterpolationY = newLinInterpolationY;
			lerpTransfCamDepChange.newSubLinInterpolationY = newSubLinInterpolationY;
			lerpTransfCamDepChange.slotOut1 = slotOut1;
			return lerpTransfCamDepChange;
		}
	}
}
