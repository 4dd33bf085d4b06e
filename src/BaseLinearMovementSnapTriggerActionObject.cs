/*
 * Snap-trigger base that exposes the same input-area offset and stop distance, here as public
 * fields.
 */
using UnityEngine;

public abstract class BaseLinearMovementSnapTriggerActionObject : BaseTriggerSnapActionObject
{
    [Header("Offset from INPUTAREA")]
    [SerializeField]
    public float offsetInputArea = 0.5f;
    [Header("Distance to STOP")]
    [SerializeField]
    public float maxDistanceToStop = 0.5f;
    
}
