/*
 * Cheat commands, from resource boosts to winning or ending rounds.
 */
namespace Types
{
	public enum CheatType
	{
		Cash,
		Happiness,
		Time,
		Iddqd,
		Idkfa,
		Okm,
		Ikea,
		TimeTravel,
		Win,
		EndRound
	}
}
