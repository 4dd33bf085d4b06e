/*
 * Runs a desk mini-game in which a slider action object and a rotating cover action object limit
 * each other, and the cover's angle decides which inventory items can be picked. When the slider
 * stops moving, its phase sets the cover's start angle, and HandleState then either deactivates
 * the cover or re-enables its colliders. When the cover stops moving, RefrehsItems turns the two
 * item colliders on or off from its angle and the value-node flags. While the slider snaps, the
 * main rotation collider is disabled. A snap that ends with the cover at -90 and the slider near
 * its trigger phase sends SignalForLocking.
 */
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.InputControl;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.MiniGames;
using UnityEngine;

//////////////////////////////////////////////
/////USE IN THE HOUSE WITH ACTION OBJECT//////
//////////////////////////////////////////////
public class OpatDeskItemCoverHandling : BaseMiniGame, 
    IStartMovingHandlerActionObject, 
    IMovingHandlerActionObject, 
    IEndMovingHandlerActionObject ,
    IEndSnappingHandlerActionObject,
    IStartSnappingHandlerActionObject
{

    [SerializeField] SnapNormalRotationActionObject RotatingAObject;
    [SerializeField] SnapLinearBasicMovementCustomDefinedActionObject SliderAObject;

    /// <summary>
    /// Target slider phase for sending SignalForLocking, paired with the tolerance on the next
    /// field.
    /// </summary>
    [SerializeField] private float SliderAObjectTryggerSnap;
    [SerializeField] private float SliderAObjectTryggerSnapMaxFloatError;
    [SerializeField]
    private Collider mainColliderRotation;
    [SerializeField, Header("ItemsCoverHandlingLOCKED")]
    private ValueNode itemsCoverHandlingLOCKED;
    [SerializeField, Header("Pick_Ornament")] private ValueNode pick_Ornament;
    [SerializeField, Header("Pick_Perfume04")] private ValueNode pick_Perfume04;

    public bool ItemsCoverHandlingLOCKED => itemsCoverHandlingLOCKED.GetValueAsBool;

    public bool Pick_Ornament => pick_Ornament.GetValueAsBool;

    public bool Pick_Perfume04 => pick_Perfume04.GetValueAsBool;

    /// <summary>
    /// Exact float equality, so this is true only when the cover sits at exactly -90, for example
    /// after a snap to that angle.
    /// </summary>
    bool AngularNaKonci => RotatingAObject.SignedTotalDeltaAngle == -90;

    [Header("ITEMS")][SerializeField] Collider OrnamentInventoryItemCollider;
    [SerializeField] Collider PerfumeInventoryItemCollider;

    /// <summary>
    /// P0 and P1 are blended by slider phase, while LimitBelow and LimitAbove are used when the
    /// phase falls outside [LimitStart, LimitEnd].
    /// </summary>
    [SerializeField] private float StartAngle_P0 = -40f;
    [SerializeField] private float StartAngle_P1 = -45f;
    [SerializeField] private float LimitBelow = -90f;
    [SerializeField] private float LimitAbove = -79f;
    [SerializeField] private float LimitStart = 0.18f;
    [SerializeField] private float LimitEnd= 0.9f;

    [SerializeField] List<Collider> CollidersForSliderOnRotatinAO = new List<Collider>();

    /// <summary>
    /// Does nothing while the cover is locked. With the cover at -90 and the slider inside
    /// [LimitStart, LimitEnd], the cover is deactivated so it cannot turn. In every other unlocked
    /// case its colliders are re-enabled.
    /// </summary>
    private void HandleState()
    {
        if (!ItemsCoverHandlingLOCKED)
        {
            if (AngularNaKonci)
            { 
                float phase = SliderAObject.GetPhaseofAOFromStartToEnd();
                if (phase >= LimitStart && phase <= LimitEnd)
                {
                    RotatingAObject.deactivateAO();
                }
                else
                {
                    RotatingAObject.enabledAllRigidBodyColliders(true);
                    // The slider-related colliders on the cover are disabled only in this branch,
                    // when the cover is at -90 and the slider is out of range.
                    foreach (Collider c in CollidersForSliderOnRotatinAO)
                    {
                        c.enabled = false;
                    }
                }
            }
            else
            {
                RotatingAObject.enabledAllRigidBodyColliders(true);
            }
        }
    }

    public void OnStartMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        if (currentAO == SliderAObject)
        {
            HandleState();
        }
    }

    public void OnMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
    }

    public void OnEndMovingActionObject(bool controlledByUser, BaseActionObject currentAO)
    {
        if (currentAO == SliderAObject)
        {
            // Example with the defaults: t=0.1 gives -90, t=0.95 gives -79, and t=0.5 gives
            // Lerp(-40,-45,0.5) = -42.5. Lerp uses the raw phase, so t=0.18 gives -40.9, not -40.
            float t = SliderAObject.GetPhaseofAOFromStartToEnd();

            float startOverValue = LimitBelow;

            if (t <= LimitStart)
            {
                startOverValue = LimitBelow;
            } 
            else if (t >= LimitEnd)
            {
                startOverValue = LimitAbove;
            }
            else
            {
                startOverValue = Mathf.Lerp(StartAngle_P0, StartAngle_P1, t);
            }

            // The start angle is written before refreshRotationInfo is called, and HandleState
            // runs after both.
            RotatingAObject.rotationInfo.startAngle = startOverValue; 
            RotatingAObject.refreshRotationInfo();

            HandleState();
        }
        if (currentAO == RotatingAObject)
        {
            RefrehsItems();
        }
    }


    /// <summary>
    /// With the cover at -90, the perfume collider is enabled if the perfume has not been picked,
    /// and the ornament collider is off. The ornament needs the angle above -25, an unpicked
    /// ornament and the locked flag set.
    /// </summary>
    private void RefrehsItems()
    {
        float value = RotatingAObject.SignedTotalDeltaAngle;
        if (value < -65 && !Pick_Perfume04)
        {
            PerfumeInventoryItemCollider.enabled = true;
        }
        else
        {
            PerfumeInventoryItemCollider.enabled = false;
        }

        if (value > -25 && !Pick_Ornament && ItemsCoverHandlingLOCKED)
        {
            OrnamentInventoryItemCollider.enabled = true;
        }
        else
        {
            OrnamentInventoryItemCollider.enabled = false;
        }
    }

    public void OnEndSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        if (currentAO == RotatingAObject)
        {
            HandleState();
        }

        if (currentAO == SliderAObject)
        {
            // Restores the collider that OnStartSnappingActionObject disabled while the slider
            // snapped.
            mainColliderRotation.enabled = true;
        }

        if (currentAO == SliderAObject && AngularNaKonci && IsSliderAObjectTriggerSnap())
        {
            sendCustomSignal(SignalForLocking);
        }
    }

    /// <summary>
    /// Example: a trigger of 0.5 with an error of 0.05 accepts slider phases from 0.45 to 0.55
    /// inclusive.
    /// </summary>
    private bool IsSliderAObjectTriggerSnap()
    {
        return Mathf.Abs(SliderAObject.GetPhaseofAOFromStartToEnd() - SliderAObjectTryggerSnap) <=
               SliderAObjectTryggerSnapMaxFloatError;
    }

    [SerializeField] private string SignalForLocking = "showLockingSlider";

    /// <summary>
    /// A locked cover is forced to start at -90. When unlocked, the slider's colliders are enabled
    /// only if a slider is assigned. RefrehsItems runs last so the item colliders match the cover
    /// angle on entry.
    /// </summary>
    public override void enterMiniGame()
    {
        base.enterMiniGame();

        RotatingAObject.enabledAllRigidBodyColliders(true);
        if (!ItemsCoverHandlingLOCKED)
        {
            if (SliderAObject != null)
            {
                SliderAObject.enabledAllRigidBodyColliders(true);
            }
        }
        else
        {
            RotatingAObject.rotationInfo.startAngle = -90;
            RotatingAObject.refreshRotationInfo();
        }
        RefrehsItems();
    }


    public override void exitMiniGame()
    {
        base.exitMiniGame();

        RotatingAObject.deactivateAO();
        if (SliderAObject != null)
        {
            SliderAObject.deactivateAO();
        }
    }

    /// <summary>
    /// Always false, so this mini-game never reports itself finished through this check.
    /// </summary>
    protected override bool IsMiniGameFinished()
    {
        return false;
    }

    public void OnStartSnappingActionObject(bool controledByUser, BaseActionObject currentAO)
    {
        if (currentAO == SliderAObject)
        {
            mainColliderRotation.enabled = false;
        }
    }
}
