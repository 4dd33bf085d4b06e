/*
 * Solves a sliding-tile puzzle in which tiles move along paths, and the game ends once every
 * finish zone's colored object sits within finishDistance of its target. Starting a snap
 * deactivates every other tile so only one moves at a time. Each snap end runs the end check and,
 * if the puzzle is unsolved, makes all tiles movable again.
 */
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.Helpers;
using FENTATRA.House.Attributes;

public class TileMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame,IEndSnappingHandlerActionObject, IStartSnappingHandlerActionObject
{
    [System.Serializable]
    class FinishZone
    {
        public Transform colorObject;
        public Transform finishPosition;
    }

    /// <summary>
    /// Used only by SetLoadTilePositions and separate from finishZones, which the end check reads.
    /// </summary>
    [SerializeField]
    private List<FinishZone> loadTilePositions;

    /// <summary>
    /// Maximum distance in world units, inclusive. Objects 0.03 apart count as placed, while
    /// objects 0.06 apart do not.
    /// </summary>
    [SerializeField]
    private float finishDistance = .05f;

    [SerializeField]
    private List<SnapLinearPathMovementActionObject> tiles = new List<SnapLinearPathMovementActionObject>();
    [SerializeField]
    private List<FinishZone> finishZones = new List<FinishZone>();

    public override void Awake()
    {
        base.Awake();
                   
    }

    protected override bool IsMiniGameFinished()
    {
        bool isFinished = false;

        if(correctStageUsage() && isFinishCorrect())
        {
            isFinished = true;
        }

        return isFinished;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
       
        enableTiles(true);
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        
        enableTiles(false);
    }

    private void enableTiles(bool enable)
    {
        for(int i =0; i < tiles.Count; i++)
        {
            if (enable)
            {                
                tiles[i].enabledAllRigidBodyColliders(enable);
            }
            else
            {
                tiles[i].deactivateAO();
            }
        }
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {        
        CheckEndMiniGame();

        if(!IsMiniGameFinished())
        {
            enableTiles(true);
        }     
    }

    private bool checkCloseDistance(Vector3 transform, Vector3 otherTransform)
    {
        bool isClose = false;

        if(Vector3.Distance(transform,otherTransform) <= finishDistance)
        {
            isClose = true;
        }

        return isClose;
    }

    /// <summary>
    /// Fails on the first zone out of range. An empty finishZones list counts as solved.
    /// </summary>
    private bool isFinishCorrect()
    {
        bool completeFinish = true;
        for (int i = 0; i < finishZones.Count; i++)
        {
            if (!checkCloseDistance(finishZones[i].colorObject.position, finishZones[i].finishPosition.position))
            {
                completeFinish = false;
                break;
            }
        }

        return completeFinish;
    }

    /// <summary>
    /// Copies each colored object's current world position into its finish position, making the
    /// present layout the target for those zones.
    /// </summary>
    [Reflection]
    public void SetLoadTilePositions()
    {
        foreach(FinishZone finish in loadTilePositions)
        {
            finish.finishPosition.position = finish.colorObject.position;
        }
    }

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        SnapLinearPathMovementActionObject choosed = currentAO as SnapLinearPathMovementActionObject;

        // If the started object is not a SnapLinearPathMovementActionObject, choosed is null and
        // every tile is deactivated.
        foreach (SnapLinearPathMovementActionObject ao in tiles)
        {
            if(ao != choosed)
            {
                ao.deactivateAO();
            }
        }
    }
}
