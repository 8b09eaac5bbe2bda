using System.Collections.Generic;
using Activities.Types;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// Every weekend card asset. Activities are the cards drawn at random; StaticActivities are the
	/// cards the game pushes for set events.
	/// </summary>
	[CreateAssetMenu(menuName = "Indiana/Activity Storage")]
	public class ActivityStorage : ScriptableObject
	{
		[SerializeField]
		private List<Activity> _activities = new List<Activity>();

		[SerializeField]
		private List<Activity> _staticActivities = new List<Activity>();

		public IEnumerable<Activity> Activities => _activities;

		public IEnumerable<Activity> StaticActivities => _staticActivities;

		/// <summary>
		/// Looks in both lists; null when no card has the id.
		/// </summary>
		public Activity GetActivityById(int id)
		{
			foreach (var activity in _activities)
			{
				if (activity.Id == id)
				{
					return activity;
				}
			}

			foreach (var activity in _staticActivities)
			{
				if (activity.Id == id)
				{
					return activity;
				}
			}

			return null;
		}
	}
}
