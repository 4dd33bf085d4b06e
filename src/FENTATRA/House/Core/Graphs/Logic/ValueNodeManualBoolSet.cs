/*
 * Writes a boolean as a float, 1 for true and 0 for false, into each value node in its list when
 * it finishes, then continues through S1; nothing is read from the targets first, so earlier
 * values are simply overwritten.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Manual Bool Set", CategoryName = Categories.Value_Graphs_Nodes, Height = 150f, Width = 280f, colorR = 196, colorG = 149, colorB = 93)]
	public class ValueNodeManualBoolSet : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Value to set:", FieldWidth = 80, CountSpace = 1)]
		private bool valueToSet = false;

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

			retuntString = "Description: Nastavi urcitu hodnotu na ValueNode." +
						   "\n" + "\n" + "Params:"+ 
						   "\n" + "Value - Hodnotu True nastavi 1.0f a hodnotu False nastavi na 0.0f vsetky zadane value nody" + "\n" + 
						   "\n" + "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			float val;

			// Maps the flag to 1 or 0, the same values that ValueNodeNegativeCurrentValue writes
			// when it flips a node.
			if(valueToSet)
            {
				val = 1f;
            }
            else
            {
				val = 0f;
			}

			// Null entries are skipped; an empty list leaves every node untouched and still
			// returns S1.
			for(int i = 0; i < valueNodeList.List.Count; i++)
			{
				if(valueNodeList.List[i] != null)
                {
					// A node listed twice just receives the same value twice.
					valueNodeList.List[i].Value = val;
				}
			}

			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			ValueNodeManualBoolSet cp = base.MakeCopyOfLogicNode(typeof(ValueNodeManualBoolSet)) as ValueNodeManualBoolSet;
			// The transition list is shared with the copy, not duplicated.
			cp.slotOut1 = slotOut1;
			cp.valueToSet = valueToSet;
			cp.valueNodeList = valueNodeList;
			return cp;
		}
	}
}
