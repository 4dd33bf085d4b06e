/*
 * Computes first op second on floats, writes the result into a chosen value node, and continues
 * through S1. Each operand comes either from a literal typed on the node or from the current Value
 * of a value node, chosen by its own toggle. A missing node reads as 0. All work happens in
 * NodeExecutionFinish, which reads both operands before writing, so the result node may also be
 * one of the operands.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNodeAttribute(Name = "Value Node - Arithmetic", CategoryName = Categories.Value_Graphs_Nodes, Height = 200f, Width = 250f, colorR = 184, colorG = 133, colorB = 72)]
	public class ValueNodeArithmetic : BaseLogicNode
	{

		//////////////////////SERIZALIZED FIELDS//////////////////////

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, ID = 1 ,FieldName = "Use Val")]
		private bool useValForFirst = true;

		/// <summary>
		/// Used only when useValForFirst is true; otherwise firstValNode supplies the operand.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, DepedencyAND = 1, FieldName = "FirstVal:")]
		private float firstVal;

		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, DepedencyANDNeg = 1, FieldName = "Node")]
		private ValueNode firstValNode;

		[SerializeField, GUILogicField(GUIType = GUIType.Enum)]
		private ArithmeticOperationEnum operation;

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, ID = 2, FieldName = "Use Val")]
		private bool useValForSecond = true;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, DepedencyAND = 2, FieldName = "SecondVal:")]
		private float secondVal;

		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, DepedencyANDNeg = 2, FieldName = "Node")]
		private ValueNode secondValNode;

		/// <summary>
		/// If this is left empty, the result is computed and then discarded.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.ValueNode, FieldName = "Result Node", Label = "Required Result Value Node")]
		private ValueNode resultValNode;

		private enum ArithmeticOperationEnum
		{
			Addition,
			Subtraction,
			Multiplication,
			Division
		}

		//////////////////////SLOTS//////////////////////

		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();
		public override bool SlotIn1 { get { return true; } }
		public override List<LogicTransition> SlotOut1 { get { return slotOut1; } set { slotOut1 = value; } }

		public override string GetHelpString()
		{
			string retuntString;

			retuntString = "Description: Vykona aritmeticku operaciu na prvej a druhej hodnote." +
						   "\n\nNOTE:Pri deleni nulou je vysledok vzdy 0. Ak je hodnota NULL(Nevybrany ziadnu value node) tak sa nahradi hodnotou 0. Ak nie je vybrany result value node vysledok sa nikde nezapise!\n" +
						   "\n" + "Params:" + "\n->Prva Hodnota moze byt Manualne zadana alebo ValueNode\n->Operacia ktoru pouzivane\n->Druha Hodnota moze byt Manualne zadana alebo ValueNode." + "\n" + "\n" +
						   "In: Iba I1" + "\n" + "\n" +
						   "Out: Vzdy O1" + "\n" + "\n" +
						   "Duration: 0" + "\n" + "\n";

			return retuntString;
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();

			float first, second;
			// Starts at 0, which is also what remains for an operation value outside the four
			// cases.
			float res = 0f;

			if (useValForFirst)
			{
				first = firstVal;
			}
			else {
				// A null node gives 0, so a missing operand acts as 0 instead of throwing.
				first = !(firstValNode == null) ? firstValNode.Value : 0f;
			}

			if (useValForSecond)
			{
				second = secondVal;
			}
			else {
				second = !(secondValNode == null) ? secondValNode.Value : 0f;
			}

			switch (operation)
			{
				case ArithmeticOperationEnum.Addition:
					{
						res = first + second;
					}
					break;

				case ArithmeticOperationEnum.Subtraction:
					{
						res = first - second;
					}
					break;

				case ArithmeticOperationEnum.Multiplication:
					{
						// This is float arithmetic, so overflow gives infinity rather than an
						// exception.
						res = first * second;
					}
					break;

				case ArithmeticOperationEnum.Division:
					{
						// Division by zero logs an error and gives 0; for example, 7 / 0 gives 0
						// while 7 / 2 gives 3.5. Negative zero compares equal to 0, so it takes
						// the error branch too.
						if (second != 0)
						{
							res = first / second;
						}
						else
						{
							Logging.LogError("Division by Zero.", 11);
							res = 0f;
						}
					}
					break;
			}

			// For example, a literal first of 7, a node second of 2 and Subtraction write 5 here.
			if(resultValNode != null)
            {
				resultValNode.Value = res;
            }

			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			// Node references are copied as references, so the copy reads and writes the same
			// value nodes.
			ValueNodeArithmetic cp = base.MakeCopyOfLogicNode(typeof(ValueNodeArithmetic)) as ValueNodeArithmetic;
			cp.slotOut1 = slotOut1;
			cp.useValForFirst = useValForFirst;
			cp.firstVal = firstVal;
			cp.firstValNode = firstValNode;
			cp.operation = operation;
			cp.useValForSecond = useValForSecond;
			cp.secondVal = secondVal;
			cp.secondValNode = secondValNode;
			cp.resultValNode = resultValNode;
			return cp;
		}
	}
}
