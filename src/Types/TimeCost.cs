namespace Types
{
	/// <summary>
	/// Time units an action costs, out of the 240 a turn holds. While Scalar is set (the slow-down
	/// card) every cost is doubled.
	/// </summary>
	public static class TimeCost
	{
		public static bool Scalar;

		public static int JobApplication => Scaled(10);
		public static int Buy => Scaled(5);
		public static int Workout => Scaled(20);
		public static int Education => Scaled(30);

		private static int Scaled(int cost) => Scalar ? cost * 2 : cost;
	}
}
