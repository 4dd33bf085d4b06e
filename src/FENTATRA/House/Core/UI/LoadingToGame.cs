/*
 * Returns from the game to the main menu: ends and destroys every AudioObject found, disables the
 * current EventSystem so UI input stops, stops ambient audio, then passes the scene switch to
 * SceneLoaderManager.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.EventSystems;




namespace FENTATRA.House.Core.UI
{
    public class LoadingToGame : MonoBehaviour
    {
        
        public void backToMainMenu()
        {
            var audioObjs = FindObjectsOfType<AudioObject>();
            foreach (var obj in audioObjs)
            {
                obj.EndAudioAndDestroy();
            }
            EventSystem.current.enabled = false;
            AudioManager.Instance().StopAmbientAudio();
            SceneLoaderManager.Instance().LoadSceneAdditiveWithUnload("LoadingToMainMenu", "LoadingToGame", "MainMenu", true, 1.0f, null, null, 2);
        }
    }
}
