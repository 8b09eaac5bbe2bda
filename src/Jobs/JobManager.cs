/*
 * Holds the job list from JobStorage, groups it by building location in Awake, maps icon keys to
 * sprites, and decides which jobs have no openings for a player. Openings are either rolled
 * locally for each job or copied from another machine's map of job id to open flag. Both paths
 * clear the player's UnavailableJobIds first, so each call replaces the previous set.
 */
using System.Collections.Generic;
using Data;
using Sirenix.OdinInspector;
using Types;
using Types.Comparers;
using UnityEngine;

namespace Jobs {
	public class JobManager : SerializedMonoBehaviour {
		[SerializeField]
		private JobStorage _jobStorage;

		[SerializeField] 
		private List<Sprite> _sprites;

		[SerializeField] 
		private Dictionary<string, Sprite> _jobSprites;

		private Dictionary<BuildingType, List<Job>> _jobLists;

		private List<Job> _jobs;

		public List<Job> GetJobs() => _jobs;

        public Job GetJob(int id) {
	        foreach (var job in _jobs) {
		        if (job.Id == id)
			        return job;
	        }

	        return null;
        }

        private void Awake() {
	        _jobSprites = new Dictionary<string, Sprite>(12);
	        _jobs = _jobStorage.Jobs;
			_jobLists = new Dictionary<BuildingType, List<Job>>(8, new BuildingTypeComparer());
			
			foreach (var job in _jobs) {
				if(!_jobLists.ContainsKey(job.Location)) {
					var list = new List<Job>();
					_jobLists.Add(job.Location, list);
				}
				
				_jobLists[job.Location].Add(job);
			}

			// This needs at least twelve sprites in exactly this order. The source list is set to
			// null afterwards, so running this mapping a second time would fail.
			_jobSprites["academic"] = _sprites[0];
			_jobSprites["business"] = _sprites[1];
			_jobSprites["butcher"] = _sprites[2];
			_jobSprites["computers"] = _sprites[3];
			_jobSprites["food"] = _sprites[4];
			_jobSprites["janitor"] = _sprites[5];
			_jobSprites["manager"] = _sprites[6];
			_jobSprites["manager_plus"] = _sprites[7];
			_jobSprites["sales"] = _sprites[8];
			_jobSprites["security"] = _sprites[9];
			_jobSprites["tech"] = _sprites[10];
			_jobSprites["trainer"] = _sprites[11];
			_sprites = null;
        }

        public List<Job> GetJobs(BuildingType type) {
			var jobList = new List<Job>();

			// An unknown location gets a fresh empty list. A known location returns the cached
			// list itself, so any change a caller makes to it alters the manager's grouping.
			if(_jobLists.ContainsKey(type))
				jobList = _jobLists[type];

			return jobList;
        }

        public Sprite GetSpriteForJob(Job job) {
	        return _jobSprites[job.IconType];
        }

        public void SetJobOpenings(Players.Player player) {
			player.UnavailableJobIds.Clear();

			foreach (var job in _jobs) {
				// Each job gets its own roll. With NoOpeningsChance 0.3, a roll of 0.3 or lower
				// marks the job unavailable.
				if (Random.Range(0f, 1f) <= job.NoOpeningsChance)
					player.UnavailableJobIds.Add(job.Id);
			}
        }

        /// <summary>
        /// Another machine's openings for the current player: job id to whether it has openings.
        /// </summary>
        public void SetJobOpenings(Dictionary<int, bool> openings) {
			// Applies to whoever is the current player at the time of the call. Any job id missing
			// from openings stays available.
			var player = GetComponent<Level.LevelManager>().PlayerManager.CurrentPlayer;
			player.UnavailableJobIds.Clear();
			foreach (var opening in openings)
				if (!opening.Value)
					player.UnavailableJobIds.Add(opening.Key);
        }
	}
}
