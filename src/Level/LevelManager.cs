/*
 * Wires up a level scene: on Awake it finds the global game and tutorial objects, collects the
 * manager components on its own object, and, for a resumed game, loads the saved state and copies
 * its length, mode, time limit and week back into the game. Start then rebuilds players from that
 * save and, in AI games, starts the AI director on the first CPU player. Other managers read Game
 * and StateData from here during their own Awake, and pressing U writes a snapshot back through
 * the save manager.
 */
using System;
using System.Collections.Generic;
using AI;
using Buildings;
using Educations;
using Events;
using Game;
using Inputs;
using Investments;
using Items;
using Jobs;
using Maps;
using Menus;
using Network;
using Network.Photon;
using Pets;
using Players;
using Steamworks.NET;
using Tutorial;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Activities;
using Debug = UnityEngine.Debug;
using Saves;

namespace Level
{
	/// <summary>
	/// The -1 order runs this Awake before default-order scripts such as MissionManager, whose
	/// Awake already reads Game.IsRestoredGame and StateData set here.
	/// </summary>
	[DefaultExecutionOrder(-1)]
	public class LevelManager : MonoBehaviour
	{
		/*-----------------------------------*/
		/* ---------  PROPERTIES ----------- */
		/*-----------------------------------*/
		public GameManager Game { get; private set; }
		public PlayerManager PlayerManager { get; private set; }
		public BuildingManager BuildingManager { get; private set; }
		public EducationManager EducationManager { get; private set; }
		public JobManager JobManager { get; private set; }
		public EventManager EventManager { get; private set; }
    public ActivityManager ActivityManager { get; private set; }
		public MapManager MapManager { get; private set; }
		public ItemManager ItemManager { get; private set; }
		public InvestmentManager InvestmentManager { get; private set; }
		public WeekManager WeekManager { get; private set; }
		public CrimeManager CrimeManager { get; private set; }
    public PlayerInteractionManager InteractionManager { get; private set; }

    public PetManager PetManager { get; private set; }
		public AiRecorder AiRecorder { get; private set; }
		public AiDirector AiDirector { get; private set; }
		public Difficulty Difficulty { get; private set; }
		public TutorialManager TutorialManager { get; private set; }
    public MissionManager MissionManager { get; private set; }
    public InputOverlord InputOverlord { get; private set; }


		public EndScreenController EndScreenController;
		public LoadingScreenHider LoadingScreenHider;

		public InGameMenu InGameMenu;

		[HideInInspector]
		public bool IsTestingAi;

		public GameStateData StateData;

    private void Awake()
		{
			Game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
			Game.LevelManager = this;

			TutorialManager = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>();
			TutorialManager.Manager = this;

			PlayerManager = this.GetComponent<PlayerManager>();
			BuildingManager = this.GetComponent<BuildingManager>();
			EducationManager = this.GetComponent<EducationManager>();
			JobManager = this.GetComponent<JobManager>();
			EventManager = this.GetComponent<EventManager>();
      ActivityManager = this.GetComponent<ActivityManager>();
			MapManager = this.GetComponent<MapManager>();
			ItemManager = this.GetComponent<ItemManager>();
			InvestmentManager = this.GetComponent<InvestmentManager>();
			WeekManager = this.GetComponent<WeekManager>();
			PetManager = this.GetComponent<PetManager>();

			InputOverlord = this.GetComponent<InputOverlord>();

			AiRecorder = this.GetComponent<AiRecorder>();
			AiDirector = this.GetComponent<AiDirector>();
      InteractionManager = this.GetComponent<PlayerInteractionManager>();
      MissionManager = this.GetComponent<MissionManager>();

      
      // LoadGame can return null; IsRestoredGame is then cleared so the level, and every manager
      // that checks the flag, falls back to a new game.
      if (Game.IsRestoredGame)
      {
        StateData = Game.SaveGameManager.LoadGame(this);
        Game.IsRestoredGame = StateData != null;
      }
      if (Game.IsRestoredGame)
      {
        // The save keeps enums as ints, so they are cast back; a true Competitive flag maps to
        // Competitive mode, false to Peaceful.
        GameManager.Difficulty = (DifficultyType)StateData.GameLength;
        Game.GameMode = StateData.Competitive ? GameMode.Competitive : GameMode.Peaceful;
        Game.TimeLimit = (TimeLimitType)StateData.TimeLimit;
        WeekManager.WeekCount = StateData.CurrentWeek;
      }

      Difficulty = new Difficulty();

			CrimeManager = new CrimeManager(this);

			// Online only: registers this level with the network manager and routes the active
			// service's player-left callback, Photon or Steam, to the same disconnect handler.
			if (GameManager.IsOnline)
			{
				NetworkManager.Instance.LevelManager = this;
				// The host counts itself ready; each client tells the host it has loaded.
				if (NetworkManager.IsHost) Game.PlayerShepherd.GetPlayer(NetworkManager.CurrentUserId).IsReady = true;
				else NetworkManager.SendData(OpCode.IsReady);

				// hook into the player left session callback
				if (Game.NetworkService == NetworkServiceType.Photon)
				{
					PhotonManager.PlayerLeftLobby = NetworkManager.Instance.OnPlayerDisconnectedSession;
				}
				else if (Game.NetworkService == NetworkServiceType.Steam)
				{
					SteamManager.Instance.HookupForSteam.PlayerLeftLobby = NetworkManager.Instance.OnPlayerDisconnectedSession;
				}
			}
		}

