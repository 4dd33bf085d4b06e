/*
 * Runs a puzzle where each controller is slid into a trigger zone, which sets its spiral spinning
 * and marks it done; leaving the zone stops the spin and clears the mark. Once every controller is
 * done, the finish check stops and deactivates all controllers and restarts every spiral. It also
 * sets rotateFinish so that later trigger events are ignored. Spirals turn in open-ended
 * coroutines that only StopCoroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;
using FENTATRA.House.Attributes;

public class ArchAngelBottomMiniGame: FENTATRA.House.Core.MiniGames.BaseMiniGame, IEnterTriggerZoneHandleActionObject, IExitTriggerZoneHandleActionObject
{

    [System.Serializable]
    private class Controller
    {
        public SnapLinearBasicMovementCustomDefinedActionObject ao;
        public Transform spiral;
        [HideInInspector]
        public Coroutine rotationCour;
        [HideInInspector]
        public bool isDone;
    }

    [SerializeField]
    private List<Controller> controllers = new List<Controller>();

    /// <summary>
    /// Spin speed in degrees per second, applied negated, so the spiral turns -360 degrees each
    /// second.
    /// </summary>
    float speedRotateWheel = 360;


    /// <summary>
    /// Set once all spirals are restarted at the end. From then on the trigger handlers do nothing,
    /// and nothing in this class clears it.
    /// </summary>
    private bool rotateFinish = false;
    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Has side effects: when it reports finished, it also freezes and deactivates the controllers
    /// and starts the final spin.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        var act = false;
        if (correctStageUsage() && checkAllControllersDone())
        {
            act = true;
            stopAllObjects();
            enableControllers(false);
            startRotateAll();
        }
        return act;
    }

    private void stopAllObjects()
    {
        foreach (var item in controllers)
        {
            item.ao.stopObject(false);
        }
    }

    private bool checkAllControllersDone()
    {
        var act = true;
        foreach (var item in controllers)
        {
            if (!item.isDone)
            {
                act = false;
                break;
            }
        }
        return act;
    }

    private void enableControllers(bool enable)
    {


        foreach (var item in controllers)
        {
            if (enable)
                item.ao.enabledAllRigidBodyColliders(enable);
            else
                item.ao.deactivateAO(true, true, true);
        }
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        enableControllers(true);
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        enableControllers(false);
    }
    [Reflection]
    public void stopRotateAll()
    {

        foreach (var item in controllers)
        {
            if (item.rotationCour != null)
            StopCoroutine(item.rotationCour);
           
        }
    }

    void startRotateAll()
    {
        foreach (var item in controllers)
        {
            // Stopping any existing coroutine first keeps one rotation per spiral, since two would
            // double its speed.
            if (item.rotationCour != null)
                StopCoroutine(item.rotationCour);
            item.rotationCour = StartCoroutine(startRotate(item.spiral));
        }

        rotateFinish = true;
    }

    IEnumerator startRotate(Transform rotObject)
    {
        while (true)
        {
            // Per-frame step scaled by frame time; for example, a 0.02 second frame turns the
            // spiral -7.2 degrees.
            rotObject.Rotate(GeneralMath.VECTOR3_FORWARD, Time.deltaTime * speedRotateWheel * (-1));

            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
        }
    }

    Controller findControllerByAO(SnapLinearBasicMovementCustomDefinedActionObject currentAO)
    {
        // Matched by reference; List.Find returns null when no controller holds this action
        // object.
        return controllers.Find(b => b.ao == currentAO);
    }

    #region INTERFACES
    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        // Ignored after the final spin has started, so controllers can no longer toggle their
        // spirals.
        if(!rotateFinish)
        {
            var controller = findControllerByAO(currentAO as SnapLinearBasicMovementCustomDefinedActionObject);
            controller.rotationCour = StartCoroutine(startRotate(controller.spiral));
            controller.isDone = true;
            CheckEndMiniGame();
        }
    }

    public void OnExitTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        if (!rotateFinish)
        {

        var controller = findControllerByAO(currentAO as SnapLinearBasicMovementCustomDefinedActionObject);
        StopCoroutine(controller.rotationCour);
        controller.isDone = false;
        }
    }



    #endregion


}
