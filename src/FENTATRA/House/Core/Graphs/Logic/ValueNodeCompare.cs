/*
 * Compares two float operands and routes the graph through S1 when the chosen comparison holds,
 * and through S2 otherwise. Each operand is either a literal or the current Value of a value node,
 * with a missing node read as 0. The decision is made once, in NodeExecutionFinish. The only
 * output is the returned slot; no value node is written.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Compare", CategoryName = Categories.Value_Graphs_Nodes, Height = 182f, Width = 250f, colorR = 184, colorG = 133, colorB = 72)]
	public class ValueNodeCompare : BaseLogicNode
	{
		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, ID = 1, FieldName = "Use Val")]
		private bool useValForFirst = true;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, DepedencyAND = 1, FieldName = "FirstVal:")]
		private float firstVal;

		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, DepedencyANDNeg = 1, FieldName = "Node")]
		private ValueNode firstValNode;

		[SerializeField, GUILogicField(GUIType = GUIType.Enum)]
		private CompareOperationEnum compareOperation;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, ID = 2, FieldName = "Use Val")]
		private bool useValForSecond = true;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, DepedencyAND = 2, FieldName = "SecondVal:")]
		private float secondVal;

		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, DepedencyANDNeg = 2, FieldName = "Node")]
		private ValueNode secondValNode;

		/// <summary>
		/// Each member tests first against second in the order written; for example, Less means
		/// first &lt; second.
		/// </summary>
		private enum CompareOperationEnum
		{
			Less,
			LessOrEqual,
			Equal,
			GreaterOrEqual,
			Greater
		}

		//////////////////////SLOTS//////////////////////

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();
		public override bool SlotIn1 { get { return true; } }
		public override List<LogicTransition> SlotOut1 { get { return slotOut1; } set { slotOut1 = value; } }

		/// <summary>
		/// Outgoing transitions taken when the comparison is false.
		/// </summary>
		[SerializeField]
		private List<LogicTransition> slotOut2 = new List<LogicTransition>();
		public override List<LogicTransition> SlotOut2 { get { return slotOut2; } set { slotOut2 = value; } }

		public override string GetHelpString()
		{
			string retuntString;

			retuntString = "Description: Porovna dve hodnoty." +
						   "\n\nNOTE: NULL(Nevybrany ziadnu value node) tak sa nahradi hodnotou 0" +
						   "\n" + "\n" + "Params:" + "\n->Prva Hodnota moze byt Manualne zadana alebo ValueNode\n->Operacia ktoru pouzivane\n->Druha Hodnota moze byt Manualne zadana alebo ValueNode." + "\n" + "\n" +
						   "In: Iba I1" + "\n" + "\n" +
						   "Out: Ak je podmienka splnena tak O-1 inak O-2" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			// Defaulting to S2 means that any failed test, and any operation value not matched
			// below, leaves through the false branch.
			NodeSlotEnum res = NodeSlotEnum.S2;

			float first, second;

			if (useValForFirst)
			{
				first = firstVal;
			}
			else
			{
				// A null node reads as 0, so comparing against an unset node compares against 0.
				first = !(firstValNode == null) ? firstValNode.Value : 0f;
			}

			if (useValForSecond)
			{
				second = secondVal;
			}
			else
			{
				second = !(secondValNode == null) ? secondValNode.Value : 0f;
			}


			// Every comparison involving NaN is false, so NaN on either side always ends in S2.
			switch (compareOperation)
			{
				case CompareOperationEnum.Equal:
					{
						// Uses exact float equality with no tolerance, so values reached by
						// different arithmetic steps may not match.
						if (first == second)
						{
							res = NodeSlotEnum.S1;
						}
					}
					break;

				case CompareOperationEnum.Greater:
					{
						if (first > second)
						{
							res = NodeSlotEnum.S1;
						}
					}
					break;

				case CompareOperationEnum.GreaterOrEqual:
					{
						if (first >= second)
						{
							res = NodeSlotEnum.S1;
						}
					}
					break;

				case CompareOperationEnum.Less:
					{
						// Example: with first 3 and second 5, Less and LessOrEqual give S1, while
						// Equal, GreaterOrEqual and Greater give S2.
						if (first < second)
						{
							res = NodeSlotEnum.S1;
						}
					}
					break;

				case CompareOperationEnum.LessOrEqual:
					{
						if (first <= second)
						{
							res = NodeSlotEnum.S1;
						}
					}
					break;
			}

			return res;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			// Both transition lists are shared with the copy, not duplicated.
			ValueNodeCompare cp = base.MakeCopyOfLogicNode(typeof(ValueNodeCompare)) as ValueNodeCompare;
			cp.slotOut1 = slotOut1;
			cp.slotOut2 = slotOut2;
			cp.useValForFirst = useValForFirst;
			cp.firstVal = firstVal;
			cp.firstValNode = firstValNode;
			cp.compareOperation = compareOperation;
			cp.useValForSecond = useValForSecond;
			cp.secondVal = secondVal;
			cp.secondValNode = secondValNode;
			return cp;
		}
	}
}
