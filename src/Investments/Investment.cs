/*
 * Immutable record of one purchase: the item id, the price paid, the week it was bought and how
 * many weeks until it pays out.
 */
namespace Investments {
	public class Investment {
		public readonly int Id;
		public readonly int Price;
		public readonly int WeekPurchased;
		public readonly int ReturnTime;
		
		public Investment(int id, int weekPurchased, int price, int returnTime) {
			Id = id;
			Price = price;
			WeekPurchased = weekPurchased;
			ReturnTime = returnTime;
		}

		public bool GetReturn(int week) {
			// True only in the exact week that lies ReturnTime weeks after WeekPurchased. For
			// example, bought in week 3 with ReturnTime 2, only week 5 returns true.
			return week - WeekPurchased == ReturnTime;
		}
	}
}
