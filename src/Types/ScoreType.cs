namespace Types
{
	/// <summary>
	/// The categories players are scored on, in the order of the end screen's score slots.
	/// </summary>
	public enum ScoreType
	{
		Health,
		Education,
		Happiness,
		Wealth,
		Pet,
		Mission1,
		Mission2,
		Mission3
	}
}
