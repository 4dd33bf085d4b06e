/*
 * Logic node that, when it finishes, initialises all values of each value graph in its list and
 * then continues through S1; it overrides only the finish step, so all its work happens there.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;
using FENTATRA.House.Core.Graphs.Stage;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Graphs Init", CategoryName = Categories.Value_Graphs_Nodes, Height = 125f, Width = 250f, colorR = 196, colorG = 156, colorB = 93)]
	public class ValueGraphInit : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.List, FieldName = "Value Graphs")]
		private List<ValueGraph> valueGraphList = new List<ValueGraph>();

		//////////////////////SLOTS//////////////////////

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();
		public override bool SlotIn1 { get { return true; } }
		public override List<LogicTransition> SlotOut1 { get { return slotOut1; } set { slotOut1 = value; } }

		public override string GetHelpString()
		{
			string retuntString;

			retuntString = "Description: Initialises Value Graph." +
						   "\n" + "\n" + "Params: Value graphs to initialise." + "\n" + "\n" +
						   "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			// Null entries are skipped, and an empty list does nothing but still returns S1.
			for (int i = 0; i < valueGraphList.Count; i++)
			{
				if (valueGraphList[i] != null)
				{
					// Graphs are initialised in list order, so a graph listed twice is initialised
					// twice.
					valueGraphList[i].InitAllValues();
				}
			}

			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			ValueGraphInit cp = base.MakeCopyOfLogicNode(typeof(ValueGraphInit)) as ValueGraphInit;
			// The copy shares the same transition list and graph list with this node, since both
			// are List references.
			cp.slotOut1 = slotOut1;
			cp.valueGraphList = valueGraphList;
			return cp;
		}
	}
}
