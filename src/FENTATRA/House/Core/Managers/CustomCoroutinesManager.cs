using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;

namespace FENTATRA.House.Core.Managers {

  /// <summary>
  /// The Class <c>CustomCoroutinesManager</c> this class manages all custom or reuse coroutines, it work like singleton access from all places.
  /// </summary>
  public class CustomCoroutinesManager : MonoSingleton<CustomCoroutinesManager> {

    #region Methods
    /// <summary>
    /// If rotate objet with exact rotation.
    /// </summary>
    /// <param name="rotationObject">
    /// <c>Transform</c> object that need rotate.
    /// </param>
    /// <param name="endRotation">
    /// <c>Transform</c> rotation that need rotate to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of rotation.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between and the rotation.
    /// </param>
    /// <param name="worldRotation">
    /// <c>bool</c> true if rotation occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the rotation is occurring.
    /// </param>
    /// <returns>
    /// <c>IEnumerator</c> return the rotation coroutine.
    /// </returns>
    private IEnumerator rotationCor(Transform rotationObject, Transform endRotation, float duration, AnimationCurve phaseCurve, bool worldRotation = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // Elapsed seconds since the coroutine started; the loop runs until it passes duration, so
      // the last frame may overshoot and the phase clamp absorbs it.
      float timer = 0;

      // Start and end are sampled once, before the loop, so moving the target Transform later does
      // not change this rotation.
      Quaternion startRot = Quaternion.identity;
      Quaternion endRot = Quaternion.identity;

      if (worldRotation) {
        startRot = rotationObject.transform.rotation;
        endRot = endRotation.rotation;
      } else {
        startRot = rotationObject.transform.localRotation;
        endRot = endRotation.localRotation;
      }

      // Lock current state control
      LogicControllerManager.Instance(false).lockControl(control);

      // The loop test is >=, so a zero duration still runs one frame: 0/0 gives NaN, Clamp01 turns
      // it into 0 or 1, and the end snap after the loop sets the final rotation.
      while (duration >= timer) {

        timer += Time.deltaTime;

        // The phase is always in [0,1] before the curve sees it; the curve's output is not
        // clamped, so a curve that overshoots 1 gives an overshooting rotation through Lerp.
        float currentPhase = Mathf.Clamp01(timer / duration);

        if (worldRotation) {
          rotationObject.transform.rotation = Quaternion.Lerp(startRot, endRot, phaseCurve.Evaluate(currentPhase));
        } else {
          rotationObject.transform.localRotation = Quaternion.Lerp(startRot, endRot, phaseCurve.Evaluate(currentPhase));
        }

        // Each step waits for the end of the frame, so the next step sees the deltaTime of a whole
        // frame.
        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
      }

      // Sets to On the exact object position to prevent a slightly error.
      if (worldRotation) {
        // The last curve sample may not be exactly 1, so the rotation is snapped to the stored end
        // rotation before control is unlocked.
        rotationObject.transform.rotation = endRot;
      } else {
        rotationObject.transform.localRotation = endRot;
      }

      // UnLock object so that everyone wil allow interacted with them.
      LogicControllerManager.Instance(false).unlockControl(control);
    }

    /// <summary>
    /// Rotating object with exact rotation.
    /// </summary>
    /// <param name="rotationObject">
    /// <c>Transform</c> object that need rotate.
    /// </param>
    /// <param name="endRotation">
    /// <c>Transform</c> rotation that need rotate to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of rotation in secend.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between and the rotation.
    /// </param>
    /// <param name="worldRotation">
    /// <c>bool</c> true if rotation occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the rotation is occurring.
    /// </param>
    /// <returns>
    /// <c>Coroutine</c> return the rotation coroutine.
    /// </returns>
    public Coroutine rotation(Transform rotationObject, Transform endRotation, float duration, AnimationCurve phaseCurve, bool worldRotation = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // The returned handle is the only way to stop this rotation through StopCustomCouritine;
      // stopping it skips the unlock, so control stays locked.
      return StartCoroutine(rotationCor(rotationObject, endRotation, duration, phaseCurve, worldRotation, control));
    }

    /// <summary>
    /// Stop the received coroutine, ensure that wherever you call this method has reference to the coroutine youya want to stop (this method could get any cotoutine and stop it).
    /// </summary>
    public void StopCustomCouritine(Coroutine cor) {

      // A stopped coroutine never reaches its unlockControl call, so the caller must unlock the
      // same control flag itself.
      StopCoroutine(cor);
    }


