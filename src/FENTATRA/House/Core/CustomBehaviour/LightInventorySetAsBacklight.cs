/*
 * Each frame this places the object in front of the game camera, at BacklightDistanceFromCamera
 * along the camera's forward axis and shifted along its up axis by UoDownOffset. For example, 1
 * and -0.5 put it one unit ahead and half a unit below.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;


namespace FENTATRA.House.Core.CustomBehaviour
{
    public class LightInventorySetAsBacklight : MonoBehaviour
    {
        [SerializeField]
        private float UoDownOffset;
        [SerializeField]
        private float BacklightDistanceFromCamera = 1;

        void Start()
        {
            Refresh();
        }

        void Update()
        {
            Refresh();
        }

        void Refresh()
        {
            CameraManager cameraManager = MonoSingleton<CameraManager>.Instance(false); 
            transform.position = cameraManager.GameCamera.transform.position + cameraManager.GameCamera.transform.forward * BacklightDistanceFromCamera
                                 + cameraManager.GameCamera.transform.up * UoDownOffset;
        }
    }
}
