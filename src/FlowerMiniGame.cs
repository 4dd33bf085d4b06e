/*
 * Runs a puzzle that is won when the left and right rotating circles are both inside finish
 * trigger zones at the same time. Trigger enter and exit callbacks keep an inFinish flag per
 * circle, and each entry asks the base class to check for the end.
 */
using UnityEngine;
using FENTATRA.House.Core.MiniGames;
using FENTATRA.House.Core.InputControl;

/// <summary>
/// Mini juego donde se debe centrar 2 flores
/// </summary>
public class FlowerMiniGame : BaseMiniGame, IEnterTriggerZoneHandleActionObject, IExitTriggerZoneHandleActionObject
{
    #region PRIVATE CLASSES
    [System.Serializable]
    private class CircleInformation{
        public SnapNormalRotationActionObject circle = null;
        [HideInInspector]
        public bool inFinish = false;
    }
    #endregion

    #region PRIVATE MEMBERS
    [SerializeField]
    private CircleInformation leftCircle = null;
    [SerializeField]
    private CircleInformation rightCircle = null;
    [SerializeField]
    private SnapNormalRotationActionObject middleCircle = null;

    private const string RIGHT_CIRCLE_ZONE_OBS = "RightCircleInZone";
    private const string LEFT_CIRCLE_ZONE_OBS = "LeftCircleInZone";
    #endregion

    #region PRIVATE METHODS

    public override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Comprueba si terminó el mini juego.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool finished = false;

        // Both flags must be true together; leaving a zone clears a flag, so an earlier entry
        // stops counting once that circle moves out.
        if (correctStageUsage() && leftCircle.inFinish && rightCircle.inFinish)
        {
            finished = true;
        }

        return finished;
    }

    /// <summary>
    /// Activamos el collider que necesitamos
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();
        leftCircle.circle.enabledAllRigidBodyColliders(true);
        rightCircle.circle.enabledAllRigidBodyColliders(true);
    }

    /// <summary>
    /// Desactivamos los colliders
    /// </summary>
    public override void exitMiniGame()
    {
        base.exitMiniGame(); 
        leftCircle.circle.deactivateAO(true, true, true, false);
        rightCircle.circle.deactivateAO(true, true, true, false);
    }
    #endregion

    #region INTERFACE METHODS

    /// <summary>
    /// The zone name is ignored; an action object that is neither circle sets no flag but still
    /// runs the end check.
    /// </summary>
    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        SnapNormalRotationActionObject aoCasted = currentAO as SnapNormalRotationActionObject;
        if(aoCasted == leftCircle.circle)
        {
            leftCircle.inFinish = true;
        }
        else if(aoCasted == rightCircle.circle)
        {
            rightCircle.inFinish = true;
        }
        CheckEndMiniGame();
    }

    /// <summary>
    /// Clears the flag without an end check, since a false flag can only make IsMiniGameFinished
    /// return false.
    /// </summary>
    public void OnExitTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        SnapNormalRotationActionObject aoCasted = currentAO as SnapNormalRotationActionObject;
        if (aoCasted == leftCircle.circle)
        {
            leftCircle.inFinish = false;
        }
        else if (aoCasted == rightCircle.circle)
        {
            rightCircle.inFinish = false;
        }
    }
    #endregion
}
