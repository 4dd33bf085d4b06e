/*
 * Each frame this places the object between p0 and p1 by a fixed fraction: 0 puts it on p0, 1 on
 * p1, and 0.25 a quarter of the way.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class LerpTransf : MonoBehaviour
    {
        [SerializeField]
        private GameObject p0;
        [SerializeField]
        private GameObject p1;
        [SerializeField]
        [Range(0,1)]
        private float linearInterpolation;

        void Update()
        {
            transform.position = Vector3.Lerp(p0.transform.position, p1.transform.position, linearInterpolation);
        }
    }
}
