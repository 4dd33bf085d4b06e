/*
 * Runs a puzzle of three snapping circles and a lever, won when each circle rests on its own
 * finishSnap and a trigger zone is entered. Snap start and end callbacks keep a per-circle endSnap
 * flag, and the lever's colliders are on only while all three flags are true. Between enter and
 * exit, a PowerChanged subscription records whether the power was active at any point, and a win
 * with no power use unlocks an achievement. A trigger entry without a win sends rotation signals
 * for the top circle and, in a chain, for the middle and bottom circles resting on contact snaps.
 */
using UnityEngine;
using FENTATRA.House.Core.MiniGames;
using FENTATRA.House.Core.InputControl;
using System;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core;



/// <summary>
/// Mini juego de los tres círculos del ascensor.
/// Para ganarlo se debe alinear bien los tres círculos y bajar la palanca.
/// </summary>
public class ElevatorMiniGame : BaseMiniGame, IStartSnappingHandlerActionObject, IEndSnappingHandlerActionObject,
    IEnterTriggerZoneHandleActionObject
{
    #region PRIVATE CLASSES
    [System.Serializable]
    private class CircleInformation
    {
        public SnapLinearCustomCurveMovementActionObject circle = null;
        public CustomSnapForCurvePoint finishSnap = null;
        [HideInInspector]
        public bool endSnap = true;
        public CustomSnapForCurvePoint[] rotationTriggerContacts = null;
    }
    #endregion

    #region PRIVATE MEMBERS
    [SerializeField]
    private CircleInformation upCircle = null;
    [SerializeField]
    private CircleInformation middleCircle = null;
    [SerializeField]
    private CircleInformation downCircle = null;
    [SerializeField]
    private SnapNormalRotationActionObject lever = null;

    private const string MINIGAME_FINISH_AND_STOP = "FINISH_CIRCLES_MINIGAME";

    private const string LEVER_UP = "LEVER_UP";

    private const string TOP_CIRCLE_ROTATION = "TOP_CIRCLE_ROTATION";
    private const string MIDDLE_CIRCLE_ROTATION = "MIDDLE_CIRCLE_ROTATION";
    private const string BOTTOM_CIRCLE_ROTATION = "BOTTOM_CIRCLE_ROTATION";

    /// <summary>
    /// Indica si se usó el poder durante el mini juego
    /// </summary>
    private bool wasOculusUse = false;

    [SerializeField]
    private AchievementIDHolder achiHolder = null;

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Only ever sets the flag, so turning the power off later does not clear it.
    /// </summary>
    private void changePower(bool active)
    {
        if (active)
        {
            wasOculusUse = true;
        }
    }
    /// <summary>
    /// Comprueba si termino el mini juego
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool finished = false;

        // Snap infos are compared by reference, so each circle must rest exactly on its own
        // finishSnap.
        if (correctStageUsage() && upCircle.circle.getCurrentSnapInfoIfExist() == upCircle.finishSnap
            && middleCircle.circle.getCurrentSnapInfoIfExist() == middleCircle.finishSnap
            && downCircle.circle.getCurrentSnapInfoIfExist() == downCircle.finishSnap)
        {
            finished = true;
            // Attempted on every successful check, and only when no power was used and an
            // AchievementManager instance exists.
            if (!wasOculusUse && AchievementManager.Instance(false) != null)
            {
                AchievementManager.Instance(false).UnlockAchievement(achiHolder.AchievementID, 100d);
            }
            
        }
        return finished;
    }

    /// <summary>
    /// Activamos el collider que necesitamos
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();
        upCircle.circle.enabledAllRigidBodyColliders(true);
        middleCircle.circle.enabledAllRigidBodyColliders(true);
        downCircle.circle.enabledAllRigidBodyColliders(true);

        enableLever();

        // Para el logro de poder
        PowersManager.Instance(false).PowerChanged += changePower;
        // Covers power that was already active when the handler was added.
        if (PowersManager.Instance(false).PowerActive)
        {
            wasOculusUse = true;
        }
    }

    /// <summary>
    /// Desactivamos las funcionalidades.
    /// </summary>
    public override void exitMiniGame()
    {
        // Removes the handler added in enterMiniGame; enter and exit must be paired, or repeated
        // entries leave duplicate handlers.
        base.exitMiniGame();
        // Para el logro de poder

        PowersManager.Instance(false).PowerChanged -= changePower;

        upCircle.circle.deactivateAO(true, true, true, false);
        middleCircle.circle.deactivateAO(true, true, true, false);
        downCircle.circle.deactivateAO(true, true, true, false);
        lever.deactivateAO(true, true, true, false);
    }

    /// <summary>
    /// Guarda el estado de snap del círculo indicado.
    /// </summary>
    private void setSnapInfo(BaseActionObject ao, bool enable)
    {
        // Any other action object, such as the lever, matches no circle and is ignored.
        if (ao == upCircle.circle)
        {
            upCircle.endSnap = enable;
        }else if(ao == middleCircle.circle)
        {
            middleCircle.endSnap = enable;
        }else if(ao == downCircle.circle)
        {
            downCircle.endSnap = enable;
        }
    }

    private void enableLever()
    {
        // For example, while the middle circle is snapping its flag is false, so the lever stays
        // locked until that snap ends.
        if (upCircle.endSnap && middleCircle.endSnap && downCircle.endSnap)
        {
            lever.enabledAllRigidBodyColliders(true);
        }
        else
        {
            lever.enabledAllRigidBodyColliders(false);
        }
    }

    #endregion

    #region INTERFACE METHODS

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        setSnapInfo(currentAO, false);
        enableLever();
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        setSnapInfo(currentAO, true);

        enableLever();
    }

    /// <summary>
    /// The triggerZone name is not checked, so any zone entry runs this.
    /// </summary>
    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        if (IsMiniGameFinished())
        {

            sendCustomSignal(MINIGAME_FINISH_AND_STOP);

        }
        else
        {
            // TOP is always sent; MIDDLE only when the middle circle rests on a contact snap, and
            // BOTTOM only when both middle and bottom do, so middle in contact with bottom out
            // sends TOP and MIDDLE.
            sendCustomSignal(TOP_CIRCLE_ROTATION);



            if (HaveContact(middleCircle))
            {
                sendCustomSignal(MIDDLE_CIRCLE_ROTATION);
                if (HaveContact(downCircle))
                {
                    sendCustomSignal(BOTTOM_CIRCLE_ROTATION);
                }
            }
        }
    }

    /// <summary>
    /// Recibe la información de un círculo y comprueba su snap con los snaps de cambio de velocidad.
    /// Si tiene el snap devolverá true, sino false.
    /// </summary>
    private bool HaveContact(CircleInformation circleInformation)
    {
        // rotationTriggerContacts must be assigned, since foreach over a null array throws.
        bool haveContact = false;
        foreach (CustomSnapForCurvePoint rotationTriggerContact in circleInformation.rotationTriggerContacts)
        {
            if (circleInformation.circle.getCurrentSnapInfoIfExist() == rotationTriggerContact)
            {
                haveContact = true;
                break;
            }
        }

        return haveContact;
    }
    #endregion
}
