/*
 * Holds a free text note in the logic graph; it has no slots and no execution overrides, and
 * copying it carries the text over.
 */
using FENTATRA.House.Attributes;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(
        Name = "Medium Note",
        CategoryName = Categories.Descriptive,
        Height = 150f, //Optimal height
        Width = 250f, //Optimal width
        colorR = 195, //Red color 0-255
        colorG = 196, //Green color 0-255
        colorB = 139)] //Blue color 0-255
    public class MediumNote : BaseLogicNode
    {
        /// <summary>
        /// The note text, serialized with the graph and copied by MakeCopyOfLogicNode.
        /// </summary>
        [SerializeField]
        private string mediumNote = string.Empty;


        public override string GetHelpString()
        {
            return "Description: Medium Note.\n\nParams: N/A.\n\nIn:  N/A.\n\nOut:  N/A.\n\nDuration: N/A.\n\n";
        }

        /// <summary>
        /// Copies only the note text after the base copy, since the node has no other state.
        /// </summary>
        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            var nodeCopy = base.MakeCopyOfLogicNode(typeof(MediumNote)) as MediumNote;
            nodeCopy.mediumNote = mediumNote;
            return nodeCopy;
        }

    }
}
