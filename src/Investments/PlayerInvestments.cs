/*
 * Holds a player's open investments keyed by item id, so the player has at most one per item. Add
 * replaces any existing entry for that id, Get returns null when the id is absent, and GetAll
 * hands out the live dictionary itself.
 */
using System.Collections.Generic;

namespace Investments {
	public class PlayerInvestments {
		private readonly Dictionary<int, Investment> _investments;
		
		public PlayerInvestments() {
			_investments = new Dictionary<int, Investment>(6);
		}

		public void Add(Investment investment) {
			_investments[investment.Id] = investment;
		}

		public Investment Get(int id) {
			if (!_investments.ContainsKey(id))
				return null;
			return _investments[id];
		}

		public void Remove(int id) {
			_investments.Remove(id);
		}

		public bool HasInvestment(int id) {
			return _investments.ContainsKey(id);
		}

		public Dictionary<int, Investment> GetAll() {
			return _investments;
		}
	}
}
