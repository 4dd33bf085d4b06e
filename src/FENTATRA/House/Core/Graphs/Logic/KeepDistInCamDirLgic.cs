/*
 * A logic graph node that finds a scene object by ObjectID and, when it finishes, acts on that
 * object's KeepDistInCamDir component. It can cancel the running transition, move the object to
 * where the transition would end, or do both. Nothing happens before NodeExecutionFinish, and the
 * node always continues through output slot S1.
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
	[LogicNode(Name = "KeepDistInCamDirLgic", CategoryName = Categories.System, Height = 100f, Width = 200f, colorR = 127, colorG = 127, colorB = 127, isEventVerifer = false)]
	public class KeepDistInCamDirLgic : BaseLogicNode
	{
		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, FieldName = "ObjectID")]
		private ObjectID objectID;

		/// <summary>
		/// Each of the two flags enables one call in NodeExecutionFinish. With both left false, the
		/// node only passes control on.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "CancelingTransition", FieldWidth = 150u)]
		private bool cancelingTransition;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "SetEndTransitionPosition", FieldWidth = 150u)]
		private bool setEndTransitionPosition;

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
			return "LogicNoda obsluhuje komponent KeepDistInCamDir. Umoznuje nastavit GO do pozicie v akej by bol na konci tranzisnu.";
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			IdentifiableComponent identifiableComponent = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(objectID);
			// If the object is not registered, both operations are skipped, and the node still
			// continues on S1.
			if (identifiableComponent == null)
			{
				return NodeSlotEnum.S1;
			}
			KeepDistInCamDir component = identifiableComponent.GetComponent<KeepDistInCamDir>();
			// When both flags are set, the cancel runs before the end-position call.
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
			// The boolean fields and objectID are copied by value, while slotOut1 is assigned by
			// reference, so the copy and this node share one transition list.
			KeepDistInCamDirLgic keepDistInCamDirLgic = (base.MakeCopyOfLogicNode(typeof(KeepDistInCamDirLgic)) as KeepDistInCamDirLgic);
			keepDistInCamDirLgic.objectID = objectID;
			keepDistInCamDirLgic.cancelingTransition = cancelingTransition;
			keepDistInCamDirLgic.setEndTransitionPosition = setEndTransitionPosition;
			keepDistInCamDirLgic.slotOut1 = slotOut1;
			return keepDistInCamDirLgic;
		}
	}
}
