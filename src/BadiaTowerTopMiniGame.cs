using UnityEngine;
using FENTATRA.House.Core.MiniGames;
using System.Collections.Generic;
using FENTATRA.House.Core;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Attributes;

/// <summary>
/// Mini game de la badia para modificar la abertura de la torre.
/// Memory de figuras.
/// </summary>
public class BadiaTowerTopMiniGame : BaseMiniGame, IReceiveSignalHandler {

    #region PRIVATE MEMBERS
    /// <summary>
    /// Each entry pairs a shape's name with its collider. The name must match the signal that shape
    /// sends, because OnReceiveSignal looks it up by signal text.
    /// </summary>
    [System.Serializable]
    private class Shape
    {
        public string shapeName = string.Empty;
        public Collider colliderShape = null;
        [HideInInspector]
        public int orderFinish = 0;
    }
    private int countShapes = 0;
    /// <summary>
    /// Number of presses after which the sequence is judged. It matches the four shapes checked in
    /// checkCorrectOrderShapes.
    /// </summary>
    private const int LIMIT_RESET_SHAPES = 4;

    private const string RESET_SIGNAL = "ResetMiniGame";
    [SerializeField]
    private Collider blockingCollider = null;
    [SerializeField]
    private List<Shape> shapesDescription = new List<Shape>();
    #endregion



    #region PRIVATE METHODS
    public override void Awake()
    {
        base.Awake();     
    }

    /// <summary>
    /// Activa o desactiva los colliders
    /// </summary>
    private void enableColliders(bool enable)
    {
        for(int i = 0; i < shapesDescription.Count; i++)
        {
            if (enable)
            {
                // Only shapes not yet pressed (orderFinish 0) are re-enabled, so a shape already
                // placed in the sequence cannot be pressed twice on re-entry.
                if(shapesDescription[i].orderFinish == 0)
                {
                    shapesDescription[i].colliderShape.enabled = enable;
                }
            }
            else
            {
                shapesDescription[i].colliderShape.enabled = enable;
            }     
        }
    }

    /// <summary>
    /// Comprueba si terminó el mini juego
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        bool finished = false;

        if (correctStageUsage() && checkCorrectOrderShapes())
        {
            // Comprobamos que el estado sea el correcto
            finished = true;     
        }

        return finished;
    }

    /// <summary>
    /// Activa los colliders necesarios
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();

        enableColliders(true);
        blockingCollider.enabled = true;
    }

    /// <summary>
    /// Desactiva los colliders
    /// </summary>
    public override void exitMiniGame()
    {
        base.exitMiniGame();

        enableColliders(false);
        blockingCollider.enabled = false;        
    }

    private bool checkCorrectOrderShapes()
    {
        bool isCorrectOrder = false;

        // Verificamos que el orden sea el correcto
        if (checkShapeOrder("Shape01", 1) && checkShapeOrder("Shape04", 2) && checkShapeOrder("Shape05", 3)
            && checkShapeOrder("Shape02", 4))
        {
            isCorrectOrder = true;
        }

        return isCorrectOrder;
    }

    private bool checkShapeOrder(string shape, int order)
    {
        bool isOn = false;

        for (int i = 0; i < shapesDescription.Count; i++)
        {
            // Names are compared exactly. If two entries share a name, only the first matching one
            // with this order counts.
            if(shapesDescription[i].shapeName == shape && shapesDescription[i].orderFinish == order)
            {
                isOn = true;
                break;
            }
        }

        return isOn;
    }

    private void resetStateMiniGame()
    {
        countShapes = 0;

        for (int i = 0; i < shapesDescription.Count; i++)
        {
            shapesDescription[i].orderFinish = 0;          
        }

    }

    private void setShapeOrder(string name, int order)
    {
        // Buscamos la figura y le ponemos de orden el número de cantidad

        for(int i = 0; i < shapesDescription.Count; i++)
        {
            // Only the first entry with this name is updated. A signal that matches no shape still
            // raises countShapes but records nothing.
            if(shapesDescription[i].shapeName == name)
            {
                shapesDescription[i].orderFinish = order;
                break;
            }
        }
    }
    #endregion

    #region PUBLIC METHODS
    [Reflection]
    public void checkEndMiniGame()
    {
        // Llamar si cambio de stage es válido y si acabó el orden del mini juego
        if(countShapes >= LIMIT_RESET_SHAPES)
        {
            if (IsMiniGameFinished())
            {
                CheckEndMiniGame();
            }
            else
            {
                resetStateMiniGame();
                sendCustomSignal(RESET_SIGNAL);
            }
        }      
    }
    #endregion

    #region INTERFACE METHODS

    public void OnReceiveSignal(MonoBehaviour from, string signal, bool sendOutOfCurrentStage = false)
    {
        // The counter is raised before the order is stored, so the first press records order 1,
        // never 0. 0 means "not pressed".
        countShapes++;
        // Enviamos la señal de activación de la animación
        sendCustomSignal(signal);
        // Guardamos el orden de la señal enviada.
        setShapeOrder(signal, countShapes);
    }
    #endregion
}
