using System;

namespace Data.Prices
{
	/// <summary>
	/// The investment price JSON: for each stock, several weekly price series to pick one from.
	/// </summary>
	[Serializable]
	public class StockData
	{
		public ItemPrice[] ItemPrices;

		[Serializable]
		public class ItemPrice
		{
			public int Id;
			public Series[] PriceList;
		}

		[Serializable]
		public class Series
		{
			public int[] Values;
		}
	}
}
