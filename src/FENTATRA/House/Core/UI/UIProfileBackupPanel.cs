/*
 * Refreshes a fixed set of backup buttons. All are first cleared to the placeholder, then button i
 * receives BackupManager's i-th directory in the returned order and reloads its label.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
 
namespace FENTATRA.House.Core.UI
{
    public class UIProfileBackupPanel : MonoBehaviour
    {
        [SerializeField]
        private List<UIBackupButton> backupButtons = new List<UIBackupButton>();

        public void reloadBackupOptions() 
        {
            foreach (UIBackupButton item in backupButtons)
            {
                item.dirInfo = null;
                item.reload();
            }
            DirectoryInfo[] backupDirectories = BackupManager.Instance().getBackupDirectories();

            for (int i = 0; i < backupDirectories.Length; i++)
            {
                // Each directory index is used directly as a button index.
                backupButtons[i].dirInfo = backupDirectories[i];
                backupButtons[i].reload();
            }


        }
    }
}
