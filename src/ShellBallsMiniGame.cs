/*
 * Runs a three-shell cup game. Pressing the main button drops the next unfinished pellet through a
 * randomly chosen pipe into the shell at that pipe's slot, closes every shell cover, then swaps
 * random shell pairs as many times as the pellet specifies. A signal from a shell collider opens
 * that shell: if it holds the pellet, another stage is told the pellet can be taken; otherwise the
 * other shells open, the final ride tilts and the pellet rolls back to the first pipe. The
 * coroutines share currentPellet, pellInThisShell and clickedShell, so a button press must come
 * before any shell is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Handles signals from both the main button and the shell colliders through OnReceiveSignal.
/// </summary>
public class ShellBallsMiniGame : BaseMiniGame, IReceiveSignalHandler
{
    [Header("MainButton")]
    [SerializeField] private Collider mainButton;
    [SerializeField] private Transform startPositionMainButton;
    [SerializeField] private Transform endPositionMainButton;

    [SerializeField] private AnimationCurve animCurveMainButtonClick = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private float durationClick = 0.3f;

    [SerializeField] private Transform rootParent;
    [Header("Pellets")]
    [SerializeField] private List<PelletInformation> pelletInformations = new List<PelletInformation>();

    [SerializeField] private AnimationCurve pelletDropCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private float pelletDurationTime = 0.3f;
    [SerializeField] private Transform pelletFinishPosition;
    [Header("PelletMissPickDrop")]
    [SerializeField] private AnimationCurve pelletFinishDropCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private float pelletFinishDropTime = 0.3f;

    [Header("ShellInformation")]
    [SerializeField] private List<ShellInformation> shellInformation = new List<ShellInformation>();
    /// <summary>
    /// Set on each main-button press and read by the swap animations and the achievement check.
    /// </summary>
    PelletInformation currentPellet;
    /// <summary>
    /// The shell whose moving point the pellet was parented to; compared by reference with the
    /// clicked shell.
    /// </summary>
    ShellInformation pellInThisShell;
    /// <summary>
    /// The shell last picked by the player; openShells skips it because it is already open.
    /// </summary>
    ShellInformation clickedShell;
    [SerializeField]float durationOpenShellCover = 0.3f;
    [SerializeField]float durationCloseShellCover = 0.3f;
    [SerializeField]AnimationCurve animCurveRotationShellClosed = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField]AnimationCurve animCurveRotationShellOpen = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField]float durationShellButtonClicked = 0.3f;
    [SerializeField]AnimationCurve animShellButtonClicked = AnimationCurve.Linear(0, 0, 1, 1);
    [Header("FinalRideRotation")]
    [SerializeField]Transform finalRide;
    [SerializeField]float durationRotateFinalRide = 0.3f;
    [SerializeField]AnimationCurve animRotateFinalRide = AnimationCurve.Linear(0, 0, 1, 1);

    [Header("ShuffleInfo")]
    [SerializeField] private List<ShufflePositionInfo> shufflePositionInfo = new List<ShufflePositionInfo>();

    [Header("ShellInformation")]
    [SerializeField] private List<PipeInformation> pipeInformations = new List<PipeInformation>();

    [Header("ShuffleIsDone")]
    public ValueNode shuffleIsDone;
    [Header("TakePellet")] 
    public ValueNode youCanTakePellet;
    [SerializeField] protected GameObject ShellGameInsideShuffleStage;
    /// <summary>
    /// Cached in Awake; receives the "PossibleTakePellet" and "ResetDone" signals.
    /// </summary>
    private IReceiveSignalHandler shellGameInsideShuffleStage;
    
    [SerializeField]AchievementIDHolder achievementEagleEye;

    public override void Awake()
    {
        base.Awake();
        shellGameInsideShuffleStage = ShellGameInsideShuffleStage.GetComponent<IReceiveSignalHandler>();
    }

    private PelletInformation getPelletByProgress()
    {
        // Returns the first pellet, in list order, whose value node is not yet true, so the list
        // order is the order pellets are played; when every node is true, Find returns null.
        return pelletInformations.Find((p) => !p.valueNode.GetValueAsBool);
    }

    protected override bool IsMiniGameFinished()
    {
        bool finished = false;

        // Whether the game is finished depends only on correctStageUsage.
        if (correctStageUsage())
        {
            finished = true;
        }

        return finished;
    }

    public override void enterMiniGame()
    {
        base.enterMiniGame();
        // After a completed swap, shuffle() disables the button, so re-entering does not re-enable
        // it until shuffleIsDone is reset.
        if (!shuffleIsDone.GetValueAsBool)
        {
            mainButton.enabled = true;
        }
    }

    public override void exitMiniGame()
    {
        base.exitMiniGame();
        mainButton.enabled = false;
    }

    public void OnReceiveSignal(MonoBehaviour from, string signal, bool sendOutOfCurrentStage = false)
    {
        // Any sender other than the main button is treated as a shell; all shell colliders are
        // disabled first so no second shell can be picked while one is opening.
        if (from.gameObject == mainButton.gameObject)
        {
            StartCoroutine(startClickButtonActions());
        }
        else
        {
            deactivateButtons();
            clickedShell = shellInformation.Find((p) =>
                p.shellCollider.gameObject == from.gameObject);
            StartCoroutine(handleOpeningShell());
        }
    }

    private void deactivateButtons()
    {
        foreach (var sI in shellInformation)
        {
            sI.shellCollider.enabled = false;
        }
    }

    IEnumerator handleOpeningShell()
    {
        // Input stays locked for the whole sequence; UnlockEverything at the end runs after either
        // outcome, including after the full miss reset.
        MonoSingleton<LogicControllerManager>.Instance(false).LockEverything();
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound("pick_place_4_S");
        // Nudges the shell to (0, 0.0005, 0) and back to zero as a press effect before the cover
        // opens.
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(clickedShell.shellCollider.gameObject.transform,  new Vector3(0, 0.0005f,0), durationShellButtonClicked, animShellButtonClicked);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(clickedShell.shellCollider.gameObject.transform,  new Vector3(0, 0,0), durationShellButtonClicked, animShellButtonClicked);
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound("shell_open_S");
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(clickedShell.shellCover, durationOpenShellCover, animCurveRotationShellOpen, 180, 0, 0);
        // The pellet is a child of the shell's moving point, so it travels with that shell during
        // swaps and this reference check still holds after any number of swaps.
        if (clickedShell == pellInThisShell)
        {
            youCanTakePellet.Value = 1;
            sendCustomSignal("PossibleTakePellet", shellGameInsideShuffleStage);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance(false).PlayAudioSound("turnover_S");
            yield return StartCoroutine(resetMiniGameMissTakePellet());
        }
        MonoSingleton<LogicControllerManager>.Instance(false).UnlockEverything();
    }

    [Reflection]
    public void resetMiniGame()
    {
        // Clears both flags and opens every shell except clickedShell without waiting for the
        // animation.
        youCanTakePellet.Value = 0;
        shuffleIsDone.Value = 0;
        StartCoroutine(openShells());
    }

    [Reflection]
    public void checkAchievementDone()
    {
        // countActions counts main-button presses for this pellet, so one miss followed by a win
        // leaves it at 2 and no achievement is granted.
        if (currentPellet.countActions == 1
            && MonoSingleton<AchievementManager>.Instance(false) != null)
        {
            MonoSingleton<AchievementManager>.Instance(false).UnlockAchievement(achievementEagleEye.AchievementID, 100);
        }
    }

    private IEnumerator resetMiniGameMissTakePellet()
    {
        // Order on a miss: open the other shells, tilt finalRide by 90, signal ResetDone, roll the
        // pellet to the finish point, return it to pipe 0's start, wait 0.2 s, then rotate
        // finalRide with the extra false argument.
        youCanTakePellet.Value = 0;
        shuffleIsDone.Value = 0;

        yield return  StartCoroutine(openShells());
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(finalRide, durationRotateFinalRide, animRotateFinalRide, 90, 0, 0);
        sendCustomSignal("ResetDone", shellGameInsideShuffleStage);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(currentPellet.pellet, pelletFinishPosition, pelletFinishDropTime,pelletFinishDropCurve);
        // Reparenting first detaches the pellet from its shell so the following position change is
        // not carried by the shell.
        currentPellet.pellet.transform.SetParent(rootParent);
        // Pipe 0's start is used whichever pipe dropped the pellet.
        currentPellet.pellet.position = pipeInformations[0].startBallPosition.position;
        
        yield return new WaitForSeconds(0.2f);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(finalRide, durationRotateFinalRide, animRotateFinalRide, 90, 0, 0,false);
    }

    private IEnumerator openShells()
    {
        for (int index = 0; index < shellInformation.Count; index++)
        {
            var shellOpenInformation = shellInformation[index];
            if (shellOpenInformation != clickedShell)
            {
                // Not yielded, so all covers rotate at once; the following wait of
                // durationOpenShellCover stands in for waiting on each of them.
                MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(shellOpenInformation.shellCover,
                    durationOpenShellCover, animCurveRotationShellOpen, 180, 0, 0);
            }
        }

        yield return new WaitForSeconds(durationOpenShellCover);
    }

    private IEnumerator shuffleGame(int numberOfShuffle)
    {
        for (int i = 0; i < numberOfShuffle; i++)
        {
            // The integer Random.Range excludes its upper bound, giving 0 to 2, so exactly the
            // first three shells take part.
            int shuffle1 = Random.Range(0, 3);
            int shuffle2 = Random.Range(0, 3);
            //makes sure that the same not shuffles
            while(shuffle1 == shuffle2){
                // Rerolls until the two indexes differ, so a swap always involves two different
                // shells.
                shuffle2 = Random.Range(0, 3);
            }
            
            // Each swap is awaited, so swaps play one after another.
            yield return shuffle(shellInformation[shuffle1], shellInformation[shuffle2]);
        }
    }

    private IEnumerator shuffle(ShellInformation shuffle_1, ShellInformation shuffle_2)
    {
        // 0 or 1; decides which of the two waypoints each shell passes through.
        int usedShuffleDirection = Random.Range(0, 2);
        ShufflePositionInfo shuffleInfoPart1 = shufflePositionInfo.Find((p) => p.position == shuffle_1.position);
        ShufflePositionInfo shuffleInfoPart2 = shufflePositionInfo.Find((p) => p.position == shuffle_2.position);
        List<Transform> pointInformation;
        // A swap that involves the middle slot uses the short waypoints of the outer shell's slot;
        // a Left-Right swap uses the long waypoints of the first shell's slot. Each list needs at
        // least two entries.
        if (shuffle_1.position == ShufflePositionInfo.Position.Middle)
        {
            pointInformation = shufflePositionInfo.Find((p) => p.position == shuffle_2.position).pointsShortDistance;
        }
        else if (shuffle_2.position == ShufflePositionInfo.Position.Middle)
        {
            pointInformation = shufflePositionInfo.Find((p) => p.position == shuffle_1.position).pointsShortDistance;
        }
        else
        {
            pointInformation = shufflePositionInfo.Find((p) => p.position == shuffle_1.position).pointsLongDistance;
        }

        // Direction 0 sends shell 1 through waypoint 0 and shell 2 through waypoint 1; direction 1
        // reverses this. Each shell ends at the other's main point. Only the second move is
        // awaited; both use the same duration, so they finish together.
        if (usedShuffleDirection == 0)
        {
            StartCoroutine(moveShell(shuffle_1.mainMovingPoint, pointInformation[usedShuffleDirection],
                shuffleInfoPart2.mainPoint));
            yield return StartCoroutine(moveShell(shuffle_2.mainMovingPoint,
                pointInformation[usedShuffleDirection + 1],
                shuffleInfoPart1.mainPoint));
        }
        else
        {
            StartCoroutine(moveShell(shuffle_1.mainMovingPoint, pointInformation[usedShuffleDirection],
                shuffleInfoPart2.mainPoint));
            yield return StartCoroutine(moveShell(shuffle_2.mainMovingPoint,
                pointInformation[usedShuffleDirection - 1],
                shuffleInfoPart1.mainPoint));
        }

        //Applying shuffle
        ShufflePositionInfo.Position replace = shuffle_1.position;
        // The slots are swapped in data only after the animation, so later lookups by position
        // match where each shell now sits.
        shuffle_1.position = shuffle_2.position;
        shuffle_2.position = replace;
        shuffleIsDone.Value = 1;
        // The main button stays disabled once any swap has completed.
        mainButton.enabled = false;
    }

    private IEnumerator moveShell(Transform shellObject, Transform betweenPosition, Transform endPosition)
    {
        // Two legs, to the waypoint and then to the end point, each lasting durationForShuffleMove
        // and each starting with the pellet's shuffle sound.
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound(currentPellet.soundShuffle);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(shellObject, betweenPosition,
            currentPellet.durationForShuffleMove, currentPellet.animCurveForShuffleMove, true);
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound(currentPellet.soundShuffle);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(shellObject, endPosition,
            currentPellet.durationForShuffleMove, currentPellet.animCurveForShuffleMove, true);
    }

    private ShellInformation setParentPelletByPositionPipe(ShufflePositionInfo.Position position)
    {
        ShellInformation sI = shellInformation.Find((p) => p.position == position);
        // Parenting the pellet to the shell's moving point makes it follow the shell during swaps.
        currentPellet.pellet.SetParent(sI.mainMovingPoint.transform);
        return sI;
    }

    IEnumerator startClickButtonActions()
    {
        currentPellet = getPelletByProgress();
        currentPellet.pellet.transform.SetParent(rootParent);
        // Counts presses for this pellet; checkAchievementDone reads it.
        currentPellet.countActions++;
        MonoSingleton<AudioManager>.Instance(false).PlayAudioSound("button_ball_pop_S");
        // Picks index 0 to 2, so pipeInformations needs at least three entries.
        int usedPipeShuffle = Random.Range(0, 3);
        MonoSingleton<LogicControllerManager>.Instance(false).LockEverything();
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(mainButton.transform,
            endPositionMainButton, durationClick, animCurveMainButtonClick);
        // Order: the button moves down, the pellet jumps to the pipe start and drops to its end,
        // is parented to the shell at that pipe's slot, then the button returns.
        currentPellet.pellet.position = pipeInformations[usedPipeShuffle].startBallPosition.position;
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(currentPellet.pellet,
            pipeInformations[usedPipeShuffle].endBallPosition, pelletDurationTime, pelletDropCurve);
        pellInThisShell = setParentPelletByPositionPipe(pipeInformations[usedPipeShuffle].position);
        yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).move(mainButton.transform,
            startPositionMainButton,
            durationClick, animCurveMainButtonClick);
        // Both branches make the same call, so covers close one at a time, each awaited in turn.
        for (int i = 0; i < shellInformation.Count; i++)
        {
            if (i == shellInformation.Count - 1)
            {
                yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(shellInformation[i].shellCover,
                    durationCloseShellCover, animCurveRotationShellClosed, 180, 0, 0,false);
            }
            else
            {
                yield return MonoSingleton<CustomCoroutinesManager>.Instance(false).rotationCustom(shellInformation[i].shellCover,
                    durationCloseShellCover, animCurveRotationShellClosed, 180, 0, 0,false);
            }
        }
        // The number of swaps comes from the current pellet; input is unlocked and "ShuffleDone"
        // is sent only after the last swap.
        yield return StartCoroutine(shuffleGame(currentPellet.numberOfShuffle));
        MonoSingleton<LogicControllerManager>.Instance(false).UnlockEverything();
        sendCustomSignal("ShuffleDone");
    }
    
    #region internalClasses
    
    [System.Serializable]
    class PelletInformation
    {
        public Transform pellet;

        [Header("PelletValueNode")] 
        [SerializeField] public ValueNode valueNode;
        public int numberOfShuffle;

        /// <summary>
        /// Runtime counter read by checkAchievementDone.
        /// </summary>
        [HideInInspector] public int countActions;
        
        public float durationForShuffleMove = 0.3f;
        public AnimationCurve animCurveForShuffleMove = AnimationCurve.Linear(0, 0, 1, 1);
        public string soundShuffle = string.Empty;
    }
    
    [System.Serializable]
    class ShellInformation
    {
        public Collider shellCollider;
        public Transform shellCover;
        /// <summary>
        /// Changes on every swap and always names the slot the shell currently occupies;
        /// mainMovingPoint is the transform that is animated.
        /// </summary>
        public ShufflePositionInfo.Position position;
        public Transform mainMovingPoint;
    }
    [System.Serializable]
    class PipeInformation
    {
        public Transform startBallPosition;
        public Transform endBallPosition;
        /// <summary>
        /// Chooses which shell receives the dropped pellet.
        /// </summary>
        public ShufflePositionInfo.Position position;
    }

    [System.Serializable]
    class ShufflePositionInfo
    {
        public enum Position
        {
            Left,
            Middle,
            Right
        }
        
        /// <summary>
        /// One entry per slot; mainPoint is where a shell arriving in this slot ends.
        /// </summary>
        public Position position;
        public Transform mainPoint;
        /// <summary>
        /// Intermediate waypoints for swaps with a neighbouring slot, read at indexes 0 and 1.
        /// </summary>
        public List<Transform> pointsShortDistance = new List<Transform>();
        /// <summary>
        /// Intermediate waypoints for the Left-Right swap, read at indexes 0 and 1.
        /// </summary>
        public List<Transform> pointsLongDistance = new List<Transform>();
    }
    #endregion
}
