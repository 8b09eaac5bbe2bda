/*
 * Unity inspector component that drives an AiRecorder from the IsRecording toggle. Odin's
 * OnValueChanged calls SetRecordingState whenever that toggle is edited in the inspector, and the
 * outcome is written to Message, which the Output group shows as read-only text.
 */
using Level;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace AI {
	public class AiRecordingInterface : MonoBehaviour {
		// Recording settings
		[BoxGroup("Recording")]
		[OnValueChanged("SetRecordingState")]
		public bool IsRecording;
		[BoxGroup("Recording")]
		public bool AutoSave;
		[Range(1,100)]
		[BoxGroup("Recording")]
		public int RecordingTimeScale;
		
		// Playback settings
		[BoxGroup("Playback")]
		public TextAsset Recording;
		[Range(1,100)]
		[BoxGroup("Playback")]
		public int PlaybackTimeScale;

		// Developer settings
		[FoldoutGroup("Developer Assets")]
		public AiRecorder Recorder;
		[FoldoutGroup("Developer Assets")]
		public AiDirector Director;
		[FoldoutGroup("Developer Assets")]
		public Sprite PlaySprite;
		[FoldoutGroup("Developer Assets")]
		public Sprite RecSprite;
		[FoldoutGroup("Developer Assets")]
		public Image StateImage;
		[FoldoutGroup("Developer Assets")]
		public bool PlayOnStart;

		private LevelManager _levelManager;

		private bool _unSaved;
		
		/// <summary>
		/// Both start at 1, the lowest value the Range attributes allow.
		/// </summary>
		private int _prevRecordingTimeScale = 1;
		private int _prevPlaybackTimeScale = 1;
		[BoxGroup("Output")]
		[DisplayAsString]
		[HideLabel]
		public string Message = "...";

		/// <summary>
		/// Starts the recorder, or stops it and, with AutoSave, writes the recording.
		/// </summary>
		private void SetRecordingState() {
			if (IsRecording) {
				Recorder.StartRecording();
				Message = "Recording";
			}
			else {
				Recorder.StopRecording();
				// Save runs only when AutoSave is set, and its return value is appended to the
				// message.
				Message = AutoSave ? "Saved " + Recorder.Save() : "Stopped";
			}
		}
	}
}
