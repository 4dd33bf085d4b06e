/*
 * Flips each value node in its list between the boolean values 1 and 0 when it finishes, then
 * continues through S1. Any value above 0 counts as true and becomes 0; every other value,
 * including 0 and negatives, becomes 1. Null entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Negative Current Bool", CategoryName = Categories.Value_Graphs_Nodes, Height = 150f, Width = 280f, colorR = 196, colorG = 149, colorB = 93)]
	public class ValueNodeNegativeCurrentValue: BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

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
						   "\n" + "\n" + "Params:" +
						   "\n" + "Value - Hodnotu True nastavi 1.0f a hodnotu False nastavi na 0.0f vsetky zadane value nody" + "\n" +
						   "\n" + "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			// Entries are handled one at a time, so a node listed twice is flipped twice and ends
			// where it started; for example, 1 goes to 0 and back to 1.
			for (int i = 0; i < valueNodeList.List.Count; i++)
			{
				if (valueNodeList.List[i] != null)
				{
					// Example: 0.5 becomes 0, while 0 and -2 both become 1; NaN fails this test
					// and also becomes 1.
					if(valueNodeList.List[i].Value > 0)
                    {
						valueNodeList.List[i].Value = 0;
					}
                    else
                    {
						valueNodeList.List[i].Value = 1;
					}
				}
			}

			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			ValueNodeNegativeCurrentValue cp = base.MakeCopyOfLogicNode(typeof(ValueNodeNegativeCurrentValue)) as ValueNodeNegativeCurrentValue;
			cp.slotOut1 = slotOut1;
			cp.valueNodeList = valueNodeList;
			return cp;
		}
	}
}
