using System.Collections.Generic;
using System.Text;
using Types;
using UnityEngine;

namespace Events
{
	/// <summary>
	/// Picks the localization term a building or the player says. Terms are named
	/// k_message_&lt;building&gt;_&lt;key&gt;..., e.g. k_message_bank_deposit2.
	/// </summary>
	public class MessageManager : MonoBehaviour
	{
		public static MessageManager Instance { get; private set; }

		/// <summary>
		/// Every message term, so a random one can be picked among those of a building and key.
		/// </summary>
		[SerializeField]
		private List<string> _terms = new List<string>();

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// The term for a refused action, e.g. NotEnoughTime gives k_message_not_enough_time.
		/// </summary>
		public string GetMessage(GameEventType type)
		{
			return "k_message_" + ToTermName(type.ToString());
		}

		/// <summary>
		/// A random term of the building starting with the key; the bare prefix when the list has
		/// none.
		/// </summary>
		public string GetRandomMessageForBuilding(BuildingType type, string key)
		{
			var prefix = "k_message_" + ToTermName(type.ToString()) + "_" + key;
			var candidates = _terms.FindAll(term => term.StartsWith(prefix));

			return candidates.Count == 0 ? prefix : candidates[Random.Range(0, candidates.Count)];
		}

		/// <summary>
		/// NotEnoughTime becomes not_enough_time.
		/// </summary>
		private static string ToTermName(string name)
		{
			var builder = new StringBuilder(name.Length + 8);
			for (var i = 0; i < name.Length; i++)
			{
				if (char.IsUpper(name[i]) && i > 0)
				{
					builder.Append('_');
				}

				builder.Append(char.ToLowerInvariant(name[i]));
			}

			return builder.ToString();
		}
	}
}
