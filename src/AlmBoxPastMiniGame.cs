/*
 * Runs a puzzle of snapping rotary circles that is finished when each circle rests at one of its
 * own accepted angles. Entering the mini game enables the circles' colliders, and exiting
 * deactivates them. While any circle is snapping, all control is locked through the
 * LogicControllerManager singleton. After each snap the lock is released and completion is
 * checked.
 */
using FENTATRA.House.Core.InputControl;
using System.Collections.Generic;
using UnityEngine;

public class AlmBoxPastMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame,
    IEndSnappingHandlerActionObject, IStartSnappingHandlerActionObject
{
    [System.Serializable]
    private class CircleInformation
    {
        public SnapNormalRotationActionObject circle;
        /// <summary>
        /// Accepted snap angles for this circle, compared with Mathf.Approximately; an empty list
        /// means the circle can never count as finished.
        /// </summary>
        public List<float> finishSnapS = new List<float>();
    }

    [SerializeField]
    private List<CircleInformation> circles = new List<CircleInformation>();

    public override void Awake()
    {
        base.Awake();
    }

    protected override bool IsMiniGameFinished()
    {
        bool minigameFinished = false;
        if (correctStageUsage() && checkEndSnapCircles())
        {
            minigameFinished = true;
        }
        return minigameFinished;
    }



    private bool checkEndSnapCircles()
    {
        var act = true;
        // A circle with no current snap fails the check. An empty circles list passes, leaving
        // correctStageUsage alone to decide.
        for (int i = 0; i < circles.Count; i++)
        {
            if (circles[i].circle.getCurrentSnapInfoIfExist() == null || !checkSnapValue(circles[i].circle.getCurrentSnapInfoIfExist().snapAngle, circles[i].finishSnapS))
            {
                act = false;
                break;
            }
        }

        return act;

    }
    private bool checkSnapValue(float value, List<float> finishSnaps)
    {
        bool act = false;
        foreach (var item in finishSnaps)
        {
            if (Mathf.Approximately(value, item))
            {
                act = true; break;
            }
        }

        return act;
    }

    private void enableCircles(bool enable)
    {
        for (int i = 0; i < circles.Count; i++)
        {
            if (enable)
                circles[i].circle.enabledAllRigidBodyColliders(enable);
            else
                circles[i].circle.deactivateAO(true, true, true);
        }
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        enableCircles(true);
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        enableCircles(false);
    }

    #region INTERFACES_ACTIONOBJECTS
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Releases the full lock taken when snapping started, then checks completion.
        FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance(false).UnlockEverything();
        CheckEndMiniGame();
    }


    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        FENTATRA.General.DesingPatterns.MonoSingleton<FENTATRA.House.Core.LogicControllerManager>.Instance(false).LockEverything();
    }
    #endregion

}
