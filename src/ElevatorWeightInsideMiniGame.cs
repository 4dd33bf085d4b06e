/*
 * Turns the positions of draggable dummy pieces on a node graph into three column sums, shows each
 * sum as the height of an indicator, and ends the mini game when all three sums are zero. A dummy
 * sitting on a column node replaces that node's own value with the dummy's value. CalcColumns
 * computes these sums and is shared by the finish check and the indicator animation. While a dummy
 * moves, the movement callbacks copy its position onto a paired selector transform as a height and
 * a tilt. When a snap ends, input is unlocked, the indicators animate to the new sums and the base
 * class end check runs.
 */
using FENTATRA.House.Core.InputControl;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives moving and snapping callbacks for action objects. The moving ones act only on objects
/// listed in DummySelectors, while the snapping ones react to any action object.
/// </summary>
public class ElevatorWeightInsideMiniGame : FENTATRA.House.Core.MiniGames.BaseMiniGame
    , IStartMovingHandlerActionObject, IMovingHandlerActionObject, IEndMovingHandlerActionObject
    , IStartSnappingHandlerActionObject, IEndSnappingHandlerActionObject
{
    //=============================================================//
    #region "Internal Classes"
    [System.Serializable] private class DummySelector
    {
        /// <summary>
        /// The draggable piece; its current graph node decides which column, if any, it counts for.
        /// </summary>
        public SnapLinearPathMovementActionObject dummyAO;
        /// <summary>
        /// Visual driven from the dummy's position in UpdateSelectorPositionIfDummy; it takes no
        /// part in the sums.
        /// </summary>
        public Transform selector;
        /// <summary>
        /// Added to a column sum in place of the value of the node the dummy sits on.
        /// </summary>
        public int selectorValue;

        public Dijkstra.Node DijkstraNodeOfSelector()
        {
            // Returns whatever node the action object reports; it is compared by reference against
            // the column nodes.
            return dummyAO.WhatNodeAmIOn();
        }
    }
    [System.Serializable] private class NodePositionValue
    {
        public Dijkstra.Node graphNode;
        /// <summary>
        /// Counted in the column sum only while no dummy occupies graphNode.
        /// </summary>
        public int value;
    }
    #endregion //Internal Classes
    //=============================================================//

    //==============================//
    #region "Variables (Inspector)"
    //---------------------------//
    [Header("For Selector dummies")]
    //---------------------------//
    [SerializeField]
    private Transform selectorDummyPosRefUpPos;
    /// <summary>
    /// Together with selectorDummyPosRefUpPos, gives the world Y range of dummy positions that maps
    /// to 0..1 for the selector height; positions outside it are clamped.
    /// </summary>
    [SerializeField]
    private Transform selectorDummyPosRefDownPos;

    /// <summary>
    /// The left and right references give the X range that maps to the selector tilt: 0 at the
    /// right reference's X, 1 at the left one's.
    /// </summary>
    [SerializeField]
    private Transform selectorDummyPosRefLeftPos;
    [SerializeField]
    private Transform selectorDummyPosRefRightPos;

    //---------------------------//
    [Header("For Selector")]
    //---------------------------//
    [SerializeField]
    private Transform selectorPosUp;
    /// <summary>
    /// Together with selectorPosUp, marks the world positions between which the selector is placed
    /// by linear interpolation.
    /// </summary>
    [SerializeField]
    private Transform selectorPosDown;

    /// <summary>
    /// Euler angles used when the dummy is at the left X reference; the right value applies at the
    /// right reference, and rotations in between are blended.
    /// </summary>
    [SerializeField]
    private Vector3 selectorRotationInLeftPos = new Vector3(0.0f,+22.5f,0.0f);
    [SerializeField]
    private Vector3 selectorRotationInRightPos = new Vector3(0.0f, -22.5f, 0.0f);

    /// <summary>
    /// Each entry pairs a dummy with its selector. The same list drives the sums, collider enabling
    /// on enter and deactivation on exit.
    /// </summary>
    [SerializeField]
    private List<DummySelector> DummySelectors = new List<DummySelector>();

    //---------------------------//
    [Header("Left")]
    //---------------------------//
    [SerializeField]
    private Transform weightIndicatorLeft;
    /// <summary>
    /// Down and Up are the indicator positions for a column sum of -7 and +7; a sum of 0 sits
    /// halfway.
    /// </summary>
    [SerializeField]
    private Transform weightIndicatorLeft_Down;
    [SerializeField]
    private Transform weightIndicatorLeft_Up;

    /// <summary>
    /// Nodes of the left column with their default values; the middle and right lists work the same
    /// way.
    /// </summary>
    [SerializeField]
    private List<NodePositionValue> ColumnLeft = new List<NodePositionValue>();

    //---------------------------//
    [Header("Mid")]
    //---------------------------//
    [SerializeField]
    private Transform weightIndicatorMid;
    [SerializeField]
    private Transform weightIndicatorMid_Down;
    [SerializeField]
    private Transform weightIndicatorMid_Up;

    [SerializeField]
    private List<NodePositionValue> ColumnMid = new List<NodePositionValue>();

    //---------------------------//
    [Header("Right")]
    //---------------------------//
    [SerializeField]
    private Transform weightIndicatorRight;
    [SerializeField]
    private Transform weightIndicatorRight_Down;
    [SerializeField]
    private Transform weightIndicatorRight_Up;

    [SerializeField]
    private List<NodePositionValue> ColumnRight = new List<NodePositionValue>();

    //---------------------------//

    [SerializeField]
    private float IndicatorsRepositionTime = 0.25f;

    /// <summary>
    /// Maps normalized animation time to the blend factor; the default keys have flat tangents, so
    /// the motion eases in and out between 0 and 1.
    /// </summary>
    [SerializeField]
    private AnimationCurve IndicatorsRepositionCurve =
        new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f)
                        , new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));
    #endregion //Variables (Inspector)
    //==============================//

    //==============================//
    #region "Variables (NonInspector)"
    private List<Dijkstra.Node> coveredNodes = new List<Dijkstra.Node>();
    #endregion //Variables (NonInspector)
    //==============================//

    //==============================//
    #region "Local Functions"

    private bool IsSelectorInColum(DummySelector ds, ref List<NodePositionValue> column)
    {
        // Linear scan that returns true as soon as the dummy's current node matches any node of
        // the column, and false for an empty column.
        bool bRes = false;

        foreach (NodePositionValue npv in column)
        {
            if (npv.graphNode == ds.DijkstraNodeOfSelector())
            {
                bRes = true;
                break;
            }
        }

        return bRes;
    }

    #endregion //Local Functions
    //==============================//

    //==============================//
    #region "MonoBehaviour Functions"
    //==============================//
    public override void Awake()
    {
        // Base setup runs first. Passing time 0 skips the animation loop, so the indicators jump
        // straight to the positions for the starting layout.
        base.Awake();

        StartCoroutine(IndicatorsRoutine(0.0f));
    }
    #endregion //MonoBehaviour Functions
    //==============================//

    //==============================//
    #region "BaseMiniGame Functions"
    //==============================//

    private void CalcColumns(out int left, out int mid, out int right)
    {
        // Each column is summed in two passes: dummies on its nodes add their selectorValue, then
        // unoccupied nodes add their own value. Example: nodes A=2 and B=-3 with a dummy worth -2
        // on B give -2 + 2 = 0; without the dummy the sum is 2 + -3 = -1.
        int tempLeft = 0;
        int tempMid = 0;
        int tempRight = 0;

        // Cleared per column so that only dummies on this column's nodes exclude node values. Two
        // dummies on one node both add their values, while the node itself is skipped once.
        coveredNodes.Clear();
        foreach (DummySelector ds in DummySelectors)
        {
            if (IsSelectorInColum(ds, ref ColumnLeft))
            {
                coveredNodes.Add(ds.DijkstraNodeOfSelector());

                tempLeft += ds.selectorValue;
            }
        }
        // Skips nodes whose value was replaced by a dummy in the pass above.
        for (int i = 0; i < ColumnLeft.Count; i++)
        {
            if (coveredNodes.Contains(ColumnLeft[i].graphNode))
                continue;

            tempLeft += ColumnLeft[i].value;
        }
        // The same two passes for the middle column.
        coveredNodes.Clear();
        foreach (DummySelector ds in DummySelectors)
        {
            if (IsSelectorInColum(ds, ref ColumnMid))
            {
                coveredNodes.Add(ds.DijkstraNodeOfSelector());

                tempMid += ds.selectorValue;
            }
        }
        for (int i = 0; i < ColumnMid.Count; i++)
        {
            if (coveredNodes.Contains(ColumnMid[i].graphNode))
                continue;

            tempMid += ColumnMid[i].value;
        }
        // The same two passes for the right column.
        coveredNodes.Clear();
        foreach (DummySelector ds in DummySelectors)
        {
            if (IsSelectorInColum(ds, ref ColumnRight))
            {
                coveredNodes.Add(ds.DijkstraNodeOfSelector());

                tempRight += ds.selectorValue;
            }
        }
        for (int i = 0; i < ColumnRight.Count; i++)
        {
            if (coveredNodes.Contains(ColumnRight[i].graphNode))
                continue;

            tempRight += ColumnRight[i].value;
        }

        left = tempLeft;
        mid = tempMid;
        right = tempRight;
    }

    //=============================================================//
    protected override bool IsMiniGameFinished()
    {
        bool bRes = false;

        int left, mid, right;
        // The game counts as finished only when every column sum is exactly zero.
        CalcColumns(out left, out mid, out right);

        if (left == 0 && mid == 0 && right == 0)
        {
            bRes = true;
        }

        return bRes;
    }

    //=============================================================//
    public override void enterMiniGame()
    {
        base.enterMiniGame();

        foreach (DummySelector ds in DummySelectors)
        {
            // Enables the dummies' rigid body colliders each time the mini game is entered.
            ds.dummyAO.enabledAllRigidBodyColliders(true);
        }
    }

    //=============================================================//
    public override void exitMiniGame()
    {
        base.exitMiniGame();

        foreach (DummySelector ds in DummySelectors)
        {
            // Deactivates each dummy with the flags as given when the mini game is left.
            ds.dummyAO.deactivateAO(true, true, true, false);
        }
    }
    #endregion //BaseMiniGame Functions
    //==============================//

    //==============================//
    #region "IMovingHandlerActionObject/IStartMovingHandlerActionObject/IEndMovingHandlerActionObject"

    //==============================//
    private void UpdateSelectorPositionIfDummy(BaseActionObject currentAO)
    {
        // Finds the dummy whose action object is currentAO by reference; any other action object
        // leaves all selectors untouched.
        DummySelector dummySelector = null;
        foreach (DummySelector ds in DummySelectors)
        {
            if (ds.dummyAO == currentAO)
            {
                dummySelector = ds;
                break;
            }
        }

        if (dummySelector != null)
        {
            // Height alpha = (dummy Y - down ref Y) / (up ref Y - down ref Y), clamped to 0..1.
            // Example: down ref at 1, up ref at 3 and dummy at 1.5 give 0.25, a quarter of the way
            // from selectorPosDown to selectorPosUp.
            float newYPos = dummySelector.dummyAO.transform.position.y;
            float maxYPos = selectorDummyPosRefUpPos.position.y - selectorDummyPosRefDownPos.position.y;

            float alpha = Mathf.Clamp01((newYPos - selectorDummyPosRefDownPos.position.y) / maxYPos);

            dummySelector.selector.transform.position = Vector3.Lerp(selectorPosDown.position, selectorPosUp.position, alpha);

            float newXPos = dummySelector.dummyAO.transform.position.x;
            {
                // The tilt alpha is measured from the right reference's X toward the left one,
                // clamped, then blends from the right rotation to the left rotation.
                float maxXPos = selectorDummyPosRefLeftPos.position.x - selectorDummyPosRefRightPos.position.x ;
                alpha = Mathf.Clamp01((newXPos - selectorDummyPosRefRightPos.position.x) / maxXPos);

                // Set as a local rotation, so the tilt is relative to the selector's parent, while
                // its position above is set in world space.
                dummySelector.selector.transform.localRotation =
                    Quaternion.Lerp(Quaternion.Euler(selectorRotationInRightPos), Quaternion.Euler(selectorRotationInLeftPos), alpha);
            }
        }
    }

    //=============================================================//
    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        // All three movement phases do the same update, so the selector follows the dummy from the
        // first to the last frame of a drag.
        UpdateSelectorPositionIfDummy(currentAO);
    }

    //=============================================================//
    public void OnMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        UpdateSelectorPositionIfDummy(currentAO);
    }

    //=============================================================//
    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        UpdateSelectorPositionIfDummy(currentAO);
    }

    #endregion //IMovingHandlerActionObject/IStartMovingHandlerActionObject/IEndMovingHandlerActionObject
    //==============================//

    //==============================//
    #region "IStartSnappingHandlerActionObject/IEndSnappingHandlerActionObject"

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        // Locks all logic control while a snap runs. The matching unlock is in
        // OnEndSnappingActionObject, so a start without an end leaves everything locked.
        MonoSingleton<LogicControllerManager>.Instance(false).LockEverything();
    }
    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        MonoSingleton<LogicControllerManager>.Instance(false).UnlockEverything();

        // Stops a running indicator animation before starting a new one, so two routines never
        // write the same transforms. This also stops any other coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(IndicatorsRoutine(IndicatorsRepositionTime));

        // Runs the base class end check after every finished snap.
        CheckEndMiniGame();
    }

    //=============================================================//
    private IEnumerator IndicatorsRoutine(float time)
    {
        // Start positions are read from where the indicators are now, so an animation restarted
        // midway continues from the current spot.
        Vector3 startPosLeft = weightIndicatorLeft.transform.position;
        Vector3 startPosMid = weightIndicatorMid.transform.position;
        Vector3 startPosRight = weightIndicatorRight.transform.position;

        Vector3 targetPosLeft;
        Vector3 targetPosMid;
        Vector3 targetPosRight;

        float timer = 0.0f;

        int left = 0;
        int mid = 0;
        int right = 0;
        CalcColumns(out left, out mid, out right);
        // Maps the sum to 0..1 by (sum + 7) / 14, clamped: -7 or less gives Down, +7 or more gives
        // Up, 0 gives 0.5 and 3 gives 10/14 ≈ 0.71.
        float targetAlphaLeft = Mathf.Clamp01((left + 7.0f) / 14.0f);
        float targetAlphaMid = Mathf.Clamp01((mid + 7.0f) / 14.0f);
        float targetAlphaRight = Mathf.Clamp01((right + 7.0f) / 14.0f);
        targetPosLeft = Vector3.Lerp(weightIndicatorLeft_Down.position, weightIndicatorLeft_Up.position, targetAlphaLeft);
        targetPosMid = Vector3.Lerp(weightIndicatorMid_Down.position, weightIndicatorMid_Up.position, targetAlphaMid);
        targetPosRight = Vector3.Lerp(weightIndicatorRight_Down.position, weightIndicatorRight_Up.position, targetAlphaRight);
        // With time 0 the loop never runs, and the indicators are set to their targets directly
        // below.
        while (timer < time)
        {
            timer += Time.deltaTime;

            // Time-normalized progress, fed through the curve; on the last frame it can exceed 1.
            float alpha = timer / time;
            float alphaCurveEvaluated = IndicatorsRepositionCurve.Evaluate(alpha);

            weightIndicatorLeft.transform.position = Vector3.Lerp(startPosLeft, targetPosLeft, alphaCurveEvaluated);
            weightIndicatorMid.transform.position = Vector3.Lerp(startPosMid, targetPosMid, alphaCurveEvaluated);
            weightIndicatorRight.transform.position = Vector3.Lerp(startPosRight, targetPosRight, alphaCurveEvaluated);

            yield return null;
        }

        // The final assignment puts the indicators exactly on their targets, however the last
        // frame's blend came out.
        weightIndicatorLeft.transform.position = targetPosLeft;
        weightIndicatorMid.transform.position = targetPosMid;
        weightIndicatorRight.transform.position = targetPosRight;
    }

    #endregion //IStartSnappingHandlerActionObject/IEndSnappingHandlerActionObject
    //==============================// 
}
