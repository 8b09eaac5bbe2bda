/*
 * Serializable packet carrying sender, opcode and week, plus a small key-value payload held in two
 * parallel lists. Typed getters return the first value whose key matches, or a fallback when none
 * does.
 */
using System;
using System.Collections.Generic;

namespace Network
{
	[Serializable]
	public class QuaderiaData
	{
		private readonly List<byte> _keys = new List<byte>(4);
		private readonly List<object> _values = new List<object>(4);
		public string Sender;
		public int OpCode;
		public int Week;

		public void Clear()
		{
			_keys.Clear();
			_values.Clear();
		}

		/// <summary>
		/// Existing keys are not replaced: a duplicate key is appended, but lookups still return
		/// the first value stored.
		/// </summary>
		public void Set(byte key, object value)
		{
			_keys.Add(key);
			_values.Add(value);
		}

		public object Get(byte key)
		{
			return Get<object>(key, null);
		}

		public string GetString(byte key)
		{
			return Get(key, "");
		}

		public int GetInt(byte key, int fallback = 0)
		{
			return Get(key, fallback);
		}

		public ulong GetULong(byte key, ulong fallback = 0)
		{
			return Get(key, fallback);
		}

		public bool GetBool(byte key, bool fallback = false)
		{
			// Expects the value stored as an int 1 or 0; the cast unboxes to int, so a value boxed
			// as another type throws.
			return Get(key, fallback ? 1 : 0) == 1;
		}

		public float GetFloat(byte key, float fallback = 0)
		{
			return Get(key, fallback);
		}

		private T Get<T>(byte key, T fallback)
		{
			// Mismatched list lengths return the fallback rather than index past the shorter list.
			if (_keys == null || _keys.Count != _values.Count) return fallback;

			for (var i = 0; i < _keys.Count; i++)
				if (_keys[i] == key)
					return (T) _values[i];

			return fallback;
		}
	}
}
