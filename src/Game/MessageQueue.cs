using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Shows localized messages to the player one at a time, each for MessageDuration seconds, in
	/// the order they were added.
	/// </summary>
	public class MessageQueue : MonoBehaviour
	{
		public static MessageQueue Instance;

		public GameObject MessagePanel;
		public Localize MessageLabel;
		public float MessageDuration = 3f;

		/// <summary>
		/// Terms waiting to be shown; the head is the one on screen.
		/// </summary>
		private readonly Queue<string> _terms = new Queue<string>();
		private float _hideTime;

		private void Awake()
		{
			Instance = this;
			MessagePanel.SetActive(false);
		}

		/// <summary>
		/// With skipIfQueued, a term already on screen or waiting is not added again, so repeated
		/// clicks don't stack the same message.
		/// </summary>
		public void AddMessage(string term, bool skipIfQueued = true)
		{
			if (skipIfQueued && _terms.Contains(term))
			{
				return;
			}

			_terms.Enqueue(term);
			if (_terms.Count == 1)
			{
				Show(term);
			}
		}

		private void Update()
		{
			if (_terms.Count == 0 || Time.time < _hideTime)
			{
				return;
			}

			_terms.Dequeue();
			if (_terms.Count > 0)
			{
				Show(_terms.Peek());
			}
			else
			{
				MessagePanel.SetActive(false);
			}
		}

		private void Show(string term)
		{
			MessageLabel.Term = term;
			MessagePanel.SetActive(true);
			_hideTime = Time.time + MessageDuration;
		}
	}
}
