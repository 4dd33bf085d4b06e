/*
 * Runs a tower puzzle in which a snapping rotation object picks the active tower part, a button
 * signal swaps that part's two color pieces, and the game ends when every finish zone's color
 * object is within finishDistance of its target. When the main rotation object ends a snap, its
 * snap angle selects the matching TowerRotatePart and LOCK_PART is sent. The button is off while
 * that object snaps and back on afterward. A BUTTON_CLICK_DOWN signal then reparents the pieces
 * and exchanges the left and right references across all parts, which Awake seeds and each press
 * rewrites.
 */
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.MiniGames;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mini game de arcada del castello.
/// Se debe unificar en posición dos secciones de la torre.
/// </summary>
public class CastelloMiniGame : BaseMiniGame, IStartSnappingHandlerActionObject, IEndSnappingHandlerActionObject, IReceiveSignalHandler
    , IStartMovingHandlerActionObject
{
    #region PRIVATE CLASSES
    /// <summary>
    /// leftPosition and rightPosition start as firstColor and secondColor and are exchanged on each
    /// button press while this part is selected; the WasReparent flags only guard one swap pass.
    /// </summary>
    [System.Serializable]
    private class TowerRotatePart
    {
        public Transform mainRotatePart = null;
        public Transform firstColor    = null;
        public Transform secondColor    = null;
        [HideInInspector]
        public Transform leftPosition = null;
        [HideInInspector]
        public Transform rightPosition = null;
        [HideInInspector]
        public bool leftWasReparent = false;
        [HideInInspector]
        public bool rightWasReparent = false;
        public string rotateTowerPartSignal = string.Empty;
        /// <summary>
        /// Matched against the reported snap angle with exact float equality through List.Contains,
        /// so values must equal the snap angles exactly.
        /// </summary>
        public List<float> snapAngles = new List<float>();
    }

    [System.Serializable]
    private class FinishZone
    {
        public Transform colorObject = null;
        public Transform finishPosition = null;      
    }
    #endregion

    #region PRIVATE MEMBERS
    [SerializeField]
    private SnapNormalRotationActionObject mainRotationObject = null;
    [SerializeField]
    private List<TowerRotatePart> rotateParts = new List<TowerRotatePart>();
    private TowerRotatePart currentRotatePart = null;
    [SerializeField]
    private List<FinishZone> finishZones = new List<FinishZone>();   
    /// <summary>
    /// Inclusive: with 0.05, a color object exactly 0.05 away from its finish position still counts
    /// as placed.
    /// </summary>
    [SerializeField]
    private float finishDistance = 0.05f;
    [SerializeField]
    private Collider button = null;
    private const string BUTTON_CLICK_DOWN = "ButtonClick";

    [SerializeField]
    private Transform rotateWheel = null;
    private const string UNLOCK_PART = "UNLOCK_PART";
    private const string LOCK_PART = "LOCK_PART";
    private const string LOCK_WHEEL = "LOCK_WHEEL";

    private bool rotateEnable = true;
    #endregion

    #region PRIVATE METHODS
    public override void Awake()
    {
        base.Awake();
        setInitPositions();
    }

    /// <summary>
    /// Must run before any button press, because reparentingRotateParts calls SetParent on these
    /// slots and would throw on the unset null references.
    /// </summary>
    private void setInitPositions()
    {
        for(int i = 0; i < rotateParts.Count; i++)
        {
            rotateParts[i].leftPosition = rotateParts[i].firstColor;
            rotateParts[i].rightPosition = rotateParts[i].secondColor;
        }
    }

    /// <summary>
    /// Comprueba si terminó el mini juego
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool finished = false;

        if (correctStageUsage() && isFinishCorrect())
        {
            // Comprobamos que el estado sea el correcto
            finished = true;     
        }

        return finished;
    }

    /// <summary>
    /// Activamos los colliders necesarios.
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();
        mainRotationObject.enabledAllRigidBodyColliders(true);

        button.enabled = true;
    }

    /// <summary>
    /// Desactivamos los colliders
    /// </summary>
    public override void exitMiniGame()
    {
        base.exitMiniGame();
        mainRotationObject.deactivateAO(true, true, true, false);

        button.enabled = false;
    }

    private void enableButton(bool enable)
    {
        button.enabled = enable;
    }

    /// <summary>
    /// Stops at the first zone out of range; an empty list returns true.
    /// </summary>
    private bool isFinishCorrect()
    {
        bool isCorrect = true;

        for(int i = 0; i < finishZones.Count; i++)
        {
            if (!checkCloseDistance(finishZones[i].colorObject.position, finishZones[i].finishPosition.position))
            {
                isCorrect = false;
                break;
            }
        }

        return isCorrect;
    }

    private bool checkCloseDistance(Vector3 transform, Vector3 otherTransform)
    {
        bool colllided = false;

        if(Vector3.Distance(transform, otherTransform) <= finishDistance)
        {
            colllided = true;
        }

        return colllided;
    }

    /// <summary>
    /// Order matters: every piece is first moved under mainRotationObject so none stays attached to
    /// a previously selected part, then only the current pair goes under its mainRotatePart, which
    /// itself goes under rotateWheel.
    /// </summary>
    private void reparentingRotateParts()
    {
        // Deshacemos el padre actual de las partes
        setOutOfTurnParts();
        // Emparentamos las posiciones al current rotate part
        currentRotatePart.leftPosition.SetParent(currentRotatePart.mainRotatePart.transform);
        currentRotatePart.rightPosition.SetParent(currentRotatePart.mainRotatePart.transform);

        // MainRotatePart a rotateWheel
        currentRotatePart.mainRotatePart.SetParent(rotateWheel.transform);
        initReparenting();
        // Intercambiamos los hijos
        Transform cache = currentRotatePart.leftPosition;
        Transform cache2 = currentRotatePart.rightPosition;

        // The first pass turns each slot holding left into right and flags it, and the flags keep
        // the second pass from turning it back; with left=A and right=B, pass one sets left to B,
        // pass two sets right to A, and left stays B.
        findAndReplaceObjects(cache, cache2);
        findAndReplaceObjects(cache2, cache);
    }

    private void initReparenting()
    {
        for(int i = 0; i < rotateParts.Count; i++)
        {
            rotateParts[i].leftWasReparent = false;
            rotateParts[i].rightWasReparent = false;
        }
    }

    /// <summary>
    /// Checks every part, so a Transform shared by several parts is replaced in all of them.
    /// </summary>
    private void findAndReplaceObjects(Transform replace, Transform replaceWith)
    {
        for (int i = 0; i < rotateParts.Count; i++)
        {
            if (rotateParts[i].leftPosition == replace && !rotateParts[i].leftWasReparent)
            {
                rotateParts[i].leftPosition = replaceWith;
                rotateParts[i].leftWasReparent = true;
            }
            if (rotateParts[i].rightPosition == replace && !rotateParts[i].rightWasReparent)
            {
                rotateParts[i].rightPosition = replaceWith;
                rotateParts[i].rightWasReparent = true;
            }
        }
    }

    private void setOutOfTurnParts()
    {
        for (int i = 0; i < rotateParts.Count; i++)
        {
            rotateParts[i].leftPosition.SetParent(mainRotationObject.transform);
            rotateParts[i].rightPosition.SetParent(mainRotationObject.transform);
        }
    }

    /// <summary>
    /// Clearing first means an angle listed by no part deselects the previous part.
    /// </summary>
    private void setRotatePartBySnapAngle(float angle)
    {
        currentRotatePart = null;
        for(int i = 0; i < rotateParts.Count; i++)
        {
            if (rotateParts[i].snapAngles.Contains(angle))
            {
                currentRotatePart = rotateParts[i];
                break;
            }
        }
    }
    #endregion

    #region INTERFACE METHODS
    /// <summary>
    /// Keeps the button collider off while the main rotation object snaps.
    /// </summary>
    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        if(currentAO as SnapNormalRotationActionObject == mainRotationObject)
        {
            bool enableLight = false;

            enableButton(enableLight);
                
        }
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        SnapNormalRotationActionObject aoCasted = currentAO as SnapNormalRotationActionObject;
        if (aoCasted == mainRotationObject)
        {
            enableButton(true);
            setRotatePartBySnapAngle(aoCasted.getCurrentSnapInfoIfExist().snapAngle);
            if (currentRotatePart != null)
            {
                sendCustomSignal(LOCK_PART);
            }
        }

        // Runs for every action object that ends a snap, not only the main rotation object.
        CheckEndMiniGame();
    }

    /// <summary>
    /// Without a selected part, a press only echoes the click and sends LOCK_WHEEL, leaving the
    /// pieces unchanged.
    /// </summary>
    public void OnReceiveSignal(MonoBehaviour from, string signal, bool sendOutOfCurrentStage = false)
    {
        if(signal == BUTTON_CLICK_DOWN)
        {
            if (currentRotatePart != null)
            {
                reparentingRotateParts();
                sendCustomSignal(BUTTON_CLICK_DOWN);
                sendCustomSignal(currentRotatePart.rotateTowerPartSignal);           
            }
            else
            {
                sendCustomSignal(BUTTON_CLICK_DOWN);
                sendCustomSignal(LOCK_WHEEL);
            }
        }
    }

    /// <summary>
    /// Any action object that starts moving sends UNLOCK_PART.
    /// </summary>
    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        sendCustomSignal(UNLOCK_PART);
    }
    #endregion
}
