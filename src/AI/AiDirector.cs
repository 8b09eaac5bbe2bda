using Players;
using Types;
using UnityEngine;

namespace AI
{
	/// <summary>
	/// Plays the CPU seat from a recorded game in Resources/CPU Brains/&lt;game length&gt;. Disabled
	/// until an AI game starts. Only the choice of the recording is here; playing it back is later
	/// work.
	/// </summary>
	public class AiDirector : MonoBehaviour
	{
		private const string RecordingsFolder = "CPU Brains/";

		public static AiDirector Instance { get; private set; }

		/// <summary>
		/// The Resources path of the recording being played, kept in saves.
		/// </summary>
		public string AiPath { get; private set; }

		/// <summary>
		/// The loan the CPU takes at its next bank visit; -1 once taken.
		/// </summary>
		public int LoanValue { get; set; } = -1;

		/// <summary>
		/// Time.time of the CPU's last action.
		/// </summary>
		public float LastActionTime { get; private set; }

		private Player _aiPlayer;

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Picks a random recording of the game length.
		/// </summary>
		public void LoadRecordingAndPlay(Player aiPlayer, DifficultyType gameLength)
		{
			var folder = RecordingsFolder + gameLength;
			var recordings = Resources.LoadAll<TextAsset>(folder);
			var path = recordings.Length == 0 ? null : folder + "/" + recordings[Random.Range(0, recordings.Length)].name;

			LoadSavedRecordingAndPlay(aiPlayer, path);
		}

		public void LoadSavedRecordingAndPlay(Player aiPlayer, string aiPath)
		{
			_aiPlayer = aiPlayer;
			AiPath = aiPath;
			LastActionTime = Time.time;
		}

		public bool CurrentRoundHasCrimeWaveStarted()
		{
			return false;
		}

		public bool CurrentRoundHasCrimeWaveEnded()
		{
			return false;
		}

		public void EnteredBuilding()
		{
			LastActionTime = Time.time;
		}
	}
}
