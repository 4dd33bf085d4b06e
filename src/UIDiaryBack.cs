/*
 * Close button for the diary; it passes the request to DiaryManager's PrepareToDestroysDiary and
 * holds no state.
 */
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDiaryBack : MonoBehaviour {

    public void CloseDiary() {
        
        DiaryManager.Instance().PrepareToDestroysDiary();
    }

}
