/*
 * Runs an abacus puzzle in which two snapping rotation mechanisms and a set of linearly moving
 * selectors must reach target states. Action-object callbacks drive it. When one rotation starts
 * moving, the other rotation's colliders and all selectors are switched off, and they come back on
 * when that rotation finishes snapping. The wasEndMove flags record which rotation is mid-move.
 * Snapping also locks and unlocks stage movement through the LogicControllerManager singleton.
 * After each snap end or move end the base class is asked to check completion. Completion needs
 * every selector near its finish point and both rotations snapped at 180 or -180 degrees.
 */
using FENTATRA.House.Core.InputControl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AbacusMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame,
    IEndSnappingHandlerActionObject, IStartMovingHandlerActionObject, IStartSnappingHandlerActionObject, IEndMovingHandlerActionObject
{
    [System.Serializable]
    private class RotationMechanism
    {
        public SnapNormalRotationActionObject ao;
        [HideInInspector]
        public bool wasEndMove = true;
    }

    [System.Serializable]
    private class Selectors
    {
        public SnapLinearBasicMovementActionObject ao;
        /// <summary>
        /// Target position; the selector counts as placed when its action object's transform is
        /// within finishDistance of this point.
        /// </summary>
        public Transform finishPoint;
    }

    [Header("RotationsAbacus")]
    [SerializeField]
    private RotationMechanism horizontalRotation;

    [SerializeField]
    private RotationMechanism verticalRotation;


    [SerializeField]
    private ChangeAnglesServeObserver verticalObserver;


    [Header("MovingAbacus")]
    [SerializeField]
    private List<Selectors> selectors = new List<Selectors>();
    /// <summary>
    /// Inclusive threshold on world-space distance; for example, 0.05 accepts a selector 0.04 away
    /// but not one 0.06 away.
    /// </summary>
    [SerializeField]
    private float finishDistance = 0.05f;



    /// <summary>
    /// Finished only when the stage check passes, every selector is in place and both rotations sit
    /// at a half turn (180 or -180). A rotation snapped at 0 or 360 leaves the puzzle unfinished.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool act = false;
        if (correctStageUsage() && isFinishCorrect())
        {
            if (horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == 180 || horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == -180)
            {
                if (verticalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == 180 || verticalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == -180)
                {
                    act = true;
                }
            }
        }

        return act;

    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        // Restores collider state from the wasEndMove flags, so entering while a rotation is
        // marked mid-move keeps the other rotation disabled.
        handleRotationsAO();
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        horizontalRotation.ao.deactivateAO(true, true, true);
        verticalRotation.ao.deactivateAO(true, true, true);
        deactivateSelectors();
    }
    private void enableSelectors(bool enable)
    {
        foreach (var item in selectors)
        {
            item.ao.enabledAllRigidBodyColliders(enable);
        }
    }
    private void deactivateSelectors()
    {
        foreach (var item in selectors)
        {
            item.ao.deactivateAO(true, true, true);
        }
    }
    public void handleRotationsAO()
    {
        // If both rotations are idle, everything is enabled. Otherwise only the moving rotation
        // keeps its colliders, and the selectors are left as they are.
        if (horizontalRotation.wasEndMove && verticalRotation.wasEndMove)
        {
            verticalRotation.ao.enabledAllRigidBodyColliders(true);
            horizontalRotation.ao.enabledAllRigidBodyColliders(true);
            enableSelectors(true);
        }
        else if (!horizontalRotation.wasEndMove)
        {
            verticalRotation.ao.enabledAllRigidBodyColliders(false);
            horizontalRotation.ao.enabledAllRigidBodyColliders(true);

        }
        else if (!verticalRotation.wasEndMove)
        {
            verticalRotation.ao.enabledAllRigidBodyColliders(true);
            horizontalRotation.ao.enabledAllRigidBodyColliders(false);

        }
    }

    #region INTERFACE_ACTIVATORS
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Releases the stage-movement lock taken in OnStartSnappingActionObject.
        FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance(false).unlockControl(FENTATRA.House.Core.LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);

        var actObject = currentAO as SnapNormalRotationActionObject;
        if (horizontalRotation.ao == actObject)
        {
            horizontalRotation.wasEndMove = true;
            verticalRotation.ao.enabledAllRigidBodyColliders(true);
            enableSelectors(true);
            // A horizontal half turn inverts the vertical observer's source phase, and a full or
            // zero turn restores it. Any other angle leaves the flag unchanged.
            if (horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == 180 || horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == -180)
            {
                verticalObserver.invertSourcePhase = true;
            }
            else if (horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == 360 || horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == -360 || horizontalRotation.ao.getCurrentSnapInfoIfExist().snapAngle == 0)
            {
                verticalObserver.invertSourcePhase = false;
            }
        }

        else if (verticalRotation.ao == actObject)
        {
            verticalRotation.wasEndMove = true;
            horizontalRotation.ao.enabledAllRigidBodyColliders(true);
            enableSelectors(true);
        }

        CheckEndMiniGame();
    }


    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        var actObject = currentAO as SnapNormalRotationActionObject;
        if (horizontalRotation.ao == actObject)
        {
            horizontalRotation.wasEndMove = false;
            // The other rotation and all selectors stay off until this rotation finishes snapping.
            verticalRotation.ao.enabledAllRigidBodyColliders(false);
            deactivateSelectors();
        }
        else if (verticalRotation.ao == actObject)
        {
            verticalRotation.wasEndMove = false;
            horizontalRotation.ao.enabledAllRigidBodyColliders(false);
            deactivateSelectors();
        }
    }

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Blocks moving between stages while a snap is in progress; the matching unlock is in
        // OnEndSnappingActionObject.
        FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance(false).lockControl(FENTATRA.House.Core.LogicControllerManager.GameControlingFlagsEnum.MoveBetweenStages);
    }

    private bool checkCloseDistance(Vector3 transform, Vector3 otherTransform)
    {
        bool act = false;
        if (Vector3.Distance(transform, otherTransform) <= finishDistance)
        {
            act = true;
        }

        return act;
    }
    private bool isFinishCorrect()
    {
        var act = true;
        // Stops at the first selector out of range; with no selectors, the result stays true.
        for (int i = 0; i < selectors.Count; i++)
        {
            if (!checkCloseDistance(selectors[i].ao.transform.position, selectors[i].finishPoint.position))
            {
                act = false;
                break;
            }
        }
        return act;
    }

    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        // Re-checks completion whenever any watched action object stops moving, such as a selector
        // reaching its finish point.
        CheckEndMiniGame();
    }

    #endregion
}
