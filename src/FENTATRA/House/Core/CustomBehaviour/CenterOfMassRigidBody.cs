/*
 * Moves this object's Rigidbody center of mass onto the assigned marker, converted into the body's
 * local space once in Start.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class CenterOfMassRigidBody : MonoBehaviour
    {
        [SerializeField]
        private Transform centerOfMass;

        private Rigidbody rb;
        void Start()
        {
            rb = GetComponent<Rigidbody>();
            rb.centerOfMass = transform.InverseTransformPoint(centerOfMass.transform.position);
        }
    }
}
