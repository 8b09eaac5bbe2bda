namespace Types
{
	//OpCode is used to express our message type
	public enum OpCode
	{
		//Player actions sent
		// ReSharper disable InconsistentNaming
		ApplyForJob = 1,
		/// <summary>
		/// Action codes run from 1 to 38 with gaps. Numbers already in use must not be reused.
		/// </summary>
		MoveToBuilding = 2,
		BuyItem = 3,
		EducationApplication = 4,
		PerformWork = 5,
		BankDeposit = 6,
		BankWithdraw = 7,
		ApplyForLoan = 8,
		PayLoan = 9,
		BuyInvestment = 10,
		Relax = 11,
		RoundEnded = 12,
		PayRent = 15,
		IsReady = 16,
		HostIsReady = 17,
		StartGame = 18,
		CloseBuilding = 19,
		ChangeTab = 20,
		EnrollmentWindow = 21,
		Study = 22,
		RentApartment = 23,
		BeginYourWeek = 25,
		ShowNextCard = 26,
		ShowInfo = 27,
		HideInfo = 28,
		HighlightBuilding = 30,
		InvestmentSelected = 31,
		JobSelected = 32,
		OpenBuilding = 33,

		ShowCloseBuildingMenu = 34,
		HideCloseBuildingMenu = 35,
		SelectCloseBuilding = 36,
		DeselectCloseBuilding = 37,

		Petting = 38,

		//Local events
		GameReady = 1001,
		ImReady = 1003,
		ChoseAvatar = 1004,
		UpdatePlayersAvatar = 1005,
		LobbyCountdown = 1006,

		//Force Start Code
		HostForceStarted = 1007,
		Handshake = 1008,
		HandshakeReply = 1009,
		HandshakeAccepted = 1010,
		AskToForceStart = 1011,
		AcceptForceStart = 1012,
		ForceStartFailed = 1013,

		//Photon cached messages
		PlayerSyncInfo = 2001,
		HasSyncedPlayer = 2002,

		//Photon message excluding sender, but not cached
		HeartBeat = 2003,
		RequestPlayerInfo = 2004,

		//Text send
		EmojiClicked = 2006,

		//Weekend events
		WeekendHarmony = 2007,
		GotRoundEnded = 2008,
		ForceRoundEnded = 2009,
		GotBeginWeekMessage = 2010,
		RealtimeClockInfo = 2011
		// ReSharper restore InconsistentNaming
	}
}
