using FENTATRA.General.Helpers;
using FENTATRA.House.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENTATRA.House.Core.InputControl
{
    /// <summary>
    /// Specifický typ action objektu, který reaguje na vstupní oblast ovládání a zároveň může dynamicky zapnout snapování na jakýkoliv objekt, který obsahuje třídu ISnapZone.
    /// <para> Součástí snapování je speciální předdefinovaná kolekce parametrů pro usnadnění fungování jak objektu, toto se dá podstatně lepe vidět v konkrétní implementaci a v inspektoru nastavení parametrů. </para>
    /// </summary>
    public class SnapLinearMovementActionObject : BaseLinearMovementSnapTriggerActionObject, ISnapZone, IBaseZoneInterface
    {
        /// <summary>
        /// Definuje enum pro typy pohybů objektů, tedy pohyb pomocí síly a přímý pohyb objektu.
        /// </summary>
        public enum MovingType
        {
            /// <summary>
            /// Drags by adding forces, so physics and velocity carry the motion.
            /// </summary>
            Force,
            /// <summary>
            /// Drags by moving the body with MovePosition and tracking lastSpeed instead of
            /// velocity.
            /// </summary>
            Normal
        }

        /// <summary>
        /// Definuje enum pro typy vektory pohybu objektů.
        /// </summary>
        private enum MovingVector
        {
            Up,
            Right,
            Forward
        }

        /// <summary>
        /// Část proměnných je vytupena v inspektoru a ostatní pak jsou skryty z různých důvodů.
        /// </summary>
        #region Variables

        /// <summary>
        /// Proměnná pro nastavení typu vektoru pohybu objektu.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private MovingVector transformDirection;

        /// <summary>
        /// Proměnná pro zapsání poslední rychlost.
        /// </summary>
        private float lastSpeed;
        /// <summary>
        /// Proměnná pro potenciální vektor pohybu pomocí dragu
        /// </summary>
        private Vector3 initPotenzialDragVector;

        [Header("MovingType")]
        [HideInInspector]
        [SerializeField]
        private MovingType movingType = MovingType.Normal;

        [HideInInspector]
        [SerializeField]
        private float stopFactor = 4f;

        [Header("Innertia")]
        [HideInInspector]
        [SerializeField]
        private float innertiaMultipleFactor = 4f;


        /// <summary>
        /// The last step direction; it is also used as the release impulse direction, so stopObject
        /// clears it in Normal mode.
        /// </summary>
        private Vector3 lastMovingVector = GeneralMath.VECTOR3_ZERO;

        [Header("Snap Other")]
        [SerializeField]
        private float snapMinimumSQRMagnitude = 0.01f;

        #endregion

        /// <summary>
        /// Část funkcí je vytupena a ostatní pak jsou skryty z různých důvodů.
        /// </summary>
        #region Methods

        #region Unity

        // Override funkce pro block začátek hry
        public override void Awake()
        {
            base.Awake();
        }

        #endregion

        #region UnloseComunication

        /// <summary>
        /// Funkce pro získaní vektoru podle preset enum nastavení.
        /// </summary>
        /// <param name="movingVector"> Typ enumu pro získaní vektoru. </param>
        /// <returns> Vektorový typ z daného enumu. </returns>
        private Vector3 getMovingVector(MovingVector movingVector)
        {
            // Falls back to up when the enum holds an undefined value.
            Vector3 getVector = base.transform.up;

            if(movingVector == MovingVector.Up)
            {
                getVector = base.transform.up;
            }
            else if (movingVector == MovingVector.Forward)
            {
                getVector = base.transform.forward;
            }
            else if(movingVector == MovingVector.Right)
            {
                getVector = base.transform.right;
            }

            return getVector;
        }

        #endregion

        #region BaseAOFunction

        /// <summary>
        /// Funkce pro zjištění, zda Rigidbody velocity parametr nedosáhl bodu stopu.
        /// </summary>
        /// <returns>True/False podle toho, jestli velocity bod dosáhl bodu stopu.</returns>
        private bool checkVelocityEndMoving()
        {
            bool endMove = false;

            if (MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
            {
                endMove = true;
            }

            return endMove;
        }

        /// <summary>
        /// Funkce pro zjištění, zda Rigidbody velocity parametr je na nějaké bázi pohybu (tedy je nenulový).
        /// </summary>
        /// <returns> True/False podle toho, jestli velocity parametr není nulový. </returns>
        private bool checkVelocityMoving()
        {
            bool moving = false;

            // A threshold of zero makes any non-zero velocity component count as moving.
            if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0, 0, 0))
            {
                moving = true;
            }

            return moving;
        }


        /// <summary>
        /// Funkce pro zjištění, zda Rigidbody velocity parametr začal pohyb do base pohybu.
        /// </summary>
        /// <returns>True/False podle toho, jestli velocity parametr začal baze pohybu od stopu do moving fáze.</returns>
        private bool checkVelocityStartMoving()
        {
            bool startMove = false;

            if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0, 0, 0) && wasEndMoveSend)
            {
                startMove = true;
            }

            return startMove;
        }

        protected override bool isAOEndMoving()
        {
            bool endMove = false;

            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed == 0)
                    {
                        endMove = true;
                    }
                }
                else
                {
                    endMove = checkVelocityEndMoving();
                }
            }
            else if (movingType == MovingType.Force)
            {
                // In Force mode a drag produces real velocity, so only snapping relies on
                // lastSpeed.
                if (inSnap)
                {
                    if (lastSpeed == 0)
                    {
                        endMove = true;
                    }
                }
                else
                {
                    endMove = checkVelocityEndMoving();
                }
            }

            return endMove;
        }

        protected override bool isAOMoving()
        {
            bool moving = false;

            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed > 0)
                    {
                        moving = true;
                    }
                }
                else
                {
                    moving = checkVelocityMoving();
                }
            }
            else if (movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if (lastSpeed > 0)
                    {
                        moving = true;
                    }
                }
                else
                {
                    moving = checkVelocityMoving();
                }
            }

            return moving;
        }

        protected override bool isAOStartMoving()
        {
            bool startMove = false;

            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed > 0 && wasEndMoveSend)
                    {
                        startMove = true;
                    }
                }
                else
                {
                    startMove = checkVelocityStartMoving();
                }
            }
            else if (movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if (lastSpeed > 0 && wasEndMoveSend)
                    {
                        startMove = true;
                    }
                }
                else
                {
                    startMove = checkVelocityStartMoving();
                }
            }

            return startMove;
        }

        #endregion

        #region PointerFunction

        protected override void InitializePotentialDrag(PointerEventData eventData)
        {
            base.InitializePotentialDrag(eventData);

            // The offset is captured before stopObject, so it is measured from the body position
            // at pointer down.
            initPotenzialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;

            stopObject();
            callEndSnap();
        }

        protected override void PointerUp(PointerEventData eventData)
        {
            base.PointerUp(eventData);

            // Releasing a Normal drag turns the last step into a force so the object coasts on,
            // unless the factor is zero or a snap is running.
            if (movingType == MovingType.Normal && innertiaMultipleFactor != 0 && !inSnap)
            {
                rigidBody.AddForce(lastMovingVector * lastSpeed * innertiaMultipleFactor);
            }
        }

        #endregion

        /// <summary>
        /// Force mode keeps lastMovingVector but clears lastSpeed; Normal mode clears both, so a
        /// later release impulse cannot reuse them.
        /// </summary>
        public override void stopObject(bool sleepRigidBody = false)
        {
            if (movingType == MovingType.Normal)
            {
                rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
                lastMovingVector = GeneralMath.VECTOR3_ZERO;
                lastSpeed = 0f;

                
            }
            else if (movingType == MovingType.Force)
            {
                rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
                lastSpeed = 0f;
            }

            base.stopObject(sleepRigidBody);
        }

        #region FixedUpdateFunction

        /// <summary>
        /// Funkce, která řeší fyziku pohybu na základě drag vstupu.
        /// </summary>
        protected override void PhysicFixedUpdateZAO()
        {
            if (controlByUser)
            {
                Vector3 topMovingVector = rayCastResultOnInputArea.worldPosition - (rigidBody.position + initPotenzialDragVector);
                float distance = topMovingVector.sqrMagnitude;

                // Compares squared values: distance is already squared, so the threshold is
                // squared too.
                if (distance > maxDistanceToStop * maxDistanceToStop)
                {
                    // The speed curve input is the squared distance over maxSQRDistanceMove,
                    // clamped to 0..1.
                    float newSpeed = speed * speedCurve.Evaluate(Mathf.Clamp01(distance / maxSQRDistanceMove));

                    Vector3 movingVector;

                    // Unlike the dead-zone check above, the aim point includes the normal offset
                    // of the input area.
                    Vector3 targetVector = rayCastResultOnInputArea.worldPosition + rayCastResultOnInputArea.worldNormal * offsetInputArea - (rigidBody.position + initPotenzialDragVector);
                    movingVector = targetVector.normalized;


                    if (movingType == MovingType.Force)
                    {
                        if (!MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
                        {
                            // When the drag direction broadly matches the current velocity, the
                            // direction is rotated about the chosen axis by the signed angle from
                            // drag to velocity.
                            if (Vector3.Dot(movingVector, rigidBody.velocity) > 0)
                            {
                                movingVector = Quaternion.AngleAxis(Vector3.SignedAngle(movingVector, rigidBody.velocity, getMovingVector(transformDirection)), getMovingVector(transformDirection)) * movingVector;
                            }
                            else
                            {
                                // Dragging against the current motion pushes opposite the
                                // velocity, scaled by stopFactor, to brake.
                                movingVector = -rigidBody.velocity.normalized * stopFactor;
                            }
                        }

                        rigidBody.AddForce(movingVector * newSpeed);
                    }
                    else if (movingType == MovingType.Normal)
                    {
                        callEndSnap();

                        moveObjectToMovingVector(movingVector, newSpeed);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by drag and zone snapping: the step is capped to the free gap between the
        /// object's surface and the movement boundary. Example: boundary 2.0 away, surface 0.3
        /// away, so at most 1.7.
        /// </summary>
        private void moveObjectToMovingVector(Vector3 movingVector, float newSpeed)
        {
            RaycastHit raycastHit;

            float distanceToMove = float.MaxValue;

            if (Physics.Raycast(rigidBody.position, movingVector, out raycastHit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Layers.MOVE_BOUNDARY_LAYER)))
            {
                // When the boundary is hit but the return cast misses, no gap remains and the
                // object stops.
                distanceToMove = 0;

                RaycastHit raycastHitAO;

                if (Physics.Raycast(raycastHit.point, -movingVector, out raycastHitAO, Mathf.Infinity, 1 << LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER)))
                {
                    distanceToMove = raycastHit.distance - Vector3.Distance(rigidBody.position, raycastHitAO.point);
                }
            }

            float moveDistanceDefault = Vector3.Distance(rigidBody.position, rigidBody.position + movingVector * Time.deltaTime * newSpeed);

            Vector3 finalMovingPosition;
            if (moveDistanceDefault > distanceToMove)
            {
                finalMovingPosition = rigidBody.position + movingVector * distanceToMove;
            }
            else
            {
                finalMovingPosition = rigidBody.position + movingVector * Time.deltaTime * newSpeed;
            }

            rigidBody.MovePosition(finalMovingPosition);

            // A move that reaches the boundary counts as a stop, so no speed is recorded for the
            // moving state.
            if (distanceToMove > 0)
            {
                lastMovingVector = movingVector;
                lastSpeed = newSpeed;
            }
            else
            {
                stopObject();
            }
        }

        #endregion
        #region SnapFunction

        /// <summary>
        /// Funkce pro správu snapování, objekt se přesouvá k pozici zóny a po dosažení minimální vzdálenosti se na ni umístí a zastaví.
        /// </summary>
        public void HandleSnapZoneFixedUpdate(BaseZone zone)
        {
            // Called each fixed update by a zone; dragging by the user overrides the zone pull.
            if (snapEnabled && !controlByUser)
            {
                rigidBody.velocity = GeneralMath.VECTOR3_ZERO;

                Vector3 vectorToSnap = zone.transform.position - rigidBody.position;
                float sqrMagnitude = vectorToSnap.sqrMagnitude;

                // The squared distance is compared with a squared threshold: 0.01 means within 0.1
                // units.
                if (sqrMagnitude <= snapMinimumSQRMagnitude)
                {
                    callEndSnap();
                    // Sets the position directly rather than with MovePosition, snapping exactly
                    // onto the zone.
                    rigidBody.position = zone.transform.position;
                    stopObject();
                }
                else
                {
                    // Called every frame while gliding, so callStartSnap is repeated each step.
                    callStartSnap();
                    float newSpeed = snapSpeed * snapSpeedCurve.Evaluate(Mathf.Clamp01(sqrMagnitude / snapDistance));

                    // Reuses the boundary-capped step, so a movement boundary can stop a snap
                    // before it reaches the zone.
                    moveObjectToMovingVector((zone.transform.position - rigidBody.position).normalized, newSpeed);
                }
            }
        }

        #endregion

        #endregion
    }

}
