/*
 * A serializable holder for a single int array, which lets the array travel as a field of an
 * object.
 */
using System;

namespace Investments {
	[Serializable]
	public class InvestmentData {
		public int[] Data;
	}
}
