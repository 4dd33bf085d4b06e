/*
 * A segment between two transforms, with lists of lines linked at each end and an ignore flag;
 * APos and BPos read the end points' current world positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultilinearLine : MonoBehaviour {

    public Transform PointA;
    public Transform PointB;
    [HideInInspector]
    public bool lineIgnored;
    public List<MultilinearLine> ConnectionFromPointA = new List<MultilinearLine>();
    public List<MultilinearLine> ConnectionFromPointB = new List<MultilinearLine>();

    public Vector3 APos
    {
        get {
            return PointA.position;
        }
    }
    public Vector3 BPos
    {
        get
        {
            return PointB.position;
        }
    }
}
