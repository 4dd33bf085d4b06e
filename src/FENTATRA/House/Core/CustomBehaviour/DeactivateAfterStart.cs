/*
 * Turns its own GameObject off on the first Start call.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class DeactivateAfterStart : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
