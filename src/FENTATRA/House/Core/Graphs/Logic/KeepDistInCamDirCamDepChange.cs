/*
 * A logic graph node that looks up a scene object by ObjectID through the ComponentsManager
 * singleton when it finishes, and then reconfigures that object's KeepDistInCamDirCamDep
 * component. Its serialized fields are edited in the graph editor through their GUILogicField
 * attributes, and MakeCopyOfLogicNode copies them field by field. All the work happens in
 * NodeExecutionFinish. It runs up to three independent operations, each picked by a boolean flag,
 * and then reports output slot S1.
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
	[LogicNode(Name = "KeepDistInCamDirCamDepChange", CategoryName = Categories.System, Height = 150f, Width = 250f, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
	public class KeepDistInCamDirCamDepChange : BaseLogicNode
	{
		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, FieldName = "ObjectID")]
		private ObjectID objectID;

		/// <summary>
		/// This flag gates the SetValues call. The clamp, duration and curve fields carry
		/// DepedencyAND = 1u, which ties them to this field's ID = 1u, and they reach the component
		/// only when this flag is true.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "SetValues", FieldWidth = 145u, ID = 1u)]
		private bool setValues;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Clamp Min", FieldWidth = 130u, DepedencyAND = 1u)]
		private float newClampMin;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Clamp Max", FieldWidth = 130u, DepedencyAND = 1u)]
		private float newClampMax;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "CancelingTransition", FieldWidth = 145u)]
		private bool cancelingTransition;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "SetEndTransitionPosition", FieldWidth = 145u)]
		private bool setEndTransitionPosition;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Duration", FieldWidth = 130u, DepedencyAND = 1u)]
		private float duration = 1f;

		/// <summary>
		/// Both curves default to a straight line from (0,0) to (1,1). They are handed to the
		/// component as references to these same AnimationCurve objects.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName = "Dist based on Cam X pos in Stage", FieldWidth = 130u, DepedencyAND = 1u)]
		private AnimationCurve newDistanceX = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, FieldName = "Dist based on Cam Y pos in Stage", FieldWidth = 130u, DepedencyAND = 1u)]
		private AnimationCurve newDistanceY = AnimationCurve.Linear(0f, 0f, 1f, 1f);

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
			return "Noda setuje nove data do komponenty KeepDistInCamDirCamDep. Umoznuje nastavit GO do pozicie v akej by bol na zaciatku, alebo konci tranzisnu.";
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			// The component stays null if the ObjectID has no registered match or if the matched
			// object has no KeepDistInCamDirCamDep, and both cases end in the same early return
			// below.
			IdentifiableComponent identifiableComponent = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(objectID);
			KeepDistInCamDirCamDep component = (identifiableComponent != null) ? identifiableComponent.GetComponent<KeepDistInCamDirCamDep>() : null;
			// When the target is missing, nothing is changed, but S1 is still returned, so the
			// graph carries on along the same output as on success.
			if (component == null)
			{
				return NodeSlotEnum.S1;
			}
			// The three flags are independent and run in this fixed order. With all of them set,
			// the new values are passed in before the cancel call and the end-position call.
			if (setValues)
			{
				component.SetValues(newDistanceX, newDistanceY, newClampMin, newClampMax, duration);
			}
			if (cancelingTransition)
			{
				component.CancelingTransition();
			}
			if (setEndTransitionPosition)
			{
				component.SetEndTransitionPosition();
			}
			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
		{
			// Fields are copied by assignment. The curves and the slotOut1 list are reference
			// types, so the copy shares those objects with this node.
			KeepDistInCamDirCamDepChange keepDistInCamDirCamDepChange = (base.MakeCopyOfLogicNode(typeof(KeepDistInCamDirCamDepChange)) as KeepDistInCamDirCamDepChange);
			keepDistInCamDirCamDepChange.objectID = objectID;
			keepDistInCamDirCamDepChange.setValues = setValues;
			keepDistInCamDirCamDepChange.duration = duration;
			keepDistInCamDirCamDepChange.newDistanceX = newDistanceX;
			keepDistInCamDirCamDepChange.newDistanceY = newDistanceY;
			keepDistInCamDirCamDepChange.newClampMin = newClampMin;
			keepDistInCamDirCamDepChange.newClampMax = newClampMax;
			keepDistInCamDirCamDepChange.cancelingTransition = cancelingTransition;
			keepDistInCamDirCamDepChange.setEndTransitionPosition = setEndTransitionPosition;
			keepDistInCamDirCamDepChange.slotOut1 = slotOut1;
			return keepDistInCamDirCamDepChange;
		}
	}
}