		private void Start()
		{
			Settings.CurrentSettings.ResetAmbiance();
			Game.ChangeGameSkin(Game.GameSkin);
      if (Game.IsRestoredGame)
      {
        // Players are rebuilt from the save and replace the shepherd's player list; a save counts
        // as an AI game when it holds a CPU player.
        StateData.Players = Game.SaveGameManager.GetPlayers(this);
        Game.PlayerShepherd.SetPlayers(StateData.Players);
        Game.IsAiGame = StateData.Players.Exists(player => !player.IsHuman);
      }
			if (Game.IsAiGame && !IsTestingAi)
			{
				// The first non-human player in shepherd order drives the AI; IsTestingAi skips
				// this whole block.
				Player aiPlayer = null;
				foreach (var player in Game.PlayerShepherd.GetPlayers())
				{
					if (!player.IsHuman)
					{
						aiPlayer = player;
						break;
					}
				}

				AiDirector.enabled = true;
        // A restored game resumes the saved AI path from StateData.Ai; a new one loads a recording
        // for the current difficulty.
        if (Game.IsRestoredGame)
        {
		      AiDirector.LoadSavedRecordingAndPlay(aiPlayer, StateData.Ai);
		    }
		    else
		    {
		      AiDirector.LoadRecordingAndPlay(aiPlayer, global::Game.GameManager.Difficulty);
		    }
			}

      TimeCost.Scalar = false;

		}

    /// <summary>
    /// Pressing U saves the current state: players, week, mode, turn, length, time limit, pet seed,
    /// the AI path for AI games, and missions stored as ids that MissionManager maps back through
    /// MissionStorage on load.
    /// </summary>
    void Update()
    {
      if(Input.GetKeyDown(KeyCode.U))
      {
        var gameStateData = new GameStateData();
        gameStateData.Players = Game.PlayerShepherd.GetPlayers();
        gameStateData.CurrentWeek = WeekManager.WeekCount;
        gameStateData.Competitive = Game.GameMode == GameMode.Competitive;
        gameStateData.CurrentPlayer = PlayerManager._currentPlayerNum;
        gameStateData.GameLength = (int)GameManager.Difficulty;
        gameStateData.TimeLimit = (int)Game.TimeLimit;

        gameStateData.PetSeed = PetManager.PetSeed;

        if (Game.IsAiGame)
        {
          gameStateData.Ai = AiDirector.AiPath;
        }

        gameStateData.Missions = new int[MissionManager.CurrentMissions.Count];
        for (int i = 0; i < gameStateData.Missions.Length; i++)
        {
          gameStateData.Missions[i] = MissionManager.CurrentMissions[i].Id;
        }

        Game.SaveGameManager.SaveGame(this, gameStateData, false);
      }
    }
		/*-----------------------------------*/
		/* ----------- METHODS ------------ */
		/*-----------------------------------*/
		public void ShowInGameMenu()
		{
			InputOverlord.SetMenuMode(InputMenuMode.Menu);
			InGameMenu.Show();
		}

    /// <summary>
    /// Closes one layer per call: an open quit confirmation is answered no first, then open
    /// settings are closed and the menu shown again, and only otherwise is the menu itself hidden.
    /// </summary>
    public void HideInGameMenu()
    {
      if (InGameMenu.QuitConfirmation.activeSelf)
      {
        InGameMenu.ConfirmationNo();
      }
      else if(Game.SettingsVisibility)
      {
	      Game.OnCloseSettingsButtonClicked();
	      InGameMenu.Show();
      }
      else 
      {
        InGameMenu.Hide();
      }
    }
    
    /// <summary>
    /// Victory rules live in Difficulty; this only supplies the current GameManager.Difficulty.
    /// </summary>
    public Player CheckForWinner(List<Player> players)
		{
			return Difficulty.CheckForVictory(players, GameManager.Difficulty);
		}

		/// <summary>
		/// Static so it can be called without a level instance; online it leaves the match before
		/// the menu scene is loaded.
		/// </summary>
		public static void QuitToMenu()
		{
			SaveManager.SetIntOnce("Tutorial", 0);
			if (GameManager.IsOnline)
			{
				NetworkManager.Instance.LeaveMatch();
			}
			SceneManager.LoadScene("Menu");
		}
	}
}
