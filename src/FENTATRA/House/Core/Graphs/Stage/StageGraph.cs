/*
 * A persisted asset that holds the list of StageNodes and saves and restores three kinds of
 * per-stage state. These are the last visited stage name, the visited-once flags of stages that
 * opt into tracking, and each stage's previous StageControl. The three PersistentScriptableObject
 * overrides dispatch on the persistence block; save data is written as newline-separated text and
 * parsed back line by line. Every path that touches visited-once flags first builds the cached
 * subset of tracked stages. Previous stages are stored by name and resolved on load to
 * StageControl components under the tagged stage holder object.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using FENTATRA.House.Core.Persistence;
using FENTATRA.General.Attributes;
using FENTATRA.House.Attributes;
using FENTATRA.General.Debugging;
using FENTATRA.House.Helpers;

namespace FENTATRA.House.Core.Graphs.Stage
{
    [AssetFactoryMember(CategoryName = Categories.Graphs)]
    public class StageGraph : PersistentScriptableObject
    {
        /// <summary>
        /// A Stage Node can be visited only once, and not visited again
        /// If the player go to the main menu, this neew to be reset
        /// </summary>
        [System.NonSerialized]
        private List<StageNode> StagesForAtLeastOnceVisit = new List<StageNode>();
        /// <summary>
        /// Set once CacheOnlyVisitableStages has run. Later save, load and init calls reuse the
        /// subset instead of filtering StageNodes again.
        /// </summary>
        [System.NonSerialized]
        private bool CachedAtLeastOnceVisitList = false;

        /// <summary>
        /// Name of the last visited stage, kept only in memory and round-tripped through the
        /// LastVisitedStage block. Empty means none is stored.
        /// </summary>
        [System.NonSerialized]
        private string StoredLastVisitedStage = string.Empty;


        public bool IsInventoryItemStageGraph;
        /// <summary>
        /// All stages of this graph. It is the source for the name search, the tracked-subset
        /// filter and the previous-stage save data.
        /// </summary>
        public List<StageNode> StageNodes = new List<StageNode>();

        #region Private Methods
        /// <summary>
        /// Rebuilds the tracked subset from StageNodes, keeping only nodes with
        /// StoreStageOnceVisitedValue set, and then marks the cache as built.
        /// </summary>
        private void CacheOnlyVisitableStages()
        {
            StagesForAtLeastOnceVisit.Clear();

            foreach (StageNode node in StageNodes)
            {
                if (node.StoreStageOnceVisitedValue)
                {
                    StagesForAtLeastOnceVisit.Add(node);
                }
            }

            CachedAtLeastOnceVisitList = true;
        }
        #endregion

        #region Private "CreateSaveData..."/"LoadDataFor..." FUNCTION REGION
        /// <summary>
        /// Writes a count line, then a pair of lines for each stage that has a previous stage. The
        /// pair is the stage's name followed by the StageName of the stage controlled by its
        /// previous StageControl. Example: if only Hall has a previous control pointing at Kitchen,
        /// the lines are 1, Hall, Kitchen.
        /// </summary>
        private string CreateSaveDataForPreviousStages()
        {
            List<string> buffer = new List<string>();
            int dataCount = 0;

            // Count stages with a previous stage
            foreach (StageNode node in StageNodes)
            {
                if (node.PreviousStageControl != null)
                {
                    dataCount++;
                }
            }

            // The count comes first so the loader knows how many pairs to read.
            buffer.Add(dataCount.ToString());

            // Store data
            for (int i = 0, data = StageNodes.Count; i < data; i++)
            {
                if (StageNodes[i].PreviousStageControl != null)
                {
                    buffer.Add(StageNodes[i].StageName);
                    buffer.Add(StageNodes[i].PreviousStageControl.ControledStage.StageName);
                }
            }

            return string.Join(System.Environment.NewLine, buffer.ToArray());
        }

        /// <summary>
        /// Writes the tracked-stage count, then a name line and a True or False line per stage;
        /// bool.ToString produces text that bool.Parse reads back. With no tracked stages the
        /// result is an empty string, which the loader skips.
        /// </summary>
        private string CreateSaveDataForAtLeastOnceVisitableStages()
        {
            List<string> buffer = new List<string>();

            if (StagesForAtLeastOnceVisit.Count > 0)
            {
                int count = StagesForAtLeastOnceVisit.Count;
                buffer.Add(count.ToString());

                for (int i = 0; i < count; i++)
                {
                    if (StagesForAtLeastOnceVisit[i] != null && !string.IsNullOrEmpty(StagesForAtLeastOnceVisit[i].StageName))
                    {
                        buffer.Add(StagesForAtLeastOnceVisit[i].StageName);
                        buffer.Add(StagesForAtLeastOnceVisit[i].StageOnceVisited.ToString());
                    }
                }
            }

            return string.Join(System.Environment.NewLine, buffer.ToArray());
        }


        /// <summary>
        /// Parses the previous-stage text: a count, then a stage-name line and a previous-name line
        /// per entry. Each previous name is matched against the ControledStage names of the
        /// StageControls under the object tagged as the stage holder, and no match leaves the link
        /// null. Any exception stops loading at that point and is logged, and finally closes the
        /// reader; entries applied before the failure keep their new values.
        /// </summary>
        private void LoadDataForPreviousStages(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                StringReader reader = null;

                try
                {
                    reader = new StringReader(data);

                    int numberOfEntries = int.Parse(reader.ReadLine());
                    GameObject stageControlHolder = GameObject.FindGameObjectWithTag(Tags.STAGES_HOLDER_GAMEOBJECT_TAG);
                    // The true argument includes inactive children, so stages whose objects are
                    // disabled can still be resolved.
                    StageControl[] stageControls = stageControlHolder.GetComponentsInChildren<StageControl>(true);

                    for (int i = 0; i < numberOfEntries; i++)
                    {
                        string stageName = reader.ReadLine();
                        string previousStageName = reader.ReadLine();

                        StageNode stageNode = FindStageByStageName(stageName);

                        // An empty previous name clears the link instead of searching for it.
                        if (string.IsNullOrEmpty(previousStageName))
                        {
                            stageNode.PreviousStageControl = null;
                        }
                        else
                        {
                            StageControl previousStageControlInstance = null;

                            foreach (StageControl stageControl in stageControls)
                            {
                                if (stageControl.ControledStage.StageName == previousStageName)
                                {
                                    previousStageControlInstance = stageControl;
                                    break;
                                }
                            }
                            stageNode.PreviousStageControl = previousStageControlInstance;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logging.LogBugReportException(e.Message + e.StackTrace);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Parses the text written by CreateSaveDataForAtLeastOnceVisitableStages and applies each
        /// flag to the matching tracked stage. Names that are not in the tracked subset are
        /// ignored. A parse failure is logged and stops processing of the remaining lines.
        /// </summary>
        private void LoadDataForAtLeastOnceVisitableStages(string data)
        {
            if(!string.IsNullOrEmpty(data))
            {
                StringReader reader = null;

                try
                {
                    reader = new StringReader(data);
                    int numberOfEntries = int.Parse(reader.ReadLine());

                    for (int i = 0; i < numberOfEntries; i++)
                    {
                        string stageName = reader.ReadLine();
                        bool visited = bool.Parse(reader.ReadLine());

                        StageNode stageNode = FindAtLeastOnceVisitableStageNodeByStageName(stageName);
                        
                        if(stageNode != null)
                        {
                            stageNode.StageOnceVisited = visited;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logging.LogBugReportException(e.Message + e.StackTrace);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
        }

        #endregion

        #region Private Get/Search Methods
        /// <summary>
        /// Linear search by exact, case-sensitive name. The first match wins, and null is returned
        /// when nothing matches.
        /// </summary>
        private StageNode FindStageByStageName(string stageName)
        {
            StageNode result = null;
            foreach (StageNode node in StageNodes)
            {
                if (node.StageName.Equals(stageName))
                {
                    result = node;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The same search limited to the tracked subset, so the cache must be built before it is
        /// useful.
        /// </summary>
        private StageNode FindAtLeastOnceVisitableStageNodeByStageName(string stageName) 
        {
            StageNode result = null;

            foreach (StageNode node in StagesForAtLeastOnceVisit)
            {
                if (node.StageName.Equals(stageName))
                {
                    result = node;
                    break;
                }
            }

            return result;
        }

        #endregion

        #region Private Init Methods
        /// <summary>
        /// Clears the visited flag of every tracked stage, giving the starting state for that
        /// block.
        /// </summary>
        private void InitStagesForAtLeastOnceVisit()
        {
            foreach(StageNode node in StagesForAtLeastOnceVisit)
            {
                node.StageOnceVisited = false;
            }
        }
        #endregion

        #region Getters/Setters
        public void SetStoredLastVisitedStage(string name)
        {
            StoredLastVisitedStage = name;
        }

        public string GetStoredLastVisitedStage()
        {
            return StoredLastVisitedStage;
        }

        #endregion

        #region PersistentScriptableObject Implementation
        /// <summary>
        /// Returns the text for the requested block. Blocks this graph does not handle yield an
        /// empty string.
        /// </summary>
        public override string GetObjectDataForSaving(PersistenceBlock.GamePersistentBlock block)
        {
            string result = string.Empty;
            if (block == PersistenceBlock.GamePersistentBlock.LastVisitedStage)
            {
                result = StoredLastVisitedStage;
            }
            else if (block == PersistenceBlock.GamePersistentBlock.AtLeastOnceVisitedStage)
            {
                // Because we should filter only stages for at least once visit
                if (!CachedAtLeastOnceVisitList)
                {
                    CacheOnlyVisitableStages();
                }
                result = CreateSaveDataForAtLeastOnceVisitableStages();
            }
            else if (block == PersistenceBlock.GamePersistentBlock.PreviousVisitedStage)
            {
                result = CreateSaveDataForPreviousStages();
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetObjectDataForSaving: each block's text goes to the parser that matches the
        /// writer used for it.
        /// </summary>
        public override void LoadObjectFromSavedData(PersistenceBlock.GamePersistentBlock block, string data)
        {
            if (block == PersistenceBlock.GamePersistentBlock.LastVisitedStage)
            {
                StoredLastVisitedStage = data;
            }
            else if (block == PersistenceBlock.GamePersistentBlock.AtLeastOnceVisitedStage)
            {
                // Because we should filter only stages for at least once visit
                if (!CachedAtLeastOnceVisitList)
                {
                    CacheOnlyVisitableStages();
                }
                // Runs after the cache is built, because the lookup inside searches only the
                // tracked subset.
                LoadDataForAtLeastOnceVisitableStages(data);
            }
            else if (block == PersistenceBlock.GamePersistentBlock.PreviousVisitedStage)
            {
                LoadDataForPreviousStages(data);
            }
        }

        /// <summary>
        /// Puts each block into its starting state: no last stage, all tracked flags false, and no
        /// previous StageControl on any stage.
        /// </summary>
        public override void InitPersistent(PersistenceBlock.GamePersistentBlock block)
        {
            if (block == PersistenceBlock.GamePersistentBlock.LastVisitedStage)
            {
                StoredLastVisitedStage = string.Empty;
            }
            else if (block == PersistenceBlock.GamePersistentBlock.AtLeastOnceVisitedStage)
            {
                // Because we should filter only stages for at least once visit
                if (!CachedAtLeastOnceVisitList)
                {
                    CacheOnlyVisitableStages();
                }
                InitStagesForAtLeastOnceVisit();
            }
            else if (block == PersistenceBlock.GamePersistentBlock.PreviousVisitedStage)
            {
                foreach (StageNode node in StageNodes)
                {
                    node.PreviousStageControl = null;
                }
            }
        }

        #endregion
    }
}
