/*
 * Drives the rotation of listed action objects from a phase. For each object not under user
 * control, it calls firstInitValues and stopObject(false) and builds start and end Euler angles.
 * It then interpolates between them by the curve-shaped phase and writes the rotation in local or
 * world space. Finally it passes the phase to the object's own setObjectByPhase. The angle and the
 * object phase can be inverted separately.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeAnglesServeAOObserver : BaseServeObserver
    {

        [SerializeField] private Vector3 startingAngles;
        [SerializeField] private Vector3 endingAngles;

        [SerializeField] public bool invertSourcePhase;
        [SerializeField] public bool invertPhaseOnAO;

        [SerializeField] private List<BaseActionObject> objectsToSet = new List<BaseActionObject>();

        [SerializeField] private bool useX = true;
        [SerializeField] private bool useY = true;
        [SerializeField] private bool useZ = true;


        [SerializeField] private bool useLocalSpace = true;
        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        public override void updateServeObserver(float phase, BaseActionObject ao)
        {

            // The curve reshapes the phase before interpolation; Vector3.Lerp later clamps the
            // result to 0..1.
            var evaluate = modificationCurve.Evaluate(phase);

            for (int i = 0; i < objectsToSet.Count; i++)
            {
                // Objects the user is currently controlling are skipped, so this observer does not
                // override direct input.
                if (!objectsToSet[i].ControlByUser)
                {
                    objectsToSet[i].firstInitValues();
                    objectsToSet[i].stopObject(false);

                    Vector3 startingAnglesTemp = Vector3.zero;
                    float axisX, axisY, axisZ;

                    // A disabled axis takes the object's current angle for both start and end, so
                    // interpolation leaves that axis where it is. Enabled axes take the configured
                    // values.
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

                    // Euler angles are interpolated per component, not along the shortest arc.
                    // From (0,0,0) to (0,90,0) at 0.5 gives (0,45,0), but from 0 to 350 the
                    // midpoint is 175.
                    var rotation = Quaternion.Euler(Vector3.Lerp(startingAnglesTemp, endingAnglesTemp, !invertSourcePhase ? evaluate : 1 - evaluate));

                    if (useLocalSpace)
                        objectsToSet[i].transform.localRotation = rotation;
                    else
                        objectsToSet[i].transform.rotation = rotation;

                    // Uses the raw phase, not the curve value, so with a non-linear curve the
                    // object's phase and its angle follow different mappings.
                    objectsToSet[i].setObjectByPhase(!invertPhaseOnAO ? phase : 1 - phase);
                }
            }
        }
    }
}
