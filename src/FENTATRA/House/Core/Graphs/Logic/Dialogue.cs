using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.Powers;
using FENTATRA.General.Helpers;
using FENTATRA.House.Attributes;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNode(
			Name = "Dialogue",
			CategoryName = Categories.Core,
			Height = 100f,
			Width = 350f,
			colorR = 105,
			colorG = 140,
			colorB = 145,
			isEventVerifer = false
			)]
	public class Dialogue : BaseLogicNode
	{
		public enum DialogueOperationEnum
		{
			StartDialogue,
			CancelDialogue,
			FastForwardDialogue,
			ContinueDialogue,
			CanUseCancelDialogue,
			CanUseFForContDialogue,
			/// <summary>
			/// This value falls to the default branch and does nothing. It keeps its position so
			/// that serialized enum values stay stable.
			/// </summary>
			NOTUSED_ChangeFastForwardOrContinueDialogueBtnType
		}

		[SerializeField] FENTATRA.House.Core.Managers.DialogueDescriptor dialogueDescriptor;
		[SerializeField] DialogueOperationEnum dialogueOperation;

		/// <summary>
		/// This value is read only by the two CanUse operations.
		/// </summary>
		[SerializeField] bool value;

		[SerializeField] private List<LogicTransition> slotOut1 = new List<LogicTransition>();

		public override bool SlotIn1
		{
			get { return true; }
		}

		public override List<LogicTransition> SlotOut1
		{
			get { return slotOut1; }
			set
			{
				slotOut1 = value;
			}
		}

		public override string GetHelpString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Called before node execution.
		/// </summary>
		/// <param name="timeStart">Time at start.</param>
		/// <param name="signalINFlags">All signals in slot inputs.</param>
		/// <param name="logic">Reference to LogicHandler.</param>
		public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
		{
			base.NodeExecutionStart(timeStart, signalINFlags, logic);
		}

		/// <summary>
		/// Called after fixed update. Execute only if node state is alive and NodeDuration > 0f.
		/// </summary>
		/// <param name="deltaTime">Delta time between fixed updates.</param>
		public override void NodeExecutionUpdate(float deltaTime)
		{
			base.NodeExecutionUpdate(deltaTime);
		}
		 
		/// <summary>
		/// Called after node execution finish.
		/// </summary>
		/// <returns>Return vector of signals that should go to other nodes.</returns>
		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			switch (dialogueOperation)
			{
				case DialogueOperationEnum.StartDialogue:
					// StartDialogue is the only operation that uses dialogueDescriptor.
					MonoSingleton<DialogueManager>.Instance().StartDialogue(dialogueDescriptor);
					break;
				case DialogueOperationEnum.CancelDialogue:
					MonoSingleton<DialogueManager>.Instance().CancelDialogue();
					break;
				case DialogueOperationEnum.FastForwardDialogue:
					MonoSingleton<DialogueManager>.Instance().FastForwardDialogue();
					break;
				case DialogueOperationEnum.ContinueDialogue:
					MonoSingleton<DialogueManager>.Instance().ContinueDialogue();
					break;
				case DialogueOperationEnum.CanUseCancelDialogue:
					MonoSingleton<DialogueManager>.Instance().SetCanUseCancelDialogue(this.value);
					break;
				case DialogueOperationEnum.CanUseFForContDialogue:
					MonoSingleton<DialogueManager>.Instance().SetCanUseFForContDialogue(this.value);
					break;
				// Unhandled operations still return S1.
				default:
					break;
			}

			return NodeSlotEnum.S1;
		}

		/// <summary>
		/// Call only over instance of
		/// </summary>
		/// <returns>Copy of this BaseLogicNode.</returns>
		public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
		{
			var copyClass = base.MakeCopyOfLogicNode(typeof(Dialogue)) as Dialogue;
			copyClass.slotOut1 = this.slotOut1;
			copyClass.dialogueDescriptor = this.dialogueDescriptor;
			copyClass.dialogueOperation = this.dialogueOperation;
			copyClass.value = this.value;

			return copyClass;
		}
	}
}
