/*
 * Sets the rotation of each listed Transform from a phase. It interpolates between configured
 * start and end Euler angles after reshaping the phase with a curve. Unlike the action-object
 * variant, it applies to every listed transform and touches no action-object state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeAnglesServeObserver : BaseServeObserver
    {
        [SerializeField] private Vector3 startingAngles;
        [SerializeField] private Vector3 endingAngles;

        public bool invertSourcePhase;

        [SerializeField] private List<Transform> objectsToSet = new List<Transform>();
        [SerializeField] private bool useX = true;
        [SerializeField] private bool useY = true;
        [SerializeField] private bool useZ = true;

        [SerializeField] private bool useLocalSpace = true;
        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        public override void updateServeObserver(float phase, BaseActionObject ao)
        {
            // Evaluated once per call and shared by all transforms; Vector3.Lerp clamps it to
            // 0..1.
            var evaluate = modificationCurve.Evaluate(phase);

            for (int i = 0; i < objectsToSet.Count; i++)
            {
                Vector3 startingAnglesTemp = Vector3.zero;
                float axisX, axisY, axisZ;

                // For a disabled axis, start and end both read that axis from the transform's
                // current rotation in the chosen space, so it stays put.
                if (useX)
                    axisX = startingAngles.x;
                else if (useLocalSpace)
                    axisX = objectsToSet[i].transform.localRotation.eulerAngles.x;
                else
                    axisX = objectsToSet[i].transform.rotation.eulerAngles.x;

                if (useY)
                    axisY = startingAngles.y;
                else if (useLocalSpace)
                    axisY = objectsToSet[i].transform.localRotation.eulerAngles.y;
                else
                    axisY = objectsToSet[i].transform.rotation.eulerAngles.y;

                if (useZ)
                    axisZ = startingAngles.z;
                else if (useLocalSpace)
                    axisZ = objectsToSet[i].transform.localRotation.eulerAngles.z;
                else
                    axisZ = objectsToSet[i].transform.rotation.eulerAngles.z;

                startingAnglesTemp = new Vector3(axisX, axisY, axisZ);

                Vector3 endingAnglesTemp = Vector3.zero;

                if (useX)
                    axisX = endingAngles.x;
                else if (useLocalSpace)
                    axisX = objectsToSet[i].transform.localRotation.eulerAngles.x;
                else
                    axisX = objectsToSet[i].transform.rotation.eulerAngles.x;

                if (useY)
                    axisY = endingAngles.y;
                else if (useLocalSpace)
                    axisY = objectsToSet[i].transform.localRotation.eulerAngles.y;
                else
                    axisY = objectsToSet[i].transform.rotation.eulerAngles.y;

                if (useZ)
                    axisZ = endingAngles.z;
                else if (useLocalSpace)
                    axisZ = objectsToSet[i].transform.localRotation.eulerAngles.z;
                else
                    axisZ = objectsToSet[i].transform.rotation.eulerAngles.z;

                endingAnglesTemp = new Vector3(axisX, axisY, axisZ);

                // Component-wise Lerp: start (0,0,0), end (0,90,0) and evaluate 0.25 give
                // (0,22.5,0), or (0,67.5,0) when inverted. Going from 10 to 350 sweeps through
                // 180, not the short way.
                var rotation = Quaternion.Euler(Vector3.Lerp(startingAnglesTemp, endingAnglesTemp, !invertSourcePhase ? evaluate : 1 - evaluate));

                // The flag that chose which rotation to read also chooses which to write, so both
                // stay in one space.
                if (useLocalSpace)
                    objectsToSet[i].transform.localRotation = rotation;
                else
                    objectsToSet[i].transform.rotation = rotation;
            }
        }
    }
}