    /// <summary>
    /// Rotating object by constant angle in X, Y or Z axies
    /// </summary>
    /// <param name="rotationObject">
    /// <c>Transform</c> object that need rotate.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of rotation in second.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the angles rotation.
    /// </param>
    /// <param name="rotationAngleX">
    /// <c>float</c> total angle pressed in axis X.
    /// </param>
    /// <param name="rotationAngleY">
    /// <c>float</c> total angle pressed in axis Y.
    /// </param>
    /// <param name="rotationAngleZ">
    /// <c>float</c> total angle pressed in axis Z.
    /// </param>
    /// <param name="oppositeX">
    /// <c>bool</c> Only for axis X, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="oppositeY">
    /// <c>bool</c> Only for axis Y, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="oppositeZ">
    /// <c>bool</c> Only for axis Z, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="worldRotation">
    /// <c>bool</c> true if rotation in world rotation false if in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the rotation is occurring.
    /// </param>
    /// <returns>
    /// <c>IEnumerator</c> return the rotation coroutine.
    /// </returns>
    private IEnumerator rotationWithDirection(Transform rotationObject, float duration, AnimationCurve phaseCurve, float rotationAngleX = 0, float rotationAngleY = 0, float rotationAngleZ = 0, bool oppositeX = false, bool oppositeY = false, bool oppositeZ = false, bool worldRotation = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // This rotation is applied as per-frame increments on top of the current rotation, not as a
      // Lerp between two fixed rotations.
      float timer = 0;

      // These hold the angle already applied on each axis; each frame applies only the difference
      // to the new curve value.
      float curAngleY = 0f;
      float curAngleZ = 0f;
      float curAngleIntX = 0f;

      // These stay identity for an axis whose angle is not positive, so that axis adds nothing to
      // the product.
      Quaternion startRotX = Quaternion.identity;
      Quaternion startRotY = Quaternion.identity;
      Quaternion startRotZ = Quaternion.identity;

      // Lock current state control
      LogicControllerManager.Instance(false).lockControl(control);

      // As in rotationCor, a zero duration still runs one frame, and the total applied angle
      // depends on the last curve sample, since there is no end snap here.
      while (duration >= timer) {

        // Count the timer
        timer += Time.deltaTime;

        // Calculate the current Pahse
        float currentPhase = Mathf.Clamp01(timer / duration);

        // Curve calculation of the angle x
        float curAngleImX = Mathf.Lerp(0, rotationAngleX, phaseCurve.Evaluate(currentPhase));
        // Example: if the curve gives 0.25 and then 0.5 for a 90 degree X angle, the frames apply
        // 22.5 and then another 22.5 degrees.
        float angleToChangeX = curAngleImX - curAngleIntX;
        curAngleIntX = curAngleImX;

        // Curve calculation of the angle y
        float curAngleImY = Mathf.Lerp(0, rotationAngleY, phaseCurve.Evaluate(currentPhase));
        float angleToChangeY = curAngleImY - curAngleY;
        curAngleY = curAngleImY;

        // Curve calculation of the angle z
        float curAngleImZ = Mathf.Lerp(0, rotationAngleZ, phaseCurve.Evaluate(currentPhase));
        float angleToChangeZ = curAngleImZ - curAngleZ;
        curAngleZ = curAngleImZ;

        // Rotation x calculation if the rotation is happening in the x axis.
        if (rotationAngleX > 0) {

          // Only a positive angle reaches this branch, so direction is chosen with the opposite
          // flag, not with the sign of the angle.
          if (oppositeX) {
            angleToChangeX *= -1.0f;
          }

          if (worldRotation) {
            startRotX = Quaternion.AngleAxis(angleToChangeX, Vector3.right);
          } else {
            // In local mode the axis is rotationObject's own local axis, expressed in its parent
            // space.
            startRotX = Quaternion.AngleAxis(angleToChangeX, rotationObject.localRotation * Vector3.right);
          }
        }

        // Rotation y calculation if the rotation is happening in the y axis.
        if (rotationAngleY > 0) {

          if (oppositeY) {
            angleToChangeY *= -1.0f;
          }

          if (worldRotation) {
            startRotY = Quaternion.AngleAxis(angleToChangeY, Vector3.up);
          } else {
            startRotY = Quaternion.AngleAxis(angleToChangeY, rotationObject.localRotation * Vector3.up);
          }
        }

        // Rotation z calculation if the rotation is happening in the z axis.
        if (rotationAngleZ > 0) {

          if (oppositeZ) {
            angleToChangeZ *= -1.0f;
          }

          if (worldRotation) {
            startRotZ = Quaternion.AngleAxis(angleToChangeZ, Vector3.forward);
          } else {
            startRotZ = Quaternion.AngleAxis(angleToChangeZ, rotationObject.localRotation * Vector3.forward);
          }
        }

        if (worldRotation) {
          // The incremental rotations are multiplied on the left of the current rotation, so they
          // apply about the chosen axes after the existing rotation.
          rotationObject.rotation = startRotX * startRotY * startRotZ * rotationObject.rotation;
        } else {
          rotationObject.localRotation = startRotX * startRotY * startRotZ * rotationObject.localRotation;
        }

        // With no end snap, the final angle is whatever the curve reached on the last frame.
        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
      }

      // UnLock object so that everyone wil allow interacted with them.
      LogicControllerManager.Instance(false).unlockControl(control);
    }

