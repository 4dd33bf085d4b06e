/*
 * Records a chosen stage as the stored last-visited stage of the chapter stage graph, then writes
 * a boolean as 1 or 0 into each listed value node, and continues through S1. The value-writing
 * part matches ValueNodeManualBoolSet; the stage step runs before it.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Graphs.Stage;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Manual Bool SetStage", CategoryName = Categories.Value_Graphs_Nodes, Height = 150f, Width = 280f, colorR = 255, colorG = 149, colorB = 93)]
	public class ValueNodeManualBoolSetWithStage : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldName = "Value to set:", FieldWidth = 80, CountSpace = 1)]
		private bool valueToSet = false;

		/// <summary>
		/// Only its StageName is used, passed to the stage manager on finish.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.StageNode, FieldName = "Stage to set:")]
		private StageNode stage;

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

			// The stage manager is fetched from its singleton on each finish, not cached between
			// runs.
			StageManager stageM = MonoSingleton<StageManager>.Instance();

			// Recorded before the values are written, so the stored stage changes even when the
			// node list is empty.
			stageM.ChapterStageGraphP.SetStoredLastVisitedStage(stage.StageName);

			float val;

			// True writes 1 and false writes 0 to every target.
			if (valueToSet)
			{
				val = 1f;
			}
			else
			{
				val = 0f;
			}

			// Null entries are skipped; a duplicate entry just receives the same value again.
			for (int i = 0; i < valueNodeList.List.Count; i++)
			{
				if (valueNodeList.List[i] != null)
				{
					valueNodeList.List[i].Value = val;
				}
			}

			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			ValueNodeManualBoolSetWithStage cp = base.MakeCopyOfLogicNode(typeof(ValueNodeManualBoolSetWithStage)) as ValueNodeManualBoolSetWithStage;
			// The transition list is shared with the copy, not duplicated.
			cp.slotOut1 = slotOut1;
			cp.valueToSet = valueToSet;
			cp.valueNodeList = valueNodeList;
			cp.stage = stage;
			return cp;
		}
	}
}
