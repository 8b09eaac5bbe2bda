/*
 * While LeftShift is held and R is pressed, checks that the level's jobs have unique ids and logs
 * the outcome through TestResults.
 */
using System.Collections.Generic;
using Jobs;
using Level;
using UnityEngine;

namespace Tests
{
    public class JobTests : MonoBehaviour
    {
        private LevelManager _levelManager;

        private void Awake() {
            // Needs an object tagged "Level" that has a LevelManager when Awake runs.
            _levelManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
        }

        private void Update() {
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.R)) {
                Debug.Log("Running Tests from JobTests\n-----------------------");

                All_Jobs_Have_Unique_Ids()
                    .OutputResults();

                Debug.Log("+++++++++++++++++++++\nTests from JobTests are done");
            }
        }

        /// <summary>
        /// Stops at the first repeated id, so ids 3, 7, 3 fail on the third job. An empty job list
        /// passes.
        /// </summary>
        private TestResults All_Jobs_Have_Unique_Ids() {
            HashSet<int> seenIds = new HashSet<int>();

            foreach (Job job in _levelManager.JobManager.GetJobs()) {

                if (seenIds.Contains(job.Id)) {
                    return new TestResults(false, "Two jobs share the same id!");
                }

                seenIds.Add(job.Id);
            }

            return new TestResults(true, "No two jobs share the same id.");
        }
    }
}
