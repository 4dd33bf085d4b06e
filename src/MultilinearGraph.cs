/*
 * Holds a list of lines and can clear each line's lineIgnored flag in one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultilinearGraph : MonoBehaviour {

    public List<MultilinearLine> allGraphLines = new List<MultilinearLine>();

    public void MakeAllNotIgnore()
    {
        foreach (MultilinearLine line in allGraphLines)
        {
            line.lineIgnored = false;
        }
    }
}
