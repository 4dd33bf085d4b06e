using System;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.MiniGames;

/// <summary>
/// Stage solved when every ring rests on one of its accepted snap angles.
/// </summary>
public class LatchSymbolsMiniGame : BaseMiniGame, IEndSnappingHandlerActionObject
{
    [Serializable]
    class CircleInformation
    {
        public SnapNormalRotationActionObject circle;
        public List<float> finishSnapS = new List<float>();
    }

    [SerializeField]
    List<CircleInformation> circles = new List<CircleInformation>();

    /// <summary>
    /// Cuanto de desviación hay en los angulos de final de cada circulo
    /// </summary>
    [SerializeField]
    float deviationFinishAngle = 10; 

    public override void Awake()
    {
        base.Awake();
    }

    #region BaseMiniGame

    /// <summary>
    /// Revisa si está dentro del mini juego; si no es así, no entra a revisar los snap. Revisa que todos los snaps estén correctos.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool Result = false;
        if (correctStageUsage() && checkEndSnapCircles())
        {
            Result = true;
        }
        return Result;
    }

    /// <summary>
    /// Revisa que todos los circulos estén en la posición correcta. 
    /// </summary>
    bool checkEndSnapCircles()
    {
        bool Result = true;
        for (int i = 0; i < circles.Count; i++)
        {
            // Exact float comparison: an angle one degree off, such as 89 against 90, fails even
            // though deviationFinishAngle is 10.
            if (circles[i].circle.getCurrentSnapInfoIfExist() == null || !circles[i].finishSnapS.Contains(circles[i].circle.getCurrentSnapInfoIfExist().snapAngle))
            {
                Result = false;
                break;
            }
        }
        return Result;
    }

    void enableCircles(bool enable)
    {
        for (int i = 0; i < circles.Count; i++)
        {
            if (enable)
            {
                circles[i].circle.enabledAllRigidBodyColliders(enable);
            }
            else
            {
                circles[i].circle.deactivateAO(true, true, true, false);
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
    #endregion

    #region IEndSnappingHandlerActionObject

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Runs after every snap, including ones not made by the user.
        CheckEndMiniGame();
    }
    #endregion
}
