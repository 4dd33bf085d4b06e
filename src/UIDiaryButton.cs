/*
 * Open button for the diary; it asks DiaryManager to instantiate the diary and holds no state of
 * its own.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine.EventSystems;
using FENTATRA.General.Debugging;
using FENTATRA.House.Core.UI;
using FENTATRA.House.Core;
using UnityEngine.UI;

public class UIDiaryButton : MonoBehaviour{

    public void OpenDiary() {

        DiaryManager.Instance().InstantiateDiary();
    }

}
