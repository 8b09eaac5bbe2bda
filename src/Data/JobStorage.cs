using System.Collections.Generic;
using Jobs;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// Every job of the game; JobManager groups them by workplace. Job Id 0 is the starting job.
	/// </summary>
	[CreateAssetMenu(menuName = "Indiana/Job Storage")]
	public class JobStorage : SerializedScriptableObject
	{
		public List<Job> Jobs;
	}
}
