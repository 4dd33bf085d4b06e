/*
 * Each frame this sets the object a fixed distance from p0 toward p1; if the two points coincide,
 * the direction is zero and the object sits on p0.
 */
using UnityEngine;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class KeepDistInDir : MonoBehaviour
    {
        [SerializeField]
        private GameObject p0;
        [SerializeField]
        private GameObject p1;
        [SerializeField]
        private float distance = 1;

        void Update()
        {
            transform.position = p0.transform.position + (p1.transform.position - p0.transform.position).normalized * distance;
        }
    }
}
