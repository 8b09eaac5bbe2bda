/*
 * Runs a list of recorded CPU games one after another at raised speed and logs how each one ends.
 * A run begins from StartPlaybacks or StartAllPlaybacks, which call LoadNextRecording. That method
 * builds a fresh CPU player, parses the next recording into GameManager.AiGame and loads the game
 * scene, after which OnSceneLoaded starts the AI director. Update then watches each game for a
 * hang or for the end screen and moves on. Once the index reaches the end of the list, the log is
 * written to disk and the menu is loaded. The component survives scene loads, so its index, log
 * and player carry across games.
 */
using System;
using AI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Debugs;
using Game;
using Level;
using Players;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace Debugs
{
    public class AiTester : MonoBehaviour
    {
        [Range(1, 100)]
        public int Speed = 100;
        public GameManager GameManager;
        public List<TextAsset> Recordings;

        /// <summary>
        /// One line per finished or hung recording, written out in one go only after the last
        /// recording.
        /// </summary>
        private List<string> _log = new List<string>();
        /// <summary>
        /// Index of the recording LoadNextRecording plays next; it only grows, and reaching
        /// Recordings.Count ends the run.
        /// </summary>
        private int _nextRecordingIndex;
        /// <summary>
        /// True while the post-game delay is pending, so Update logs the end screen once rather
        /// than on every frame it stays visible.
        /// </summary>
        private bool _isDelaying;
        private Player _player;
        private TextAsset _currentRecording;
        /// <summary>
        /// Relative to the process working directory; WriteAllLines replaces any earlier log at
        /// this path.
        /// </summary>
        private const String Path = "./Assets/Resources/CPU Brains/Recording-Log.txt";
        private float _startTime;

        private void Awake()
        {
            Debug.Log($"Awake: {name}");
            // Keeps this object, and with it the run's state, alive across the scene loads that
            // LoadNextRecording triggers.
            DontDestroyOnLoad(this);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void Start()
        {
            Debug.Log($"Start: {name}");
            GameManager.IsAiGame = true;
            // Time.time is scaled time, so the total reported at the end is in game seconds, not
            // real seconds.
            _startTime = Time.time;
        }

        [Button(ButtonSizes.Medium)]
        public void StartPlaybacks()
        {
            LoadNextRecording();
        }

        [Button("Load & Play All Playbacks", ButtonSizes.Medium)]
        public void StartAllPlaybacks()
        {
            // The four folders are appended in this order, so every Short recording plays before
            // any Medium one, and so on up to Marathon.
            var shorts = Resources.LoadAll<TextAsset>("CPU Brains/Short");
            var middles = Resources.LoadAll<TextAsset>("CPU Brains/Medium");
            var longs = Resources.LoadAll<TextAsset>("CPU Brains/Long");
            var marathons = Resources.LoadAll<TextAsset>("CPU Brains/Marathon");

            // Each null result becomes an empty array so that AddRange below never receives null.
            if (shorts == null)
            {
                shorts = new TextAsset[0];
            }
            
            if (middles == null)
            {
                middles = new TextAsset[0];
            }
            
            if (longs == null)
            {
                longs = new TextAsset[0];
            }
            
            if (marathons == null)
            {
                marathons = new TextAsset[0];
            }
            
            // Replaces any list set in the Inspector.
            Recordings = new List<TextAsset>();
            Recordings.AddRange(shorts);
            Recordings.AddRange(middles);
            Recordings.AddRange(longs);
            Recordings.AddRange(marathons);
            
            LoadNextRecording();
        }

        private void LoadNextRecording()
        {
            // With an empty Recordings list this branch runs on the first call, writing an empty
            // log and going straight back to the menu.
            if (_nextRecordingIndex == Recordings.Count)
            {
                Debug.Log($"All Recordings Finished! It took {Time.time - _startTime} sec");
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                File.WriteAllLines(Path, _log);
                // Restores normal speed, since OnSceneLoaded had set Time.timeScale to Speed for
                // the games.
                Time.timeScale = 1f;
                SceneManager.LoadScene("Menu");
                return;
            }
            
            // Each recording gets one new CPU player with 200 funds, so no player state carries
            // over from the previous game.
            GameManager.PlayerShepherd.Clear();
            _player = new Player
            {
                Id = "CPU_PLAYER",
                Name = "CPU Player",
                NickName = "Player " + 1,
                CurrentLocation = Types.BuildingType.CheapHousing,
                AvatarType = Types.AvatarType.Avatar5,
                IsHuman = false,
                Order = 0,
                IsMe = false
            };
            _player.Wallet.AddFunds(200);
            GameManager.PlayerShepherd.AddPlayer(_player);

            _currentRecording = Recordings[_nextRecordingIndex];
            // Advanced before the scene loads, so the next call, from Update or the delay
            // coroutine, takes the following recording.
            _nextRecordingIndex++;
            // The recording text is passed through Wolfenstein3D.Blazkowicz and the result is
            // parsed as JSON into an AiGame.
            var json = Wolfenstein3D.Blazkowicz(_currentRecording.text);
            GameManager.AiGame = JsonUtility.FromJson<AI.AiGame>(json);
            // The numeric GameLength value of the recording is used as the DifficultyType as it
            // is.
            GameManager.Difficulty = (Types.DifficultyType) GameManager.AiGame.GameLength;
            GameManager.IsAiGame = true;
            SceneManager.LoadScene("Main - 2D", LoadSceneMode.Single);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            Debug.Log($"On Scene Loaded: {name}");

            // Playback starts only after loads where GameManager exposes a LevelManager; any other
            // scene load does nothing here.
            if (GameManager.LevelManager != null)
            {
                Time.timeScale = Speed;
                // The tester starts the CPU itself, on the recording it set in GameManager.AiGame.
                var director = GameManager.LevelManager.AiDirector;
                GameManager.LevelManager.IsTestingAi = true;
                director.enabled = true;
                director.LoadRecordingAndPlay(_player, GameManager.Difficulty);
            }
            
        }

        private void Update()
        {
            if (GameManager.LevelManager == null)
            {
                return;
            }

            var endHappyString = " (AI End Happiness: " + GameManager.LevelManager.PlayerManager.CurrentPlayer.Happiness
                                     .Score +
                                 ")";
            
            // Time.time is scaled, so at Speed 100 these 300 seconds pass in about 3 real seconds
            // without an AI action before the recording is logged as hung and skipped.
            if (Time.time - GameManager.LevelManager.AiDirector.LastActionTime > 300)
            {
                _log.Add(_currentRecording.name + " Failed! Hung in week: " + GameManager.LevelManager.WeekManager.WeekCount + endHappyString);
                LoadNextRecording();
            }
            else if (GameManager.LevelManager.EndScreenController.IsVisible && !_isDelaying)
            {
                _log.Add(_currentRecording.name + " Finished!" + endHappyString);
                _isDelaying = true;
                // WaitForSeconds also runs on scaled time, so the 15-second pause shrinks with the
                // current time scale.
                StartCoroutine(LoadNextRecordingWithDelay(15));
            }
        }

        private IEnumerator LoadNextRecordingWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            LoadNextRecording();
            // Cleared after LoadNextRecording so that the next game's end screen can be logged.
            _isDelaying = false;
        }
    }
}