    /// <summary>
    /// Rotating object by constant angle in X, Y or Z axies.
    /// </summary>
    /// <param name="rotationObject">
    /// <c>Transform</c> object that need rotate.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of rotation.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the angles rotation.
    /// </param>
    /// <param name="rotationAngleX">
    /// <c>float</c> total angle pressed in axis X.
    /// </param>
    /// <param name="rotationAngleY">
    /// <c>float</c> total angle pressed in axis Y.
    /// </param>
    /// <param name="rotationAngleZ">
    /// <c>float</c> total angle pressed in axis Z.
    /// </param>
    /// <param name="oppositeX">
    /// <c>bool</c> Only for axis X, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="oppositeY">
    /// <c>bool</c> Only for axis Y, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="oppositeZ">
    /// <c>bool</c> Only for axis Z, if to rotate in opposite rotation to the current one.
    /// </param>
    /// <param name="worldRotation">
    /// <c>bool</c> true if rotation in world rotation false if in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the rotation is occurring.
    /// </param>
    /// <returns>
    /// <c>Coroutine</c> return the rotation coroutine.
    /// </returns>
    public Coroutine rotationCustom(Transform rotationObject, float duration, AnimationCurve phaseCurve, float rotationAngleX = 0, float rotationAngleY = 0, float rotationAngleZ = 0, bool oppositeX = false, bool oppositeY = false, bool oppositeZ = false, bool worldRotation = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      return StartCoroutine(rotationWithDirection(rotationObject, duration, phaseCurve, rotationAngleX, rotationAngleY, rotationAngleZ, oppositeX, oppositeY, oppositeZ, worldRotation, control));
    }

    /// <summary>
    /// Changing position object.
    /// </summary>
    /// <param name="movingObject">
    /// <c>Transform</c> object that need movement.
    /// </param>
    /// <param name="endPosition">
    /// <c>Transform</c> position that the object need move to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of movement.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the positions.
    /// </param>
    /// <param name="worldPosition">
    /// <c>bool</c> true if movement occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the movement is occurring.
    /// </param>
    /// <returns>
    /// <c>Coroutine</c> return the movement coroutine.
    /// </returns>
    public Coroutine move(Transform movingObject, Transform endPosition, float duration, AnimationCurve phaseCurve, bool worldPosition = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // Returns the handle for StopCustomCouritine; a stopped move never unlocks its control flag.
      return StartCoroutine(moveObject(movingObject, endPosition, duration, phaseCurve, worldPosition, control));
    }

    /// <summary>
    /// Changing position object.
    /// </summary>
    /// <param name="movingObject">
    /// <c>Transform</c> object that need movement.
    /// </param>
    /// <param name="position">
    /// <c>Vector3</c> position that the object need move to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of movement.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the positions.
    /// </param>
    /// <param name="worldPosition">
    /// <c>bool</c> true if movement occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the movement is occurring.
    /// </param>
    /// <returns>
    /// <c>Coroutine</c> return the movement coroutine.
    /// </returns>
    public Coroutine move(Transform movingObject, Vector3 position, float duration, AnimationCurve phaseCurve, bool worldPosition = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // The target is a fixed Vector3, read as world or local position according to worldPosition.
      return StartCoroutine(moveObject(movingObject, position, duration, phaseCurve, worldPosition, control));
    }


