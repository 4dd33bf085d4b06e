/*
 * Writes one float into each value node in its list when it finishes, then continues through S1.
 * The float is either typed on the node or read from a source value node, as the
 * useValueFromValueNode toggle chooses; a missing source gives 0. The source is read once, before
 * any write, so even if the source is also listed among the targets, every target still gets the
 * same value.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Manual Value Set", CategoryName = Categories.Value_Graphs_Nodes, Height = 170f, Width = 280f, colorR = 196, colorG = 149, colorB = 93)]
	public class ValueNodeManualValueSet : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Use value from value node:", FieldWidth = 165, ID = 1)]
		private bool useValueFromValueNode = false;

		/// <summary>
		/// Used only while useValueFromValueNode is false.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldName = "Value to set:", FieldWidth = 80, DepedencyANDNeg = 1)]
		private float value = 0f;

		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, FieldName = "Value node:", DepedencyAND = 1)]
		private ValueNode valueNode;

		[SerializeField, GUILogicField(GUIType = GUIType.ListValueNodes, FieldName = "Nodes to set:")]
		private ValueNodeListForLogicNode valueNodeList = new ValueNodeListForLogicNode();

		//////////////////////SLOTS//////////////////////

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();
		public override bool SlotIn1 { get { return true; } }
		public override List<LogicTransition> SlotOut1 { get { return slotOut1; } set { slotOut1 = value; } }

		public override string GetHelpString()
		{
			string retuntString;

			retuntString = "Description: Nastavi urcitu hodnotu na vybrate ValueNode-s." +
						   "\n" + "\n" + "Params:" +
						   "\n" + "Use value from value node - vyber ci zadat hodnotu vlastnorucne, alebo pouzit hodnoru z existujucej ValueNode." + "\n"+ " Ak je ValueNode NULL nastavi sa hodnota 0.0f." +
						   "\n" + "\n" + "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			if(useValueFromValueNode)
			{
				if (valueNode != null)
				{
					SetValueForValueNodes(valueNode.Value);
				}
				else
				{
					// An unset source node writes 0 to every target instead of skipping the
					// writes.
					SetValueForValueNodes(0f);
				}
			}
			else
			{
				SetValueForValueNodes(value);
			}

			return NodeSlotEnum.S1;
		}

		/// <summary>
		/// The parameter hides the field of the same name, so inside this method value is the
		/// argument, not the typed setting.
		/// </summary>
		private void SetValueForValueNodes(float value)
        {
			// Null targets are skipped; a node listed twice just receives the same value twice.
			for (int i = 0; i < valueNodeList.List.Count; i++)
			{
				if (valueNodeList.List[i] != null)
				{
					valueNodeList.List[i].Value = value;
				}
			}
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			ValueNodeManualValueSet cp = base.MakeCopyOfLogicNode(typeof(ValueNodeManualValueSet)) as ValueNodeManualValueSet;
			// The transition list is shared with the copy, not duplicated.
			cp.slotOut1 = slotOut1;
			cp.useValueFromValueNode = useValueFromValueNode;
			cp.value = value;
			cp.valueNode = valueNode;
			cp.valueNodeList = valueNodeList;
			return cp;
		}
	}
}
