/*
 * Translates a transform along one axis by each incoming delta, in world space or in the
 * transform's own space.
 */
using UnityEngine;
using UnityEngine.UI;
namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaPositionServerObserver : BaseServeDeltaObserver
    {
        private enum Axis { X, Y, Z };

        [Header("Position info")]
        [SerializeField] private Transform objectToTranslate;
        [SerializeField] private Axis axisToTranslate;
        [SerializeField] private bool localPosition;

        /// <summary>
        /// The delta is phase times speed after the sign filter: phase 0.2 with speed 0.5 moves 0.1
        /// units. The running total is ignored, so movement accumulates on the transform itself.
        /// </summary>
        protected override void updateServeDeltaObserver(float delta, float currentValue, BaseActionObject ao)
        {
            switch (axisToTranslate)
            {
                case Axis.X:
                    objectToTranslate.transform.Translate(delta, 0, 0, !localPosition ? Space.World : Space.Self);
                    break;
                case Axis.Y:
                    objectToTranslate.transform.Translate(0, delta, 0, !localPosition ? Space.World : Space.Self);
                    break;
                case Axis.Z:
                    objectToTranslate.transform.Translate(0, 0, delta, !localPosition ? Space.World : Space.Self);
                    break;
            }
        }
    }
}
