using System;
using Jobs;

namespace Experiences
{
	/// <summary>
	/// Work experience gathered over all jobs. Jobs ask for an experience level from 1 to 5; level 1
	/// needs none and level 5 needs 6400 XP.
	/// </summary>
	[Serializable]
	public class JobExperience
	{
		/// <summary>
		/// XP for one shift, per level the job asks for.
		/// </summary>
		private const int XpPerShiftLevel = 25;

		public int Xp { get; private set; }

		public JobExperience()
		{
		}

		public JobExperience(int xp) => Xp = xp;

		/// <summary>
		/// 0, 400, 1600, 3600 and 6400 XP for levels 1 to 5.
		/// </summary>
		public static int XpForLevel(int level) => 400 * (level - 1) * (level - 1);

		public bool HasExperience(int level) => Xp >= XpForLevel(level);

		/// <summary>
		/// One shift of the given job; the higher the level the job asks for, the more it teaches.
		/// </summary>
		public void IncreaseXp(Job job) => Xp += XpPerShiftLevel * job.JobRequirementField.Level;

		public void SetXp(int xp) => Xp = xp;

		public override string ToString() => "JobExperience: " + Xp;
	}
}
