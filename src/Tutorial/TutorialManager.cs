using System.Collections.Generic;
using Level;
using Settings;
using Types;
using UnityEngine;

namespace Tutorial
{
	/// <summary>
	/// Shows and hides the tutorial of a building menu. Sits on the object tagged "Tutorial".
	/// </summary>
	public class TutorialManager : MonoBehaviour
	{
		private static TutorialManager _instance;

		/// <summary>
		/// The "enable tutorial" setting: tutorials open by themselves when a building is entered.
		/// </summary>
		public static bool ShowTutorials => CurrentSettings.Instance.EnableTutorial;

		public static bool IsShowingTutorial { get; private set; }

		public LevelManager Manager { get; set; }

		/// <summary>
		/// The buildings whose tutorial has opened by itself in this match; each opens so once.
		/// </summary>
		private readonly HashSet<BuildingType> _shownTutorials = new HashSet<BuildingType>();

		private void Awake()
		{
			_instance = this;
		}

		/// <summary>
		/// Opens the tutorial of a building the player just entered, the first time only; input
		/// goes to the tutorial until it is closed.
		/// </summary>
		public static void ShowTutorial(BuildingType type)
		{
			if (!_instance._shownTutorials.Add(type))
			{
				return;
			}

			_instance.Manager.InputOverlord.SetGameMode(InputGameMode.Tutorial);
			_instance.ToggleTutorial(type, true);
		}

		/// <summary>
		/// BuildingType.None, outside any building, has no tutorial of its own.
		/// </summary>
		public void ToggleTutorial(BuildingType type, bool isEnabling)
		{
			IsShowingTutorial = isEnabling;
			if (type != BuildingType.None)
			{
				Manager.BuildingManager.GetBuildingMenu(type).ToggleTutorial(isEnabling);
			}
		}
	}
}
