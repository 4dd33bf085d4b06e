/*
 * This is a descriptive graph node that holds a single serialized text note. It declares no input
 * or output slots and no finish behaviour, and its copy carries over the note text.
 */
using FENTATRA.General.Debugging;
using FENTATRA.House.Attributes;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
    [LogicNode(Name = "Small Note", CategoryName = Categories.Descriptive, Height = 100, Width = 200, colorR = 195, colorG = 196, colorB = 139)]
    public class SmallNote : BaseLogicNode
    {
        [SerializeField]
        string smallNote;

        public override string GetHelpString()
        {
            string returnString = "Description: Small Note." +
                                "\n\nParams: N/A." +
                                "\n\nIn:  N/A." +
                                "\n\nOut:  N/A." +
                                "\n\nDuration: N/A.\n\n";
            return returnString;
        }

        public override BaseLogicNode MakeCopyOfLogicNode(System.Type type = null)
        {
            SmallNote copy = base.MakeCopyOfLogicNode(typeof(SmallNote)) as SmallNote;

            // Strings are immutable, so sharing the reference gives the copy the same text without
            // linking later edits.
            copy.smallNote = this.smallNote;

            return copy;

        }
    }
}
