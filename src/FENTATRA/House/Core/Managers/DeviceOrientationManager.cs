/*
 * Tracks which landscape side the screen is in and notifies subscribers when it changes. Init
 * records the starting side, then each Update compares Screen.orientation with the stored value
 * and raises landScapeOrientation only on a switch to the other landscape side; other orientations
 * are ignored.
 */
using UnityEngine;

using FENTATRA.General.DesingPatterns;

namespace FENTATRA.House.Core.Managers {
  public class DeviceOrientationManager : MonoSingleton<DeviceOrientationManager> {

   [HideInInspector]
    public ScreenOrientation currentOrientation;

    public delegate void VoidDelegate(ScreenOrientation orientation);

    public event VoidDelegate landScapeOrientation;

    public override void Init() {

      base.Init();

      // If the screen starts in neither landscape side, currentOrientation keeps its default, so
      // the first landscape frame in Update raises the event.
      if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
        currentOrientation = ScreenOrientation.LandscapeLeft;
      } else if (Screen.orientation == ScreenOrientation.LandscapeRight) {
        currentOrientation = ScreenOrientation.LandscapeRight;
      }
    }

    public override void Update() {

      base.Update();

      // Comparing against the stored value means each switch is reported once, not every frame.
      if (currentOrientation != ScreenOrientation.LandscapeLeft && Screen.orientation == ScreenOrientation.LandscapeLeft) {
        currentOrientation = ScreenOrientation.LandscapeLeft;

        if(landScapeOrientation != null) {
          landScapeOrientation(currentOrientation);
        }

      } else if (currentOrientation != ScreenOrientation.LandscapeRight && Screen.orientation == ScreenOrientation.LandscapeRight) {
        currentOrientation = ScreenOrientation.LandscapeRight;

        if (landScapeOrientation != null) {
          landScapeOrientation(currentOrientation);
        }
      }
    }
  }
}
