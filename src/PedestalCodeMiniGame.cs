/*
 * Treats the puzzle as solved once every rotating circle rests on a snap whose angle is one of the
 * angles listed for it. Each finished snap triggers the end check, and entering or leaving turns
 * the circles on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;
using FENTATRA.General.DesingPatterns;

public class PedestalCodeMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame, IEndSnappingHandlerActionObject
{
    /// <summary>
    /// finishSnapS lists the accepted snap angles. Contains compares floats exactly, so entries
    /// must equal the snap's snapAngle value.
    /// </summary>
    [System.Serializable]
    class CircleInformation
    {
        public SnapNormalRotationActionObject circle;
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
        bool isFinished = false;

        if(correctStageUsage() && checkEndSnapCircles())
        {
            isFinished = true;
        }

        return isFinished;
    }

    /// <summary>
    /// Stops at the first circle that is unsnapped or at a wrong angle. With no circles listed, it
    /// returns true.
    /// </summary>
    private bool checkEndSnapCircles()
    {
        bool allCorrect = true;

        for (int i = 0; i < circles.Count; i++)
        {
            if (circles[i].circle.getCurrentSnapInfoIfExist() == null || !circles[i].finishSnapS.Contains(circles[i].circle.getCurrentSnapInfoIfExist().snapAngle))
            {
                allCorrect = false;
                break;
            }
        }

        return allCorrect;
    }

    void enableCircles(bool enable)
    {
        for (int i = 0; i < circles.Count;i++)
        {

            if (enable)
            {
                circles[i].circle.enabledAllRigidBodyColliders(enable);
            }
            else
            {
                circles[i].circle.deactivateAO();
            }
            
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

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        CheckEndMiniGame();
    }
}