    /// <summary>
    /// Internal corutine of changing position object.
    /// </summary>
    /// <param name="movingObject">
    /// <c>Transform</c> object that need movement.
    /// </param>
    /// <param name="endPosition">
    /// <c>Transform</c> position that the object need move to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of movement.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the positions.
    /// </param>
    /// <param name="worldPosition">
    /// <c>bool</c> true if movement occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the movement is occurring.
    /// </param>
    /// <returns>
    /// <c>IEnumerator</c> return the movement coroutine.
    /// </returns>
    private IEnumerator moveObject(Transform movingObject, Transform endPosition, float duration, AnimationCurve phaseCurve, bool worldPosition = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      // Same timing rules as rotationCor: the loop runs at least one frame and the phase is
      // clamped to [0,1].
      float timer = 0;

      Vector3 startPos = Vector3.zero;
      Vector3 endPos = Vector3.zero;

      // The target position is read once, so moving endPosition during the motion has no effect.
      if (worldPosition) {
        startPos = movingObject.transform.position;
        endPos = endPosition.transform.position;
      } else {
        startPos = movingObject.transform.localPosition;
        endPos = endPosition.transform.localPosition;
      }

      // Lock current state control
      LogicControllerManager.Instance(false).lockControl(control);

      // A zero duration still runs one frame, and the end snap below sets the exact position.
      while (duration >= timer) {

        timer += Time.deltaTime;

        float currentPhase = Mathf.Clamp01(timer / duration);

        if (worldPosition) {
          movingObject.transform.position = Vector3.Lerp(startPos, endPos, phaseCurve.Evaluate(currentPhase));
        } else {
          movingObject.transform.localPosition = Vector3.Lerp(startPos, endPos, phaseCurve.Evaluate(currentPhase));
        }

        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
      }

      // Sets to On the exact object position to prevent a slightly error.
      if (worldPosition) {
        // The last curve sample may not land on 1, so the position is set exactly before control
        // is unlocked.
        movingObject.transform.position = endPos;
      } else {
        movingObject.transform.localPosition = endPos;
      }

      // UnLock object so that everyone wil allow interacted with them.
      LogicControllerManager.Instance(false).unlockControl(control);
    }

    /// <summary>
    /// Internal corutine of changing position object.
    /// </summary>
    /// <param name="movingObject">
    /// <c>Transform</c> object that need movement.
    /// </param>
    /// <param name="endPosition">
    /// <c>Vector3</c> position that the object need move to.
    /// </param>
    /// <param name="duration">
    /// <c>float</c> The total duration of movement.
    /// </param>
    /// <param name="phaseCurve">
    /// <c>AnimationCurve</c> Animation curve move between the positions.
    /// </param>
    /// <param name="worldPosition">
    /// <c>bool</c> true if movement occurring in world otherwise in local.
    /// </param>
    /// <param name="control">
    /// <c>GameControlingFlagsEnum</c> entering a flag that described the logic state when the movement is occurring.
    /// </param>
    /// <returns>
    /// <c>IEnumerator</c> return the movement coroutine.
    /// </returns>
    private IEnumerator moveObject(Transform movingObject, Vector3 endPosition, float duration, AnimationCurve phaseCurve, bool worldPosition = true, LogicControllerManager.GameControlingFlagsEnum control = 0) {

      float timer = 0;

      // Both start from the target; only startPos is then replaced by the object's current
      // position.
      Vector3 startPos = endPosition;
      Vector3 endPos = endPosition;

      if (worldPosition) {
        startPos = movingObject.transform.position;
      } else {
        startPos = movingObject.transform.localPosition;
      }

      // Lock current state control
      LogicControllerManager.Instance(false).lockControl(control);

      // As in the Transform overload, this runs at least one frame even with a zero duration.
      while (duration >= timer) {

        timer += Time.deltaTime;

        float currentPhase = Mathf.Clamp01(timer / duration);

        if (worldPosition) {
          movingObject.transform.position = Vector3.Lerp(startPos, endPos, phaseCurve.Evaluate(currentPhase));
        } else {
          movingObject.transform.localPosition = Vector3.Lerp(startPos, endPos, phaseCurve.Evaluate(currentPhase));
        }

        yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
      }

      // Sets to On the exact object position to prevent a slightly error.
      if (worldPosition) {
        // Snaps to the exact target so rounding in the last Lerp step does not remain.
        movingObject.transform.position = endPos;
      } else {
        movingObject.transform.localPosition = endPos;
      }

      // UnLock object so that everyone wil allow interacted with them.
      LogicControllerManager.Instance(false).unlockControl(control);
    }
    #endregion Methods
  }
}
