/*
 * Holds investment prices and settles player investments. Start parses the Json asset and indexes
 * Items by Id. Unless this is an AI game or an online non-host, it then picks one random price
 * series per stock and records the chosen index in InvestmentSource. In the skipped cases, no
 * prices exist until LoadInvestmentData is given those indices. Prices are read by 1-based week
 * and wrap past the end of the series. Purchases become Investment records on the player, and
 * GetReturnOnInvestments pays out the ones that have matured.
 */
using System.Collections.Generic;
using System.Linq;
using Activities;
using Data;
using Data.Prices;
using Items;
using Level;
using Players;
using Types;
using UnityEngine;

namespace Investments {
	public class InvestmentManager : MonoBehaviour {
        /// <summary>
        /// The number of weeks between a purchase and its payout, stored in each Investment as
        /// ReturnTime.
        /// </summary>
        public const int InvestmentReturnTime = 2;


        public TextAsset Json;

        public List<InvestmentItem> Items;

		/// <summary>
		/// Lookup by item Id, filled from Items in Start. GetInvestmentById throws for an id that
		/// is not present.
		/// </summary>
		private readonly Dictionary<int, InvestmentItem> _investmentItems = new Dictionary<int, InvestmentItem>(6);

		/// <summary>
		/// Maps each stock id to its chosen weekly price series. It stays empty until Start or
		/// LoadInvestmentData fills it.
		/// </summary>
		private readonly Dictionary<int, List<int>>
			_fluctuations = new Dictionary<int, List<int>>(6);

		private LevelManager _levelManager;

		/// <summary>
		/// 1-based, as the price series are indexed (WeekCount is 0-based).
		/// </summary>
		public int CurrentWeek => _levelManager.WeekManager.WeekCount + 1;

		/// <summary>
		/// Maps each stock id to the index of the series picked in Start, so another machine can
		/// load the same series. It stays empty in AI games and on online non-hosts.
		/// </summary>
		public Dictionary<int, int> InvestmentSource;

		private void Start() {
			var data = JsonUtility.FromJson<StockData>(Json.text);
			_levelManager = GetComponent<LevelManager>();

			InvestmentSource = new Dictionary<int, int>(6);

			foreach (var item in Items)
				_investmentItems.Add(item.Id, item);

			InvestmentSource = new Dictionary<int, int>(6);

            // Only the side that picks the series continues past this point. In AI games and on
            // online non-hosts, _fluctuations stays empty here.
            if (_levelManager.Game.IsAiGame || (Game.GameManager.IsOnline && !Network.NetworkManager.IsHost)) {
				return;
			}

			foreach (var entry in data.ItemPrices) {
				// The int overload of Random.Range excludes its maximum, so the index is always a
				// valid position in PriceList.
				var index = Random.Range(0, entry.PriceList.Length);
                _fluctuations.Add(entry.Id, entry.PriceList[index].Values.ToList());


				InvestmentSource.Add(entry.Id, index);
            }
		}

		public InvestmentItem GetInvestmentById(int id) {
			return _investmentItems[id];
		}

		public void ClearInvestmentData() {
			_fluctuations.Clear();
		}

		public void LoadInvestmentData(Dictionary<int, int> sources) {
			var data = JsonUtility.FromJson<StockData>(Json.text);

			foreach (var entry in data.ItemPrices) {
				// Every stock id in the JSON must be a key in sources, or this indexer throws.
				var index = sources[entry.Id];
                
				// Existing entries are overwritten, so a repeated load replaces the earlier series
				// instead of failing on a duplicate key.
				if (_fluctuations.ContainsKey(entry.Id))
					_fluctuations[entry.Id] = entry.PriceList[index].Values.ToList();
				else
					_fluctuations.Add(entry.Id, entry.PriceList[index].Values.ToList());
			}
		}

		public void PlayerBoughtInvestment(Player player, InvestmentItem item, int price) {
			// The purchase week is the 0-based WeekCount. Adding for an item id that is already
			// held replaces the earlier holding.
			var investmentData =
				new Investment(item.Id, _levelManager.WeekManager.WeekCount, price, InvestmentReturnTime);

			player.PlayerInvestments.Add(investmentData);
		}

		public int GetInvestmentPrice(int id, int week) {
			var list = _fluctuations[id];
			// The week is 1-based. With a 10-entry series, week 1 reads index 0 and week 12 reads
			// index 1.
			var index = (week - 1) % list.Count;

			return Mathf.CeilToInt(list[index]);
		}

		public int[] GetInvestmentPrices(InvestmentItem investment, int start, int end) {
			// The range is inclusive: start 2 and end 4 give three prices, for weeks 2, 3 and 4.
			var total = end - start + 1;
			var investments = new int[total];

			for (var i = 0; i < total; i++) {
				investments[i] = GetInvestmentPrice(investment.Id, i + start);
			}

			return investments;
		}

		public void GetReturnOnInvestments(Player player) {
			// This is the 1-based week, compared with a 0-based purchase week. With ReturnTime 2,
			// an item bought at WeekCount 3 matures when WeekCount is 4, because 5 - 3 = 2.
			var week = _levelManager.WeekManager.WeekCount + 1;

			foreach (var item in Items) {
				if (player.PlayerInvestments.HasInvestment(item.Id)) {
					var investmentData = player.PlayerInvestments.Get(item.Id);

					if (investmentData.GetReturn(week)) {
						// The multiplier starts at 1 and gains 1 for a VexPhone. It then gains 1
						// for bonds, gold, silver or stock, 2 for ByteCoin and 3 for PorkButts.
						// For example, ByteCoin with a VexPhone gives 4.
						var mod = 1;

						if (player.Inventory.CurrentPhone == VexPhoneType.VexPhone)
							mod++;

						switch (item.Id) {
							case ItemIds.InvestmentBonds:
							case ItemIds.InvestmentGold:
							case ItemIds.InvestmentSilver:
							case ItemIds.InvestmentStock:
								mod++;
								break;
							case ItemIds.InvestmentByteCoin:
								mod += 2;
								break;
							case ItemIds.InvestmentPorkButts:
								mod += 3;
								break;
						}

						var newPrice = GetInvestmentPrice(investmentData.Id, week);
						
						var profit = newPrice - investmentData.Price;

						// Only a gain is multiplied, and a loss passes through unchanged. For
						// example, bought at 100, now worth 130, with mod 2: profit is 60.
						if (profit > 0)
							profit *= mod;

						_levelManager.ActivityManager.PushInvestmentActivity(player, investmentData.Id, newPrice, investmentData.Price, profit);
						// The investment is removed after it is reported, so each one pays out
						// only once.
						player.PlayerInvestments.Remove(investmentData.Id);
					}
				}
			}
		}
	}
}
