/*
 * Runs a three-circle combination lock: after any snap, the signed total angles of the top, middle
 * and bottom circles are compared with a list of combinations. A matching combination that is not
 * yet done is marked done and sends its open signal only if the next entry in the list is already
 * done; otherwise it sends its shake signal. The last entry has no next entry, so the list is
 * completed from its end toward its start, and the game is finished once every combination is
 * done.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;

public class FenixMiniGame : BaseMiniGame, IEndSnappingHandlerActionObject
{
    [SerializeField]
    private SnapNormalRotationActionObject topCircle;
    
    [SerializeField]
    private SnapNormalRotationActionObject midCircle;
    
    [SerializeField]
    private SnapNormalRotationActionObject botCircle;

    [Header("Zorad ich od vnotornych kritiel po vonkajsie")]
    [SerializeField]
    private System.Collections.Generic.List<CirclesCombination> circleCombinations = new System.Collections.Generic.List<CirclesCombination>();
    
    [System.Serializable]
    private class CirclesCombination
    {
        public float topCircleAngle;
        public float midCircleAngle;
        public float botCircleAngle;

        public string signalShake;
        public string signalOpen;
        
        /// <summary>
        /// Set only at runtime when the combination is accepted; hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public bool done;
    }

    /// <summary>
    /// Lets other code re-run the end check, which passes once every combination is done.
    /// </summary>
    public void CheckMGDoneFromOutside()
    {
        CheckEndMiniGame();
    }
    
    public override void Awake()
    {
        base.Awake();
    }

    protected override bool IsMiniGameFinished()
    {
        bool result = true;
        foreach (var combination in circleCombinations)
        {
            // An empty list counts as finished.
            if (!combination.done) result = false;
        }

        return result;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        
        topCircle.enabledAllRigidBodyColliders(true);
        midCircle.enabledAllRigidBodyColliders(true);
        botCircle.enabledAllRigidBodyColliders(true);
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        
        topCircle.deactivateAO(true,true,true, false);
        midCircle.deactivateAO(true, true, true, false);
        botCircle.deactivateAO(true, true, true, false);
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        CirclesCombination targetCombination = null;
        bool predecessorIsDone = true;
        for (var i = 0; i < circleCombinations.Count; i++)
        {
            // Exact float equality on all three angles; the first matching entry is taken, e.g.
            // angles 90, 180, 0 match only an entry listing those same three values.
            if (circleCombinations[i].topCircleAngle == topCircle.SignedTotalDeltaAngle 
                && circleCombinations[i].midCircleAngle == midCircle.SignedTotalDeltaAngle
                && circleCombinations[i].botCircleAngle == botCircle.SignedTotalDeltaAngle)
            {
                targetCombination = circleCombinations[i];
                // The last entry has no successor, so predecessorIsDone stays true and it can
                // always be accepted; with entries A, B, C in that order, C opens first, then B,
                // then A.
                if (i < circleCombinations.Count - 1)
                {
                    predecessorIsDone = circleCombinations[i + 1].done;
                }
                break;
            }
        }

        if (targetCombination != null)
        {
            // Re-matching a combination that is already done sends no signal and plays no sound.
            if (!targetCombination.done) {
                if (predecessorIsDone == true)
                {
                    targetCombination.done = true;
                    sendCustomSignal(targetCombination.signalOpen);
                    MonoSingleton<AudioManager>.Instance().PlayAudioSound("combination_correct_S");
                }
                else
                {
                    // A correct angle set reached out of order is not marked done, so it can still
                    // be accepted later once the next entry is done.
                    sendCustomSignal(targetCombination.signalShake);
                    MonoSingleton<AudioManager>.Instance().PlayAudioSound("combination_wrong_S");
                }
            }
        }
    }
}
