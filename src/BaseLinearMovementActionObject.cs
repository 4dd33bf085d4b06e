/*
 * Abstract zone action object that only adds two inspector-tuned distances, an input-area offset
 * and a stop distance, for subclasses.
 */
using UnityEngine;

public abstract class BaseLinearMovementActionObject : FENTATRA.House.Core.InputControl.BaseZoneActionObject
{
    [Header("Offset from INPUTAREA")]
    [SerializeField]
    protected float offsetInputArea = 0.5f;
    [Header("Distance to STOP")]
    [SerializeField]
    protected float maxDistanceToStop = 0.5f;
}
