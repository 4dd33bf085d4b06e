using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using FENTATRA.General.Debugging;
using System.Linq;
using FENTATRA.General.Attributes;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.Persistence
{
    /// <summary>
    /// Abstact class to implement all the persistent scriptable objects
    /// All the persistent scriptable objects should have an InitPersistent, GetObjectDataForSaving and LoadObjectFromSavedData methods
    /// </summary>
	public abstract class PersistentScriptableObject : ScriptableObject
    {        
        public abstract void LoadObjectFromSavedData(PersistenceBlock.GamePersistentBlock block, string data);

        public abstract string GetObjectDataForSaving(PersistenceBlock.GamePersistentBlock block);

        public abstract void InitPersistent(PersistenceBlock.GamePersistentBlock block);
	}

    /// <summary>
    /// Class for storing the time played and the cloud progress
    /// </summary>
    [AssetFactoryMember(CategoryName = FENTATRA.House.Attributes.Categories.Core)]
	public class PersistentTimeAndCloudProgressCounter : PersistentScriptableObject
    {
        /// <summary>
        /// Vars to save and load
        /// </summary>
        public float TimePlayed;
        /// <summary>
        /// Both values are saved as two lines in this order; the loader reads them back in the same
        /// order.
        /// </summary>
        public int CloudProgress;
        
        /// <summary>
        /// Initializes a new activated scriptableObject
        /// </summary>
        public override void InitPersistent(PersistenceBlock.GamePersistentBlock block)
        {
            TimePlayed = 0;
            CloudProgress = 0;
        }

        public void RestartTimePlayed()
        {
            TimePlayed = 0;
        }

        public void RestartCloudProgress()
        {
            // Despite the name, this raises the counter by one instead of resetting it.
            ++CloudProgress;
        }

        /// <summary>
        /// Get data to save
        /// </summary>
        /// <param name="block"> wrapper block containing all persistent scriptable objects</param>
        /// <returns> string containing the time played </returns>
        public override string GetObjectDataForSaving(PersistenceBlock.GamePersistentBlock block = PersistenceBlock.GamePersistentBlock.TimeAndCloudProgress)
        {
            // Uses the invariant culture for float.ToString so the value reads back the same under
            // any locale.
            return string.Join(Environment.NewLine, new string[] { TimePlayed.ToString(CultureInfo.InvariantCulture), CloudProgress.ToString() });        
        }

        /// <summary>
        /// Method that loads the persistent data from a string
        /// </summary>
        /// <param name="block">block to load all data at once</param>
        /// <param name="data">string containing all necessary data</param>
        public override void LoadObjectFromSavedData(PersistenceBlock.GamePersistentBlock block, string data)
        {
            GetTimePlayedAndCloudProgressFrom(data, out TimePlayed, out CloudProgress);
        }

        public static void GetTimePlayedAndCloudProgressFrom(string data, out float timePlayed, out int cloudProgressReached)
        {
            if (string.IsNullOrEmpty(data))
            {
                // A missing value gives a very large time played and zero progress, so that it is
                // told apart from a real saved zero.
                timePlayed = 9999999f;
                cloudProgressReached = 0;
                Logging.LogWarning("PersistentTimeAndProgressCounter - No data delivered.", 11);
                return;
            }

            StringReader reader = new StringReader(data);
            try
            {
                string timeLine = reader.ReadLine();
                if (!float.TryParse(timeLine, NumberStyles.Float, CultureInfo.InvariantCulture, out timePlayed))
                    timePlayed = float.Parse(timeLine);
                cloudProgressReached = int.Parse(reader.ReadLine());
                // Trailing data is only logged; the first two lines are still used.
                string temp = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(temp))
                {
                    Logging.LogWarning("PersistentTimeAndProgressCounter - more data was delivered than expected: " + temp, 11);
                }
            }
            catch (Exception ex)
            {
                Logging.LogBugReportException(ex.Message + ex.StackTrace);
                // Same values as for empty data, so a corrupt save looks like a missing one to
                // callers.
                timePlayed = 9999999f;
                cloudProgressReached = 0;
                Logging.LogError("PersistentTimeAndProgressCounter - Corrupted dat.", 11);
            }
        }

        public static float GetTimePlayedFrom(string data)
        {
            float timePlayed;
            int cloudProgressReached;
            GetTimePlayedAndCloudProgressFrom(data, out timePlayed, out cloudProgressReached);
            return timePlayed;
        }

        public static int GetCloudProgressReachedFrom(string data)
        {
            float timePlayed;
            int cloudProgressReached;
            GetTimePlayedAndCloudProgressFrom(data, out timePlayed, out cloudProgressReached);
            return cloudProgressReached;
        }
    }
}
