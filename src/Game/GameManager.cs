using System.Collections.Generic;
using AI;
using Network;
using Players;
using Saves;
using Settings;
using Types;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Sits on the object tagged "Game" and outlives scene loads, so the match set up in the menus
	/// (players, mode, time limit, length, online flag) is still there in the level.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		private const float GamesAspectRatio = 16f / 9f;

		public static bool IsOnline;
		public static DifficultyType Difficulty;

		public int PlayerCount;
		public TimeLimitType TimeLimit;
		public GameMode GameMode;
		public bool IsAiGame;
		public bool IsRestoredGame;
		public AiGame AiGame;
		public OnlineType GameBranch;
		public NetworkServiceType NetworkService;
		/// <summary>
		/// A Steam lobby id to join from an accepted invite; 0 when there is none.
		/// </summary>
		public ulong ExternalLobbyParams;
		public SettingsWindowShower SettingsWindowShower;
		[HideInInspector] public PlayerShepherd PlayerShepherd;
		[HideInInspector] public SaveGameManager SaveGameManager;
		[HideInInspector] public Level.LevelManager LevelManager;

		public GameSkin GameSkin { get; private set; }

		/// <summary>
		/// Opening or closing the settings window; read back from the window itself.
		/// </summary>
		public bool SettingsVisibility
		{
			get { return SettingsWindowShower.SettingsPanel.activeSelf; }
			set { SettingsWindowShower.SettingsPanel.SetActive(value); }
		}

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			PlayerShepherd = GetComponent<PlayerShepherd>();
			SaveGameManager = new SaveGameManager();
			new CurrentSettings(this).LoadSettings();
		}

		/// <summary>
		/// Fits the main camera's viewport to 16:9, with bars above and below or at the sides when
		/// the window has another shape.
		/// </summary>
		public static void SetCameraToGamesAspectRatio()
		{
			var scaleHeight = (float) Screen.width / Screen.height / GamesAspectRatio;
			Camera.main.rect = scaleHeight < 1f
				? new Rect(0f, (1f - scaleHeight) / 2f, 1f, scaleHeight)
				: new Rect((1f - 1f / scaleHeight) / 2f, 0f, 1f / scaleHeight, 1f);
		}

		public void ChangeGameSkin(GameSkin gameSkin)
		{
			GameSkin = gameSkin;
			var sceneSkinManager = FindObjectOfType<SceneSkinManager>();
			if (sceneSkinManager != null)
				sceneSkinManager.SetSkin(gameSkin, GameMode);
		}

		public void OnCloseSettingsButtonClicked()
		{
			SettingsVisibility = false;
		}

		/// <summary>
		/// Replaces the players with PlayerCount humans on this machine, Ids "0" upwards in turn
		/// order, each with the same 200 starting funds as a CPU player.
		/// </summary>
		public void CreateLocalPlayers(bool isRestoredGame)
		{
			IsRestoredGame = isRestoredGame;
			PlayerShepherd.Clear();
			for (var i = 0; i < PlayerCount; i++)
			{
				var player = new Player
				{
					Id = "" + i,
					Name = "Player " + (i + 1),
					NickName = "Player " + (i + 1),
					Order = i,
					IsMe = true
				};
				player.Wallet.AddFunds(200);
				PlayerShepherd.AddPlayer(player);
			}
		}

		/// <summary>
		/// Replaces the players with the lobby's players; the list order is the turn order.
		/// </summary>
		public void CreateOnlinePlayers(List<NetworkPlayer> networkPlayers)
		{
			PlayerCount = networkPlayers.Count;
			PlayerShepherd.Clear();
			for (var i = 0; i < networkPlayers.Count; i++)
			{
				var player = new Player(networkPlayers[i], NetworkManager.CurrentUserId) { Order = i };
				player.Wallet.AddFunds(200);
				PlayerShepherd.AddPlayer(player);
			}
		}
	}
}
