/*
 * A descriptive graph node that only holds free text for annotating a graph. It overrides no slots
 * or execution methods, and its only behaviour is carrying its text into copies.
 */
using FENTATRA.House.Attributes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNode(Name = "Large Note", CategoryName = Categories.Descriptive, Height = 200f, Width = 300f, colorR = 195, colorG = 196, colorB = 139, isEventVerifer = false)]
	public class LargeNote : BaseLogicNode
	{
		[SerializeField]
		private string largeNote = string.Empty;

		public override string GetHelpString()
		{
			return "Description: Large Note.\n\nParams: N/A.\n\nIn:  N/A.\n\nOut:  N/A.\n\nDuration: N/A.\n\n";
		}

		public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
		{
			// The local variable shadows the field, which is why this.largeNote is needed to read
			// the source node's text.
			LargeNote largeNote = (base.MakeCopyOfLogicNode(typeof(LargeNote)) as LargeNote);
			largeNote.largeNote = this.largeNote;
			return largeNote;
		}
	}
}
