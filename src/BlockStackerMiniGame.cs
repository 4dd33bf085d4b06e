/*
 * Runs a stone-block puzzle driven by two snapping rotation controls, a circle and a crank, which
 * take turns: starting a drag on one deactivates the other, and finishing a snap re-enables the
 * other's colliders. The circle's signed total angle after snapping picks which group of blocks is
 * current. Entering a trigger zone rotates every block in that group by 90 degrees around Y while
 * input is locked. The game counts as finished when correctStageUsage holds and every finish block
 * sits within finishRotationTreshold degrees of its target transform's rotation.
 */
using System.Collections;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class BlockStackerMiniGame : BaseMiniGame, IEnterTriggerZoneHandleActionObject, IEndSnappingHandlerActionObject,
    IInitializePotentialDragHandlerActionObject
{
    [Header("MainCircle")]
    [SerializeField]
    private SnapNormalRotationActionObject circle;

    [Header("MainCrank")]
    [SerializeField]
    private SnapNormalRotationActionObject crank;

    [Header("Blocks")]
    [SerializeField]
    private System.Collections.Generic.List<StoneBlock> stoneBlocks = new System.Collections.Generic.List<StoneBlock>();

    [SerializeField]
    private float durationRotation = 1f;

    [SerializeField]
    private AnimationCurve animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("FinishBlockRotations")]
    [SerializeField]
    private System.Collections.Generic.List<FinishBlock> finishblockRotations = new System.Collections.Generic.List<FinishBlock>();

    [SerializeField] 
    private float finishRotationTreshold = 2f;
    
    private StoneBlock currentBlock;

    [System.Serializable]
    private class StoneBlock
    {
        public System.Collections.Generic.List<float> snapAngles = new System.Collections.Generic.List<float>();
        public System.Collections.Generic.List<Transform> blocks = new System.Collections.Generic.List<Transform>();
    }

    [System.Serializable]
    [SerializeField]
    private class FinishBlock
    {
        public Transform block;

        public Transform finishQuaternion;
    }

    public override void Awake()
    {
        base.Awake();

        // Selects the group for the circle's starting angle, before any circle snap has updated
        // it.
        currentBlock = getCurrentBlock();
    }

    protected override bool IsMiniGameFinished()
    {
        bool result = false;
        // A true result also exits the mini game as a side effect, deactivating both controls.
        if(correctStageUsage() && checkFinishRotations())
        {
            result = true;
            exitMiniGame();
        }

        return result;
    }

    private bool checkFinishRotations()
    {
        bool result = true;
        // An empty list leaves the result true; the loop stops at the first block outside the
        // threshold.
        foreach (var block in finishblockRotations)
        {
            if (Quaternion.Angle(block.block.rotation, block.finishQuaternion.rotation) > finishRotationTreshold)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();

        circle.enabledAllRigidBodyColliders(true);
        crank.enabledAllRigidBodyColliders(true);
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();

        circle.deactivateAO(true, true, true, false);
        crank.deactivateAO(true, true, true, false);
    }

    public void OnEnterTriggerZoneHandlerActionObject(string triggerZone, BaseActionObject currentAO)
    {
        // Any trigger zone and any object start the rotation; the arguments are not inspected.
        StartCoroutine(handleRotateBlocks());
    }

    IEnumerator handleRotateBlocks()
    {
        MonoSingleton<AudioManager>.Instance().PlayAudioSound("center_rotate_S");
        // Input stays locked from here until every rotation request has been issued and the last
        // one awaited.
        MonoSingleton<LogicControllerManager>.Instance().LockEverything();
        // Only the last block's rotation is yielded on, and the earlier ones are requested without
        // waiting; since all share durationRotation and animCurve, the routine resumes about when
        // the whole group has turned.
        for (int i = 0; i < currentBlock.blocks.Count; i++)
        {
            if (i == currentBlock.blocks.Count - 1)
            {
                yield return MonoSingleton<CustomCoroutinesManager>.Instance().rotationCustom(currentBlock.blocks[i], durationRotation, animCurve, 0f, 90f, 0f);
            }
            else
            {
                MonoSingleton<CustomCoroutinesManager>.Instance().rotationCustom(currentBlock.blocks[i], durationRotation, animCurve, 0f, 90f, 0f);
            }
        }

        MonoSingleton<LogicControllerManager>.Instance().UnlockEverything();

        // Runs after unlocking, so the finish check sees the blocks in their rotated state.
        CheckEndMiniGame();
    }

    private StoneBlock getCurrentBlock()
    {
        StoneBlock result = null;

        foreach (var block in this.stoneBlocks)
        {
            // Exact float comparison: the circle's signed total delta angle must equal a listed
            // snap angle, e.g. 180 selects a group listing 180; if no group matches, null is
            // returned.
            if (block.snapAngles.Contains(this.circle.SignedTotalDeltaAngle))
            {
                result = block;
                break;
            }
        }
        
        return result; 
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        if (currentAO == crank)
        {
            circle.enabledAllRigidBodyColliders(true);
        }

        if (currentAO == circle)
        {
            // The circle has moved, so the current group is re-selected from its new angle before
            // the crank is enabled again.
            currentBlock = getCurrentBlock();
            crank.enabledAllRigidBodyColliders(true);
        }
    }

    public void OnInitializePotentialDragActionObject(UnityEngine.EventSystems.PointerEventData eventData, BaseActionObject current)
    {
        // Deactivating the other control when a drag starts keeps the two from being moved at the
        // same time.
        if (current == crank)
        {
            circle.deactivateAO(true,true,true);
        }

        if (current == circle)
        {
            crank.deactivateAO(true,true,true);
        }
    }
}
